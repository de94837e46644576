/*
 * Tappable navigation button: a tap passes destination to the goToLocation callback and then hides
 * the button. Initialize takes the first two TweenAlpha components as show and hide tweens,
 * optionally starts hidden, subscribes to the tap gesture and fits the collider. The collider is
 * turned off whenever the button hides and turned back on only when the show tween finishes.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;

public class MoveButton : MonoBehaviour {

    public Location destination;
    public bool disableAfterStart;

    private Collider2D thisCollider2D;
    private TweenAlpha fadeOut;
    private TweenAlpha fadeIn;
    private TapGesture gesture;
    private UIBasicSprite bSprite;

    private Action<Location> goToLocation;
    private IRatioFixer ratioFixer;
    private IAdjuster adjuster;

    private bool isInitialized;
    private bool isActive;

    public bool IsActive { get { return isActive; } }

    private void DeactivateCollider() {
        thisCollider2D.enabled = false;
    }

    private void ActivateCollider() {
        thisCollider2D.enabled = true;
    }

    private void DisableButton() {
        fadeIn.ResetToBeginning();
        fadeIn.PlayForward();
    }

    /// <summary>
    /// Runs once; repeat calls return before touching any state.
    /// </summary>
    public virtual void Initialize(Action<Location> goTolocation, IRatioFixer ratioFixer, IAdjuster adjuster) {
        if(isInitialized) {
            return;
        }

        this.ratioFixer = ratioFixer;
        this.adjuster = adjuster;

        goToLocation = goTolocation;

        // Relies on component order: index 0 shows the button and enables the collider when it
        // finishes, while index 1 hides it.
        fadeOut = GetComponents<TweenAlpha>()[0];
        fadeIn = GetComponents<TweenAlpha>()[1];

        thisCollider2D = GetComponent<Collider2D>();
        bSprite = GetComponent<UIBasicSprite>();

        if(disableAfterStart) {
            fadeIn.ResetToBeginning();
            fadeIn.PlayForward();
            thisCollider2D.enabled = false;
        }
        isActive = !disableAfterStart;

        gesture = GetComponent<TapGesture>();

        Subscriptions();
        AdjustRatio();

        isInitialized = true;
    }

    protected virtual void AdjustRatio() {
        ratioFixer.Adjust(thisCollider2D, false, true);
    }

    private void Subscriptions() {
        fadeOut.onFinished.Add( 
            new EventDelegate(() => {
                ActivateCollider();
                isActive = true;
            })
        );

        gesture.Tapped += (object sender, EventArgs args) => {
            GoToDestination();
            DeactivateButton();
        };
    }

    public void Adjust(Vector2 size) {
        adjuster.Adjust(thisCollider2D, size);
    }

    /// <summary>
    /// Disables only the collider, leaving visibility and isActive unchanged.
    /// </summary>
    public void OnLevelCompletedHandler() {
        thisCollider2D.enabled = false;
    }

    public void ActivateButton() {
        // Stops a hide tween that may still be running so it cannot overlap the show tween.
        // isActive becomes true at once, but the collider comes back only when the show tween
        // finishes.
        fadeIn.enabled = false;
        fadeOut.ResetToBeginning();
        fadeOut.PlayForward();
        isActive = true;
    }

    public void DeactivateButton() {
        // The hide tween plays only from the active state, so hiding twice does not restart it;
        // the collider is disabled in either case.
        if (IsActive) {
            fadeIn.ResetToBeginning();
            fadeIn.PlayForward();
        }
        isActive = false;
        DeactivateCollider();
    }

    public void GoToDestination() {
        if(destination != null) {
            goToLocation(destination);
        } else {
            Debug.Log("destination is null");
        }
    }
}
