/*
 * Holds a selected main slot and a row of spare slots, keeps a panel of spares that slides up and
 * down, and raises events when items are picked up, selected, presented or used. Initialize must
 * run once before anything else: it caches the tweens, builds the slot list, initializes every
 * slot, wires the handlers and publishes the static Instance. The button or a main-slot tap
 * toggles the panel. When the up tween finishes, two per-frame handlers are added to updateEvent,
 * and either one lowers the panel on a click outside the spares or after downTime seconds. Tapping
 * a spare that holds an item makes the main slot mirror it, which is how an item becomes selected.
 */
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;



public class Inventory : MonoBehaviour, IInventory
{
    #region main fields

    [SerializeField]
    private MainSlot mainSlot;
    [SerializeField]
    private InventorySlot[] spares;
    /// <summary>
    /// Built in Initialize with the main slot at index 0, followed by the spares in serialized
    /// order; it is null until then.
    /// </summary>
    private List<InventorySlot> slots;

    public GameObject inventoryButton;

    /// <summary>
    /// Seconds the raised panel may stay up before DownHandler lowers it; the counter must exceed
    /// this value strictly.
    /// </summary>
    public float downTime = 10f;

    /// <summary>
    /// Taken by index from the child TweenPosition components in Initialize, so it depends on
    /// hierarchy order; MoveUpSparesConstantly uses the third one.
    /// </summary>
    private TweenPosition upSpares;
    private TweenPosition downSpares;
    private Collider2D inventoryButtonCollider;


    /// <summary>
    /// Set true when raising starts and cleared only by the down tween's finish handler, so it
    /// stays true while the panel is being lowered.
    /// </summary>
    private bool sparesUp = false;


    private HintEffect effect;
    private float effectRadius = 55;

    private Item requaredItem;
    #endregion

    #region events

    /// <summary>
    /// Invoked every frame by Update with this GameObject as sender; the auto-close handlers are
    /// added to it and removed from it at runtime.
    /// </summary>
    private event EventHandler updateEvent = (a, b) => {};
    public event Action<Item> itemChangesEvent = (a) => {};
    public event Action<Item> itemUsedEvent = (a) => {};
    public event Action<Item> itemPickedUp = (a) => {};
    public event Action<Item> presentItem = (a) => {} ;
    public event Action<Item> itemDestroyed = (a) => {} ;
    public event Action itemSelecting = () => {} ;
    public event Action itemPickingUp = () => { };

    public event Action onSparesUpEvent = () => { };
    public event Action onSparesDownEvent = () => { };


    #endregion

    #region properties
    public List<InventorySlot> Slots
    {
        get
        {
            return slots;
        }
    }

    public static Inventory Instance {
        get;
        private set;
    }

    /// <summary>
    /// Always derived from the main slot's mirrored slot, so assigning it changes nothing; the
    /// value follows ReflectedSlot.
    /// </summary>
    public Item SelectedItem
    {
        get
        {
            return (mainSlot.ReflectedSlot != null) ?  mainSlot.ReflectedSlot.CurrentItem : null; }
        private set {}
    }
    #endregion

    private bool isInitialiazed = false;

    private IAdjuster adjuster;
    private ILogger logger;

    /// <summary>
    /// The guard makes repeat calls no-ops. Instance is published before the slots are initialized.
    /// </summary>
    public void Initialize( IRatioFixer ratioFixer, IAdjuster adjuster, ILogger logger)
    {
        if (isInitialiazed)
            return;
        this.adjuster = adjuster;
        this.logger = logger;
        inventoryButtonCollider = inventoryButton.GetComponent<Collider2D>();
        upSpares = GetComponentsInChildren<TweenPosition>()[0];
        downSpares = GetComponentsInChildren<TweenPosition>()[1];
        Instance = this;
        ratioFixer.Adjust(inventoryButtonCollider,false,true);
        slots = new List<InventorySlot>();
        slots.Add(mainSlot);
        slots.AddRange(spares);

        foreach( var i in slots)
            i.Initialize(adjuster,ratioFixer);

        Subscriptions();
        isInitialiazed = true;
    }

    /// <summary>
    /// Copies entries into spares by index: a null entry clears that slot, an array longer than
    /// spares throws, and a shorter one leaves the remaining slots untouched.
    /// </summary>
    public void LoadState( Item[] itemsInSlots)
    {
        for (int i = 0; i < itemsInSlots.Length; i++)
            spares[i].CurrentItem = itemsInSlots[i];

    }

    /// <summary>
    /// Empty spares are skipped, so positions are not kept; for example, spares holding IDs 3,
    /// nothing, 7 give [3, 7].
    /// </summary>
    public uint[] GetItemsInside()
    {
        var items = new List<uint>();

        foreach (var i in spares)
            if (i.CurrentItem != null)
                items.Add(i.CurrentItem.ID);

        return items.ToArray();
    }

    public void SetItems(Item[] items)
    {
        for (int i = 0; i < items.Length; i++)
            spares[i].CurrentItem = items[i];
    }

