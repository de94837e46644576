/*
 * A code-entry puzzle built on the slot-combination base. Switching it on or off also toggles a
 * close-button collider, a blocking collider and a fade tween, then raises onEnabled or
 * onDisabled. FinishPuzzle does the same shutdown without raising onDisabled, and Adjust moves the
 * close button and passes the new size to each slot.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CodeEnteringPuzzle2 : StatesCombinationPuzzle
{
    [SerializeField] private Collider2D closeButtonCollider;
    [SerializeField] private Collider2D blockingCollider;
    [SerializeField] private TweenAlpha fade;

    public Button.ButtonClickedEvent onEnabled;
    public Button.ButtonClickedEvent onDisabled;

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void SetActivePuzzle(bool value)
    {
        // The base call toggles every child collider first, and the two colliders set next are
        // then forced to the same value.
        base.SetActivePuzzle(value);

        closeButtonCollider.enabled = value;
        blockingCollider.enabled = value;
        fade.Play(value);

        if (value == true)
        {
            onEnabled.Invoke();
        }
        else
        {
            onDisabled.Invoke();
        }
    }

    public override void DisablePuzzle()
    {
        SetActivePuzzle(false);
    }

    public override void EnablePuzzle()
    {
        SetActivePuzzle(true);
    }

    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    public void FinishPuzzle()
    {
        // Calls the base directly instead of SetActivePuzzle, so onDisabled listeners are not
        // invoked here.
        base.SetActivePuzzle(false);
        closeButtonCollider.enabled = false;
        blockingCollider.enabled = false;
        fade.Play(false);
    }

    public void ClearOnDisabledClickedEvent()
    {
        // Replaces the event with a new instance. This drops every listener on the old one,
        // including any assigned in the Inspector.
        onDisabled = new Button.ButtonClickedEvent();
    }

    public override void Adjust(Vector2 size)
    {
        IAdjuster adjuster = new Adjuster();

        adjuster.Adjust(closeButtonCollider.transform, size);

        foreach (PuzzleStateSlot puzzleStateSlot in slots)
        {
            puzzleStateSlot.Adjust(size);
        }
    }
}
