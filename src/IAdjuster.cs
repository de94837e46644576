/*
 * Declares how colliders, positions, vectors and UIWidget sizes are scaled by a per-axis factor
 * pair.
 */
using UnityEngine;

public interface IAdjuster
{
    void Adjust(Collider2D collider, Vector2 newSize);

    void Adjust(Transform transform, Vector2 newSize);

    void Adjust(ref Vector3 value, Vector2 newSize);

    void Adjust(UIWidget widget, Vector2 newSize);
}