    private void Update()
    {
        updateEvent(this.gameObject,null);
    }

    private void Subscriptions()
        {       
        // The tween finish handlers do most of the state switching: they re-enable colliders,
        // clear sparesUp and add the auto-close handlers.
        downSpares.onFinished.Add(new EventDelegate(default_DownMoveFinishedHandler));
        upSpares.onFinished.Add(new EventDelegate(default_UpMoveFinishedHandler));
        inventoryButton.GetComponent<TapGesture>().Tapped += InventoryButtonPressedHandler;

        mainSlot.mainSlotTaped += MainSlotTapedOnceHandler;

        foreach(var i in spares)
        {
            i.tapedOnce += SlotTapedOnceHandler;
            i.tapedTwice += SlotTapedTwiceHandler;
        }


    }

    private void MainSlotTapedOnceHandler(InventorySlot arg1, Item arg2)
    {
        InventoryButtonPressedHandler(null, null);
    }

    /// <summary>
    /// Matches the parameterless mainSlotTaped event, so tapping the main slot toggles the panel
    /// exactly like the button does.
    /// </summary>
    private void MainSlotTapedOnceHandler()
    {
        InventoryButtonPressedHandler(null, null);
    }

    private void SlotTapedTwiceHandler(InventorySlot slot, Item item)
    {        
        presentItem(item);
    }

    /// <summary>
    /// Re-tapping the slot that is already mirrored does nothing, and only a slot that holds an
    /// item can become selected.
    /// </summary>
    private void SlotTapedOnceHandler(InventorySlot slot, Item item)
    {
        if(mainSlot.ReflectedSlot != slot)
            if (item != null)
            {
                mainSlot.ReflectedSlot = slot;
                itemSelecting();
                itemChangesEvent(item);
            }
    }

#region sizingMethods 

    public void Adjust(Vector2 size)
    {
        adjuster.Adjust(inventoryButtonCollider,size);
        adjuster.Adjust(inventoryButton.transform,size);
        adjuster.Adjust(inventoryButton.GetComponent<UIWidget>(),size);
    }

    #endregion

    #region Events handlers







    /// <summary>
    /// Turns off every tap target without lowering the panel, so no further inventory interaction
    /// is possible.
    /// </summary>
    public void OnLevelCompletedHandler()
    {
        SetActiveSparesColliders(false);
        inventoryButtonCollider.enabled = false;
        mainSlot.GetComponent<Collider2D>().enabled = false;
    }

    private void InventoryButtonPressedHandler(object sender, EventArgs e)
    {
        if (!sparesUp) {
            MoveUpSpares();
        } else {
            MoveDownSpares();
        }
    }

    /// <summary>
    /// The button and the main slot stop taking taps at once. The spare colliders are enabled only
    /// by the up tween's finish handler, and the main slot only by the down tween's finish handler.
    /// </summary>
    public void MoveUpSpares()
    {

        if (!sparesUp) {
            upSpares.ResetToBeginning();
            upSpares.PlayForward();

            inventoryButton.GetComponents<TweenAlpha>()[0].ResetToBeginning();
            inventoryButton.GetComponents<TweenAlpha>()[0].PlayForward();
            sparesUp = true;
            inventoryButton.GetComponent<Collider2D>().enabled = false;
            mainSlot.Collidable = false;
            onSparesUpEvent();
        }
    }

    /// <summary>
    /// Like MoveUpSpares, but plays the third child TweenPosition instead of upSpares and leaves
    /// the main slot collider enabled.
    /// </summary>
    public void MoveUpSparesConstantly()
    {
        if (!sparesUp) {
            GetComponentsInChildren<TweenPosition>()[2].ResetToBeginning();
            GetComponentsInChildren<TweenPosition>()[2].PlayForward();

            inventoryButton.GetComponents<TweenAlpha>()[0].ResetToBeginning();
            inventoryButton.GetComponents<TweenAlpha>()[0].PlayForward();
            sparesUp = true;
            inventoryButton.GetComponent<Collider2D>().enabled = false;
            onSparesUpEvent();
        }
    }

    /// <summary>
    /// The spare colliders and the auto-close handlers are dropped at once, so nothing reacts while
    /// the panel is lowering, and the counter is reset so the next raise gets a full downTime.
    /// </summary>
    public void MoveDownSpares()
    {
        if (sparesUp) {
            downSpares.ResetToBeginning();
            downSpares.PlayForward();
            SetActiveSparesColliders(false);
            inventoryButton.GetComponents<TweenAlpha>()[1].ResetToBeginning();
            inventoryButton.GetComponents<TweenAlpha>()[1].PlayForward();

            inventoryButton.GetComponent<Collider2D>().enabled = false;
            updateEvent -= DownOnClickHandler;
            updateEvent -= DownHandler;
            counter = 0;
            onSparesDownEvent();
        }
    }


    public bool IsSparesUp
    {
        get
        {
            return sparesUp;
        }
    }

    private void SetActiveSparesColliders(bool value)
    {
        foreach (var i in spares)
            i.GetComponent<Collider2D>().enabled = value;

    }



