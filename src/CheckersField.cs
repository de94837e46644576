using UnityEngine;

/// <summary>
/// A field of checkers: its colliders, hidden ones included, and their places follow the banner
/// layout's scale.
/// </summary>
public class CheckersField : MonoBehaviour
{
    public void Adjust(Vector2 size)
    {
        IAdjuster adjuster = new Adjuster();

        foreach (Collider2D collider in GetComponentsInChildren<Collider2D>(true))
        {
            adjuster.Adjust(collider, size);
            adjuster.Adjust(collider.transform, size);
        }
    }
}
