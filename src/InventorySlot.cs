/*
 * Represents one slot that holds at most one Item and shows it through the slot's UISprite. The
 * first TapGesture stands for a single tap and the second for a double tap; both are forwarded as
 * tapedOnce or tapedTwice only while the slot holds an item. Initialize must run before the item
 * or collider members are used.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;



public class InventorySlot : MonoBehaviour
{

    protected TapGesture once,twice;
    protected UISprite thisSprite;
    protected Collider2D this2DCollider;

    private Item itemInslot;

    public event Action<Item> presentItem = (a) => {};
    public event Action<InventorySlot,Item> tapedOnce = (a,b) => {};
    public event Action<InventorySlot, Item> tapedTwice = (a, b) => { };
    private IAdjuster adjuster;

    /// <summary>
    /// A non-null item copies its atlas, sprite name and spareSlotSize into the slot sprite; null
    /// clears only the atlas, which leaves the old name and size.
    /// </summary>
    public virtual Item CurrentItem
    {
        get
        {            
            return itemInslot;
        }
        set
        {
            itemInslot = value;
            if (value != null)
            {
                thisSprite.atlas = itemInslot.sprite.atlas;
                thisSprite.spriteName = itemInslot.sprite.spriteName;
                thisSprite.width = (int)itemInslot.spareSlotSize.x;
                thisSprite.height = (int)itemInslot.spareSlotSize.y;
            }
            else
            {
                thisSprite.atlas = null;
            }
            
        }
    }

    public IAdjuster Adjuster
    {
        get
        {
            return adjuster;
        }
    }

    public bool Collidable
    {
        get
        {
            return this2DCollider.enabled;
        }
        set
        {
            this2DCollider.enabled = value;
        }

    }

    /// <summary>
    /// The gestures are fetched by component index, and they must be cached before Subscriptions
    /// hooks their Tapped events.
    /// </summary>
    public virtual void Initialize(IAdjuster adjuster, IRatioFixer ratioFixer)
    {
        this.adjuster = adjuster;
        once = GetComponents<TapGesture>()[0];
        twice = GetComponents<TapGesture>()[1];
        thisSprite = GetComponent<UISprite>();
        this2DCollider = GetComponent<Collider2D>();
        ratioFixer.Adjust(transform, false);
        ratioFixer.Adjust(this2DCollider, true,false,true,false);
        Subscriptions();
    }
    private void Subscriptions()
    {

        once.Tapped += Once;
        twice.Tapped += Twice;
    }

    protected virtual void Once(object sender, EventArgs args)
    {
        if(CurrentItem!=null)
            tapedOnce(this,CurrentItem);
    }

    protected virtual void Twice(object sender, EventArgs args)
    {
        if(CurrentItem!=null)
            tapedTwice(this,CurrentItem);
    }
    public void Adjust(Vector2 size)
    {
        adjuster.Adjust(this2DCollider, size);
        adjuster.Adjust(transform, size);
    }

    /// <summary>
    /// Has an EventHandler signature so it can be hooked to a gesture. It selects through
    /// Inventory.Instance, which must already be initialized, and does nothing for an empty slot.
    /// </summary>
    public void SelectItem(object sender, EventArgs args)
    {
        if (CurrentItem != null)
            Inventory.Instance.SelectItem(this);
    }
}