    #region Assistant methods

    void default_DownMoveFinishedHandler()
    {
        inventoryButtonCollider.enabled = true;
        sparesUp = false;
        inventoryButton.GetComponent<Collider2D>().enabled = true;
        mainSlot.Collidable = true;
    }

    /// <summary>
    /// Adds one copy of each auto-close handler. MoveDownSpares removes them, so each raise and
    /// lower cycle stays balanced.
    /// </summary>
    void default_UpMoveFinishedHandler()
    {    
        inventoryButtonCollider.enabled = true;
        SetActiveSparesColliders(true);
        inventoryButton.GetComponent<Collider2D>().enabled = true;
        updateEvent += DownOnClickHandler;
        updateEvent += DownHandler;

    }
        

    private Vector2 touchPoint;
    private Collider2D tempCollider;

    /// <summary>
    /// Checks the held state rather than the press frame. On any frame with the left button held
    /// over something other than a spare collider, including empty space, the panel is lowered.
    /// </summary>
    private void DownOnClickHandler(object sender, EventArgs args)
    {

        if (Input.GetMouseButton(0))
        {
            touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            tempCollider = Physics2D.OverlapPoint(touchPoint);            
            foreach (var i in spares)
                if (tempCollider == i.GetComponent<Collider2D>())                  
                    return;            
            MoveDownSpares();
        }
    }

    private float counter = 0f;

    /// <summary>
    /// Counts from the end of the up tween, and taps do not reset it. For example, with downTime 10
    /// the panel lowers on the first frame the total passes 10 seconds.
    /// </summary>
    private void DownHandler(object sender, EventArgs args)
    {
        counter += Time.deltaTime;
        if(counter > downTime)
        {
            MoveDownSpares();
            counter = 0f;
        }
    }
    #endregion


#endregion

    #region inventory methods

    /// <summary>
    /// Stores the item in the first empty spare. If every spare is full the item is not stored, but
    /// itemPickedUp, presentItem and itemPickingUp still fire, in that order.
    /// </summary>
    public void PickUpItem(Item item)
    {        
        foreach (var i in spares)
            if (i.CurrentItem == null)
            {
                i.CurrentItem = item;
                break;
            }
                
        itemPickedUp(item);
        presentItem(item);
        itemPickingUp();                                                  
    }

    /// <summary>
    /// Fills a slot the same way, but raises only itemPickedUp.
    /// </summary>
    public void PickUpItemWithOutPresenter(Item item)
    {
        foreach (var i in spares)
            if (i.CurrentItem == null)
            {
                i.CurrentItem = item;
                break;
            }

        itemPickedUp(item);
    }

    /// <summary>
    /// Requires a selection, because the first line dereferences ReflectedSlot. The item is cleared
    /// before ReflectedSlot is nulled, since that reference is still needed, and listeners receive
    /// null.
    /// </summary>
    public void UseAndDestroyItem()
    {
        mainSlot.ReflectedSlot.CurrentItem = null;
        mainSlot.ReflectedSlot = null;
        SelectedItem = null;
        itemChangesEvent(null);

    }

    /// <summary>
    /// The slot must hold an item, because the ReflectedSlot setter reads its sprite. Unlike a tap,
    /// this also reselects the same slot and raises itemChangesEvent before itemSelecting.
    /// </summary>
    public void SelectItem(InventorySlot slot)
    {
        mainSlot.ReflectedSlot = slot;
        SelectedItem = mainSlot.ReflectedSlot.CurrentItem;
        itemChangesEvent(SelectedItem);
        itemSelecting();
    }


  


    public void ItemUsed(Item item)
    {
        itemUsedEvent(item);
    }

    #endregion

    #region Other
    /// <summary>
    /// Returns the local position of the first spare holding the item, or Vector3.zero when none
    /// does; a null item matches the first empty spare.
    /// </summary>
    public Vector3 ItemSlotPosition(Item item)
    {
        foreach (var i in spares)
            if (i.CurrentItem == item)
                return i.transform.localPosition;
        return Vector3.zero;
    }

    public Vector3 MainslotPosition()
    {
        return mainSlot.transform.localPosition;
    }

    /// <summary>
    /// Checks only the spares, since the main slot just mirrors one of them; a null item returns
    /// true whenever a spare is empty.
    /// </summary>
    public bool Contains(Item item)
    {
        foreach (var i in spares)
            if (i.CurrentItem == item)
                return true;

        return false;
    }

    #endregion


    /// <summary>
    /// Drops every subscriber of the public events. updateEvent is left untouched, so any
    /// auto-close handlers already running keep running.
    /// </summary>
    public void ResetEvents()
    {
        itemChangesEvent = (a) => { };
        itemUsedEvent = (a) => { };
        itemPickedUp = (a) => { };
        presentItem = (a) => { };
        itemDestroyed = (a) => { };
        itemSelecting = () => { };
        itemPickingUp = () => { };

        onSparesUpEvent = () => { };
        onSparesDownEvent = () => { };
    }




}
