/*
 * Base for one slot of a combination puzzle. Subclasses override the virtual hooks, and OnPressed
 * raises onPressed so the owning puzzle can check its slots again.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class PuzzleStateSlot : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty handler, so raising it with no subscribers does not throw.
    /// </summary>
    public event EventHandler onPressed = (s, e) => { };

    public virtual void OnPressed()
    {
        onPressed(this, null);
    }

    public virtual bool IsStateCorrect()
    {
        return false;
    }

    public virtual void Initialize()
    {

    }

    public virtual void SetActive(bool value)
    {

    }

    public virtual void Adjust(Vector2 size)
    {

    }

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
