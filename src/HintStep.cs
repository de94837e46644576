/*
 * Ties one hint step to a location and an effect. It initializes the effect once, rescales itself
 * and any circle and digit effects that a multiple effect holds, and shows or hides itself through
 * the effect.
 */
using UnityEngine;

public class HintStep : MonoBehaviour
{
    public Item requaredItem;

    [SerializeField]
    Location location;
    [SerializeField]
    HintEffect hintEffect;

    bool isInitialiazed = false;
    IInventory inventory;
    IAdjuster adjuster;
    IRatioFixer ratioFixer;

    public Location Location

    {
        get { return location; }

        set { location = value; }

    }

    public void Initialize(IAdjuster adjuster, IInventory inventory, IRatioFixer ratioFixer)
    {
        if (isInitialiazed)
        {
            return;
        }
        this.inventory = inventory;
        this.adjuster = adjuster;
        this.ratioFixer = ratioFixer;
        hintEffect.Initialize(ratioFixer, adjuster);

        // Uses the RatioFixer singleton rather than the ratioFixer argument.
        RatioFixer.Instance.Adjust(this.transform, false);
        isInitialiazed = true;
    }

    public void Adjust(Vector2 size)
    {
        // For a multiple effect, each CircleEffect and DigitEffect under it is adjusted as well,
        // before the step's own transform.
        if(hintEffect is MultipleHintsEffect)
        {
            foreach(CircleEffect effect in hintEffect.GetComponentsInChildren<CircleEffect>())
            {
                adjuster.Adjust(effect.transform, size);
            }
            foreach (DigitEffect effect in hintEffect.GetComponentsInChildren<DigitEffect>())
            {
                adjuster.Adjust(effect.transform, size);
            }
        }
        adjuster.Adjust(this.transform, size);
    }

    public virtual void SetActiveStep(bool value, bool withAdditionalEffect = false)
    {
        hintEffect.SetActiveEffect(value, withAdditionalEffect);
    }
}
