/*
 * Runs a pause menu with a save-and-exit button. Initialize runs once: it takes the first two
 * TweenPosition components as the open and close animations and rescales widgets and the pause
 * collider. It also hooks the button to onSaveAndExitPressed and publishes Instance. OnPausePress
 * then alternates the two tweens and toggles a blocking collider.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SaveAndExit : MonoBehaviour
{
    /// <summary>
    /// True while the menu is down; OnPausePress flips it on each call.
    /// </summary>
    private bool activated = false;

    [Space(10)]
    public UIButton saveAndExitButton;
    [Space(10)]
    public UIWidget saveAndExitWidget;
    [Space(10)]
    public Collider2D pauseCollider;
    [Space(10)]
    public Collider2D blockingCollider;
    [Space(10)]
    public UIWidget pause;
    public UIWidget backgound;

    public event Action onPausePressed = () => { };
    public event Action onSaveAndExitPressed = () => { };

    private TweenPosition downMenu;
    private TweenPosition upMenu;

    public static SaveAndExit Instance { get; private set; }

    private IRatioFixer ratioFixer;
    private IAdjuster adjuster;

    private bool isInitialiazed;

    public void Initialize(IRatioFixer ratioFixer, IAdjuster adjuster)
    {
        // Later calls return early, so widgets are not scaled twice and no second click handler is
        // added.
        if (isInitialiazed)
        {
            return;
        }

        // Relies on component order: the first found plays when opening and the second when
        // closing. With fewer than two, the indexing throws.
        downMenu = GetComponentsInChildren<TweenPosition>()[0];
        upMenu = GetComponentsInChildren<TweenPosition>()[1];

        this.ratioFixer = ratioFixer;
        this.adjuster = adjuster;

        AdjustToAspectRatio();
        Subscriptions();

        Instance = this;
        isInitialiazed = true;
    }

    private void AdjustToAspectRatio()
    {
        ratioFixer.Adjust(pause);
        // Only the collider's width follows the aspect ratio; its height and offset stay the same.
        ratioFixer.Adjust(pauseCollider, true, false, false, false);
        ratioFixer.Adjust(backgound);
        ratioFixer.Adjust(saveAndExitWidget);
    }

    private void Subscriptions()
    {
        // The lambda reads the event when the click happens, so subscribers added after Initialize
        // still get called.
        saveAndExitButton.onClick.Add(new EventDelegate(() => { onSaveAndExitPressed(); }));
    }

    public void OnLevelCompletedHandler()
    {
        pauseCollider.enabled = false;
        // Turns off both the pause input and the button's input, so neither can be pressed any
        // more.
        saveAndExitButton.GetComponent<Collider2D>().enabled = false;
    }

    public void Adjust(Vector2 size)
    {
        adjuster.Adjust(saveAndExitButton.GetComponent<UIWidget>(), size);

        adjuster.Adjust(pause, size);
        adjuster.Adjust(backgound, size);
    }

    public void OnPausePress()
    {
        if (!activated)
        {
            downMenu.ResetToBeginning();
            downMenu.PlayForward();

            blockingCollider.enabled = true;

            activated = true;
        }
        else
        {
            upMenu.ResetToBeginning();
            upMenu.PlayForward();

            blockingCollider.enabled = false;

            activated = false;
        }

        // Raised after the state has flipped, whether the menu opened or closed.
        onPausePressed();
    }
}
