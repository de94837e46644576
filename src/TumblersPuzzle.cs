using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class TumblersPuzzle : BasePuzzle
{
    [SerializeField] private List<bool> tumblers;           // We will toggle that, when rollover
    [SerializeField] private List<bool> correctCombination; // Solution

    public Button.ButtonClickedEvent OnPuzzleSolvedAction;

    public void SetTumbler (int index)
    {
        // Flips one tumbler. index must be within the list.
        tumblers[index] = !tumblers[index];

        // SequenceEqual also requires equal lengths. This fires on every toggle that lands on the
        // solution.
        if (tumblers.SequenceEqual(correctCombination))
        {
            OnPuzzleSolvedAction.Invoke();
        }
    }

    public override void SetActivePuzzle(bool value)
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
