/*
 * Makes a tappable area run inspector-set actions, plus a second action list that runs only when
 * the area's item is the one selected in the inventory singleton. Initialize fetches the
 * components once, fits the 2D collider, and hooks level unload, banner adjusting and the tap
 * gesture. The other methods fade the area, toggle its collider, clear action lists and run hint
 * delegates.
 */
using UnityEngine;
using TouchScript.Gestures;
using UI;
using System.Collections.Generic;
using System;

public class InteractableArea : MonoBehaviour
{
    private TweenAlpha fadeOut;
    private TweenAlpha fadeIn;
    private Collider2D this2Dcollider;
    private TapGesture gesture;
    public Item item;
    [Space(10)]
    public UnityEngine.UI.Button.ButtonClickedEvent actionsWithoutItem;
    public UnityEngine.UI.Button.ButtonClickedEvent actionsWithItem;
    [Space(10)]
    public List<EventDelegate> hintsPasser;
    [Space(10)]
    public bool withItemFirst;
    [Space(10)]
    public UnityEngine.UI.Button.ButtonClickedEvent onFadeOutOnFinish;
    public UnityEngine.UI.Button.ButtonClickedEvent onFadeInOnFinish;
    private UIBasicSprite thisImage;
    bool isInitialiazed = false;

    IRatioFixer ratioFixer;
    IAdjuster adjuster;
    ILogger logger;

    EventHandler updateEvent = delegate {};

    /// <summary>
    /// SceneBuilder calls this for every area under it; the area is switched off when the level
    /// unloads and rescaled with the banner layout.
    /// </summary>
    public void Initialize(IRatioFixer ratioFixer, LevelLoader levelLoader, AdvertiesmentManager advertiesmentManager, IAdjuster adjuster, ILogger logger)
    {
        if (isInitialiazed)
        {
            return;
        }

        this.ratioFixer = ratioFixer;
        this.adjuster = adjuster;
        this.logger = logger;

        gesture = GetComponent<TapGesture>();
        this2Dcollider = GetComponent<Collider2D>();
        // Needs at least two TweenAlpha components on this object: the first is the fade-out and
        // the second the fade-in; with fewer, the index throws.
        fadeOut = GetComponents<TweenAlpha>()[0];
        fadeIn = GetComponents<TweenAlpha>()[1];
        thisImage = GetComponent<UIBasicSprite>();

        ratioFixer.Adjust(this2Dcollider, true, false, false, false);
        levelLoader.onLevelUnloadEvent += OnLevelUnload;
        advertiesmentManager.onAdjusting += Adjust;
        Subscriptions();
        isInitialiazed = true;

    }

    private void Subscriptions()
    {
        if (gesture != null)
        {
            gesture.Tapped += ExecuteHandler;
        }
        // The lambdas read the event fields when the tween ends, so they reach whatever listeners
        // those fields hold at that moment.
        fadeIn.AddOnFinished(() => onFadeInOnFinish.Invoke());
        fadeOut.AddOnFinished(() => onFadeOutOnFinish.Invoke());
    }

    private void Adjust(Vector2 size)
    {
        adjuster.Adjust(this2Dcollider, size);
    }

    private void OnLevelUnload()
    {
        SetActiveCollider(false);
    }

    void Update()
    {
        // updateEvent starts as an empty delegate, so this per-frame call needs no null check.
        this.updateEvent(this.gameObject, null);
    }

    public void SetActiveCollider(bool value)
    {
        // Any exception is logged as a normal message with the object name instead of being
        // thrown.
        try
        {
            this2Dcollider.enabled = value;
        }
        catch (Exception ex)
        {
            logger.PushMessage(name + " " + ex.Message, LoggerMessageType.Normal);
        }
    }

    public void FadeOut()
    {
        try
        {
            fadeOut.ResetToBeginning();
            fadeOut.PlayForward();
        }
        catch (Exception ex)
        {
            logger.PushMessage(name + " " + ex.Message, LoggerMessageType.Normal);
        }
    }

    public void FadeIn()
    {
        fadeIn.ResetToBeginning();
        fadeIn.PlayForward();
    }

    public void ExecuteHandler(object sender, EventArgs args)
    {
        // With withItemFirst, a matching item is consumed and the with-item actions run before the
        // without-item ones, which always run; otherwise the order is reversed. A null item
        // matches whenever SelectedItem is null.
        if (withItemFirst)
        {
            if (Inventory.Instance.SelectedItem == item)
            {
                Inventory.Instance.ItemUsed(item);
                actionsWithItem.Invoke();
            }
            actionsWithoutItem.Invoke();
        }
        else
        {
            actionsWithoutItem.Invoke();
            if (Inventory.Instance.SelectedItem == item)
            {
                Inventory.Instance.ItemUsed(item);
                actionsWithItem.Invoke();
            }
        }
    }
    public void ClearActionsWithoutItem()
    {
        // Assigning a new event drops every listener, both inspector-set and runtime ones.
        actionsWithoutItem = new UnityEngine.UI.Button.ButtonClickedEvent();
    }
    public void ClearActionsWithItem()
    {
        actionsWithItem = new UnityEngine.UI.Button.ButtonClickedEvent();
    }

    public void EnableColliders()
    {
        this2Dcollider.enabled = true;
    }

    public void DisableCollider()
    {
        this2Dcollider.enabled = false;
    }

    public void PassHints()
    {
        // Runs each NGUI delegate in list order.
        foreach(var hint in hintsPasser)
        {
            hint.Execute();
        }
    }

    [ContextMenu("Anchor")]
    public void AnchorWidget()
    {
        UIWidget widget = GetComponent<UIWidget>();
        UIPanel panel = GetComponentInParent<UIPanel>();
        // Anchors all four sides to the parent panel with zero offsets.
        widget.SetAnchor(panel.gameObject, 0, 0, 0, 0);
    }
}
