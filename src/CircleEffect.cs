using UnityEngine;

/// <summary>
/// A circle sprite that marks a spot; its TweenAlpha shows and hides it.
/// </summary>
public class CircleEffect : HintEffect
{
    private UIWidget circle;
    private TweenAlpha tween;

    public override void Initialize(IRatioFixer ratioFixer, IAdjuster adjuster)
    {
        circle = GetComponent<UIWidget>();
        tween = GetComponent<TweenAlpha>();
        ratioFixer.Adjust(circle);
    }

    /// <summary>
    /// With the additional effect it fades in or out; otherwise it switches at once.
    /// </summary>
    public override void SetActiveEffect(bool value, bool withAdditionalEffect = true)
    {
        if (withAdditionalEffect)
        {
            tween.Play(value);
        }
        else
        {
            tween.enabled = false;
            circle.alpha = value ? 1f : 0f;
        }
    }
}
