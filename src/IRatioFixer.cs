using UnityEngine;

/// <summary>
/// The RatioFixer overloads that callers reach through the interface, with the same defaults, so
/// each call binds as it would on RatioFixer.
/// </summary>
public interface IRatioFixer
{
    void Adjust(Collider2D collider, bool withYOxis = false, bool withOffset = true);

    void Adjust(Collider2D collider, bool width = false, bool height = false, bool xOffset = false, bool yOffset = false);

    void Adjust(Transform transform, bool withYOxis = false);

    void Adjust(UIWidget widget, bool withYOxis = false);
}
