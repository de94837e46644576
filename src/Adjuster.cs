/*
 * Scales 2D colliders, transform positions, vectors and UIWidget sizes by a per-axis factor pair.
 * The x factor multiplies x values and the y factor multiplies y values, and z is never changed.
 */
using UnityEngine;

public class Adjuster : IAdjuster
{
    public void Adjust(Collider2D collider, Vector2 newSize)
    {
        if (collider is BoxCollider2D)
        {
            var bc = (BoxCollider2D)collider;
            // The box size is multiplied component-wise; for example, a size of (2, 4) with
            // newSize (0.5, 1) becomes (1, 4).
            bc.size = new Vector2(newSize.x * bc.size.x, newSize.y * bc.size.y);
        }
        else if (collider is PolygonCollider2D)
        {
            var pc = (PolygonCollider2D)collider;
             
            // Each path's points are scaled into a new array and written back with SetPath, so
            // every path of a multi-path polygon is rescaled.
            for (int i = 0; i < pc.pathCount; i++)
            {
                var vectors = new Vector2[pc.GetPath(i).Length];
                 
                for (int j = 0; j < vectors.Length; j++)
                {
                    vectors[j] = new Vector2(pc.GetPath(i)[j].x * newSize.x, pc.GetPath(i)[j].y * newSize.y);
                }

                pc.SetPath(i, vectors);
            }
        }

        // The offset is scaled for any collider type, including ones that are neither box nor
        // polygon, whose shape is left as it was.
        collider.offset = new Vector2(newSize.x * collider.offset.x, newSize.y * collider.offset.y);
    }

    public void Adjust(Transform transform, Vector2 newSize)
    {
        transform.position = new Vector3(transform.position.x * newSize.x, transform.position.y * newSize.y, transform.position.z);
    }

    public void Adjust(ref Vector3 value, Vector2 newSize)
    {
        value = new Vector3(value.x * newSize.x, value.y * newSize.y, value.z);
    }

    public void Adjust(UIWidget widget, Vector2 newSize)
    {

        // The int cast truncates; for example, a width of 101 scaled by 0.5 becomes 50, so
        // repeated scale-and-undo can drift by a pixel.
        widget.width = (int)(newSize.x * widget.width);
        widget.height = (int)(newSize.y * widget.height);
    }
}
