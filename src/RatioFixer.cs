/*
 * Rescales colliders, transforms, vectors and widgets to match the screen's aspect ratio.
 * Initialize must run first. It publishes the instance as Instance and stores correctionMultiplier
 * as the main camera's aspect divided by a reference ratio, which defaults to 16:9. Overloads
 * without a size argument multiply the chosen axes by that factor. Overloads that take a Vector2
 * use that vector's components per axis and ignore the stored factor.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatioFixer : MonoBehaviour, IRatioFixer
{
    public static RatioFixer Instance { get; set; }

    private float currentRatio;
    private float correctionMultiplier;
    private float originalRatio = 16f / 9f;

    public void Initialize(float originalRatio = 16f / 9f)
    {
        Instance = this;

        currentRatio = Camera.main.aspect;
        this.originalRatio = originalRatio;
        // Example: a 4:3 camera gives 1.333 / 1.778 = 0.75, so scaled widths shrink by a quarter.
        // On a 16:9 screen the factor is 1 and nothing changes.
        correctionMultiplier = currentRatio / originalRatio;
    }

    public void Adjust(Collider2D collider, Vector2 newSize, bool withOffset = true)
    {
        if(collider == null)
        {
            return;
        }

        // Colliders that are neither box nor polygon keep their shape; only the offset step below
        // still applies to them.
        if (collider is BoxCollider2D)
        {
            BoxCollider2D bc = (BoxCollider2D)collider;

            // Only the box's width is scaled here. Its height is kept, while the polygon branch
            // scales both axes.
            bc.size = new Vector2(newSize.x * bc.size.x, bc.size.y);
        }
        else if (collider is PolygonCollider2D)
        {
            PolygonCollider2D pc2d = (PolygonCollider2D)collider;

            for (int i = 0; i < pc2d.pathCount; i++)
            {
                // Points are read with GetPath and written back with SetPath, one path at a time.
                Vector2[] points = new Vector2[pc2d.GetPath(i).Length];

                for (int j = 0; j < points.Length; j++)
                {
                    points[j] = new Vector2(pc2d.GetPath(i)[j].x * newSize.x, pc2d.GetPath(i)[j].y * newSize.y);
                }

                pc2d.SetPath(i, points);
            }
        }

        if (withOffset)
        {
            // Scales the offset per axis: offset (2, 1) with newSize (0.5, 2) becomes (1, 2).
            collider.offset = new Vector2(newSize.x * collider.offset.x, newSize.y * collider.offset.y);
        }
    }

    /// <summary>
    /// Scales width by the stored factor, and height only when withYOxis is set.
    /// </summary>
    public void Adjust(Collider2D collider, bool withYOxis = false, bool withOffset = true)
    {
        if(collider == null)
        {
            return;
        }

        if (collider is BoxCollider2D)
        {
            BoxCollider2D bc = (BoxCollider2D)collider;
            Vector2 newSize = new Vector2(bc.size.x * correctionMultiplier, bc.size.y);

            if (withYOxis)
            {
                newSize.y *= correctionMultiplier;
            }

            bc.size = newSize;
        }
        else if (collider is PolygonCollider2D)
        {
            PolygonCollider2D pc2d = (PolygonCollider2D)collider;

            for (int i = 0; i < pc2d.pathCount; i++)
            {
                Vector2[] points = new Vector2[pc2d.GetPath(i).Length];

                for (int j = 0; j < pc2d.GetPath(i).Length; j++)
                {
                    points[j] = new Vector2(pc2d.GetPath(i)[j].x * correctionMultiplier, pc2d.GetPath(i)[j].y);
                }

                pc2d.SetPath(i, points);
            }
        }

        if (withOffset)
        {
            // The offset is scaled on both axes whenever withOffset is true, even if the size kept
            // its height.
            collider.offset *= correctionMultiplier;
        }
    }

    /// <summary>
    /// Each flag picks one axis of the size or the offset to multiply by the stored factor. With
    /// every flag false, the collider comes out unchanged.
    /// </summary>
    public void Adjust(Collider2D collider, bool width = false, bool height = false, bool xOffset = false, bool yOffset = false)
    {
        if(collider == null)
        {
            return;
        }

        if (collider is BoxCollider2D)
        {
            BoxCollider2D bc = (BoxCollider2D)collider;
            Vector2 newSize = new Vector2(bc.size.x, bc.size.y);

            if (width)
            {
                newSize.x *= correctionMultiplier;
            }
            if (height)
            {
                newSize.y *= correctionMultiplier;
            }
            bc.size = newSize;
        }
        else if (collider is PolygonCollider2D)
        {
            PolygonCollider2D pc2d = (PolygonCollider2D)collider;

            for (int i = 0; i < pc2d.pathCount; i++)
            {
                Vector2[] points = new Vector2[pc2d.GetPath(i).Length];

                for (int j = 0; j < pc2d.GetPath(i).Length; j++)
                {
                    points[j] = new Vector2(pc2d.GetPath(i)[j].x, pc2d.GetPath(i)[j].y);

                    if (width)
                    {
                        points[j].x *= correctionMultiplier;
                    }
                    if (height)
                    {
                        points[j].y *= correctionMultiplier;
                    }
                }

                pc2d.SetPath(i, points);
            }
        }

        Vector2 offset = new Vector2(collider.offset.x, collider.offset.y);

        if (xOffset)
        {
            offset.x *= correctionMultiplier;
        }
        if(yOffset)
        {
            offset.y *= correctionMultiplier;
        }

        collider.offset = offset;
    }

    public void Adjust(Transform transform, Vector2 newSize)
    {
        // Multiplies the world position per axis: (4, 2) with newSize (0.5, 1) becomes (2, 2), and
        // z is kept.
        transform.position = new Vector3(transform.position.x * newSize.x, transform.position.y * newSize.y, transform.position.z);
    }

    public void Adjust(Transform transform, bool withYOxis = false)
    {
        // Only x is scaled unless withYOxis is set; z is never changed.
        Vector3 newValue = new Vector3(transform.position.x * correctionMultiplier,
                                    transform.position.y,
                                    transform.position.z);
        if(withYOxis)
        {
            newValue.y *= correctionMultiplier;
        }

        transform.position = newValue;
    }

    public void Adjust(ref Vector3 value, bool x = false, bool y = false)
    {
        if (x)
        {
            value.x *= correctionMultiplier;
        }
        if (y)
        {
            value.y *= correctionMultiplier;
        }
    }

    public void Adjust(ref Vector3 value)
    {
        // Scales all three components, z included.
        value *= correctionMultiplier;
    }

    public void Adjust(UIWidget widget, Vector2 newSize, bool withHeight = false)
    {
        // The cast truncates toward zero: a width of 101 scaled by 0.75 gives 75.75, which becomes
        // 75.
        widget.width = (int)(newSize.x * widget.width);

        if (withHeight)
        {
            widget.height = (int)(newSize.y * widget.height);
        }
    }

    public void Adjust(UIWidget widget, bool withYOxis = false)
    {
        // Height is scaled only when withYOxis is set, and it is truncated the same way.
        widget.width = (int)(widget.width * correctionMultiplier);

        if(withYOxis)
        {
            widget.height = (int)(widget.height * correctionMultiplier);
        }
    }
}
