using UnityEngine;

/// <summary>
/// Shows a digit label, for instance one digit of a code; its TweenAlpha shows and hides it.
/// </summary>
public class DigitEffect : HintEffect
{
    [SerializeField]
    private UILabel digit;
    private TweenAlpha tween;

    public override void Initialize(IRatioFixer ratioFixer, IAdjuster adjuster)
    {
        tween = digit.GetComponent<TweenAlpha>();
        ratioFixer.Adjust(digit);
    }

    /// <summary>
    /// With the additional effect the digit fades in or out; otherwise it switches at once.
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
            digit.alpha = value ? 1f : 0f;
        }
    }
}
