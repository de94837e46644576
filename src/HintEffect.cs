/*
 * Base hint effect whose setup and show/hide hooks do nothing until a subclass overrides them.
 */
using UnityEngine;

public class HintEffect : MonoBehaviour
{
    public virtual void Initialize (IRatioFixer rationFixer, IAdjuster adjuster)
    {
    }

    public virtual void SetActiveEffect (bool value, bool withAdditionalEffect = true)
    {
    }
}
