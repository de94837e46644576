/*
 * Represents one room of a scene that fades in and out, points the shared back, right and left
 * buttons at its neighbouring rooms, and switches its tap gestures and puzzles off while it
 * leaves. Initialize caches the two tweens, anchors the widget and subscribes to tween completion,
 * and must run before SetActiveLocation. Widget depths are shifted down on leaving and restored
 * when the leave fade ends.
 */
using UnityEngine;
using System;

public class Location : MonoBehaviour
{
    #region Setters
    public bool disableAfterStart = true;
    #endregion

    #region Navigation
    public Location right;
    public Location left;
    public Location back;
    #endregion

    public BasePuzzle[] puzzles;

    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event Action<Location, Location> goToLocationEvent = (a, b) => { };

    private TweenAlpha fadeOut;
    private TweenAlpha fadeIn;

    private int fadeInDepthGap = 50;

    public void Initialize()
    {
        // The first TweenAlpha is the show fade and the second is the leave fade.
        fadeOut = GetComponents<TweenAlpha>()[0];
        fadeIn = GetComponents<TweenAlpha>()[1];
        AnchorWidget();
        Subscriptions();
    }

    private void GapDepths(int gapValue)
    {
        // Only active children are visited, since GetComponentsInChildren skips inactive objects
        // by default.
        foreach (var w in GetComponentsInChildren<UIWidget>())
        {
            w.depth += gapValue;
        }
    }

    public void Subscriptions()
    {
        // Taps are re-enabled only once the show fade completes.
        fadeOut.onFinished.Add(new EventDelegate(() =>
        {
            foreach (var p in this.GetComponentsInChildren<TouchScript.Gestures.TapGesture>())
            {
                p.enabled = true;
            }
        }));
        fadeIn.onFinished.Add(new EventDelegate(() =>
        {
            // Depths are lowered by the gap when leaving and raised back here once the fade ends,
            // keeping the outgoing room drawn beneath the incoming one meanwhile. They are raised
            // while the room is still active, so its widgets are found.
            GapDepths(fadeInDepthGap);
            this.gameObject.SetActive(false);
        }));
    }

    public void SetActiveLocation(bool value)
    {
        if (value)
        {
            fadeOut.ResetToBeginning();
            fadeOut.PlayForward();
            // A null neighbour hides the matching shared button instead of leaving it pointed at
            // the previous room.
            if (back != null)
            {
                BackButton.Instance.ActivateButton();
                BackButton.Instance.destination = back;
            }
            else
                BackButton.Instance.DeactivateButton();
            if (right != null)
            {
                RightButton.Instance.ActivateButton();
                RightButton.Instance.destination = right;
            }
            else
                RightButton.Instance.DeactivateButton();
            if (left != null)
            {
                LeftButton.Instance.ActivateButton();
                LeftButton.Instance.destination = left;
            }
            else
                LeftButton.Instance.DeactivateButton();
        }
        else
        {
            fadeIn.ResetToBeginning();
            fadeIn.PlayForward();
            // Taps and puzzles are switched off immediately, so the room cannot be used while it
            // fades.
            foreach (var p in this.GetComponentsInChildren<TouchScript.Gestures.TapGesture>())
            {
                p.enabled = false;
            }
            foreach (var p in puzzles)
            {
                p.SetActivePuzzle(false);
            }
            GapDepths(-fadeInDepthGap);
        }
    }
    [ContextMenu("Anchor")]
    public void AnchorWidget()
    {
        var widget = GetComponent<UIWidget>();
        var panel = GetComponentInParent<UIPanel>();
        // Zero offsets on all sides stretch the widget to the parent panel's edges.
        widget.SetAnchor(panel.gameObject, 0, 0, 0, 0);
    }
}
