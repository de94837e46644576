/*
 * Combines several hint effects into one, passing initialization and every show or hide call to
 * each effect in its list, in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultipleHintsEffect : HintEffect
{
    [SerializeField]
    List<HintEffect> pointers;
    public override void Initialize(IRatioFixer ratioFixer, IAdjuster adjuster)
    {
        foreach (HintEffect effect in pointers)
        {
            effect.Initialize(ratioFixer, adjuster);
        }
    }

    public override void SetActiveEffect(bool value, bool withAdditionalEffect = true)
    {
        foreach (HintEffect effect in pointers)
        {
            effect.SetActiveEffect(value, withAdditionalEffect);
        }
    }

    /// <summary>
    /// Both menu commands use the default withAdditionalEffect of true.
    /// </summary>
    [ContextMenu("EnableEffects")]
    public void EnableEffects()
    {
        this.SetActiveEffect(true);
    }

    [ContextMenu("DisableEffects")]
    public void DisableEffects()
    {
        this.SetActiveEffect(false);
    }
}
