/*
 * Drives one interactable scene object: a tap runs inspector-set actions, plus item-gated ones
 * that fire only when the item from getSelectedItem matches the required item. Initialize runs
 * once. It caches components, fits the collider, saves the starting visibility, collider state and
 * alpha as bytes, hooks the tap and fade events, and anchors the widget. GetState and SetState
 * convert between that byte layout and the live sprite and collider.
 */
using UnityEngine;
using TouchScript.Gestures;
using System;
using UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class InteractableObject : MonoBehaviour
{
	[SerializeField]
	[UniqueIdentifier]
	string id;
	[SerializeField]
	bool visible;
	[SerializeField]
	bool collidable;
	[SerializeField]
	float alpha;
    [SerializeField]
    Item requaredItem;
	[Space(10)]
	public bool withItemFirst;
	public	UnityEngine.UI.Button.ButtonClickedEvent actionsWithoutItem;
	public	UnityEngine.UI.Button.ButtonClickedEvent actionsWithItem;
	[Space(10)]
	public	UnityEngine.UI.Button.ButtonClickedEvent onFadeOutOnFinish;
	public	UnityEngine.UI.Button.ButtonClickedEvent onFadeInOnFinish;

	private Collider2D this2Dcollider;
	private TapGesture gesture;
	private TweenAlpha fadeOut;
	private TweenAlpha fadeIn;
    private UIBasicSprite thisImage;
    private Func<Item> getSelectedItem;
    /// <summary>
    /// Starts as an empty delegate, so ExecuteHandler can call it with no listener attached.
    /// </summary>
    private Action<Item> itemUsed = delegate { };

    [Space(10)]
    public bool anchor = true;

    IRatioFixer ratioFixer;
    IAdjuster adjuster;
    ILogger logger;


    bool isInitialiazed = false;
    /// <summary>
    /// Captured by Initialize from GetState; see GetState for the layout.
    /// </summary>
    byte[] defaultState;
    public string ID
    {
        get
        {
            return id;
        }

        private set
        {

        }
    }
    public Item RequaredItem
    {
        get { return requaredItem; }
    }
    public byte[] DefaultState
    {
        get { return defaultState; }
    }

    public Collider2D Collider
    {
        get { return this2Dcollider; }
    }
    public virtual void Initialize(Func<Item> getSelectedItem, IRatioFixer ratioFixer, IAdjuster adjuster, ILogger logger)
	{
        if (isInitialiazed)
        {
            return;
        }
        this.ratioFixer = ratioFixer;
        this.adjuster = adjuster;
        this.logger = logger;
        this.getSelectedItem = getSelectedItem;

        gesture = GetComponent<TapGesture>();
        this2Dcollider = GetComponent<Collider2D>();
        // The first TweenAlpha is the fade-out and the second the fade-in; with fewer than two
        // components, the index throws.
        fadeOut = GetComponents<TweenAlpha>()[0];
        fadeIn = GetComponents<TweenAlpha>()[1];
        thisImage = GetComponent<UIBasicSprite>();

        ratioFixer.Adjust(this2Dcollider, true, false, false, false);

        // Holds the sprite and collider state as found at initialization.
        defaultState = GetState();

        Subscriptions();

        ID = id;

        if (anchor)
        {
            AnchorWidget();
        }

        isInitialiazed = true;

	}

    public void SetState(bool visible, bool collidable, float alpha)
    {
        thisImage.enabled = visible;
        this2Dcollider.enabled = collidable;
        thisImage.alpha = alpha;
    }

    /// <summary>
    /// Reads the GetState layout and needs at least six bytes; a shorter array makes BitConverter
    /// throw.
    /// </summary>
    public void SetState(byte[] state)
    {
        bool visible = BitConverter.ToBoolean(state, 0);
        thisImage.enabled = visible;
        bool collidable = BitConverter.ToBoolean(state, 1);
        this2Dcollider.enabled = collidable;
        float alpha = BitConverter.ToSingle(state, 2);
        thisImage.alpha = alpha;
    }
    /// <summary>
    /// Layout: byte 0 is whether the sprite is enabled, byte 1 whether the collider is enabled, and
    /// bytes 2 to 5 the alpha float in this machine's byte order, six bytes in all.
    /// </summary>
    public byte[] GetState()
    {
        List<byte> bytes = new List<byte>();
        bytes.AddRange(BitConverter.GetBytes(thisImage.enabled));
        bytes.AddRange(BitConverter.GetBytes(this2Dcollider.enabled));
        bytes.AddRange(BitConverter.GetBytes(thisImage.alpha));
        return bytes.ToArray();       
    }

    private void Subscriptions()
    {
        if (gesture != null)
        {
            gesture.Tapped += ExecuteHandler;
        }
        fadeIn.AddOnFinished(()=> onFadeInOnFinish.Invoke());
		fadeOut.AddOnFinished(()=> onFadeOutOnFinish.Invoke());
    }
    public void Adjust(Vector2 size)
	{
		adjuster.Adjust(this2Dcollider, size);
	}
	public void OnLevelCompletedHandler()
	{
		SetActiveCollider(false);
	}

	public void SetActiveCollider(bool value)
	{
		// Exceptions are logged as errors with the object name, not thrown.
		try
		{
			this2Dcollider.enabled = value;
		}
		catch (Exception ex)
		{
			logger.PushMessage(name +" "+ ex.Message, LoggerMessageType.Error);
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
			logger.PushMessage(name + " " + ex.Message, LoggerMessageType.Error);
		}
	}
	public void FadeIn()
	{
		try
		{
			fadeIn.ResetToBeginning();
			fadeIn.PlayForward();
		}
		catch (Exception ex)
		{
			logger.PushMessage(name + " " + ex.Message, LoggerMessageType.Error);
		}
	}

	public void ExecuteHandler(object sender, EventArgs args)
	{
       
        // withItemFirst decides whether the item-gated actions come before or after the
        // unconditional ones; the required item is passed to itemUsed before its actions run.
        if (withItemFirst)
		{

            if (getSelectedItem() == requaredItem)
			{
                itemUsed(requaredItem);
				actionsWithItem.Invoke();
			}
			actionsWithoutItem.Invoke();
		}
		else
		{
			actionsWithoutItem.Invoke();
            if(getSelectedItem() == requaredItem)
            {
                itemUsed(requaredItem);
                actionsWithItem.Invoke();
            }
		}
	}
	public void ClearActionsWithoutItem()
	{
		// A new event drops inspector-set and runtime listeners alike.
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

	[ContextMenu("Anchor")]
	public void AnchorWidget()
	{
		UIWidget widget = GetComponent<UIWidget>();
		// The panel comes from the LocationsManager-tagged object or its nearest parent, not from
		// this object's own parents; all four sides are anchored with zero offsets.
		UIPanel panel = GameObject.FindGameObjectWithTag("LocationsManager").GetComponentInParent<UIPanel>();
		widget.SetAnchor(panel.gameObject, 0, 0, 0, 0);
	}
    [ContextMenu ("ResetID")]
    public void ResetID ()
    {
        // Overwrites the id with a new random GUID string.
        this.id = Guid.NewGuid ().ToString ();
    }
}
