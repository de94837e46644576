using UnityEngine;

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
