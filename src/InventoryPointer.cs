/*
 * Moves a circle effect over an inventory slot to point the player at an item. While active, it
 * follows the spares panel between the item's slot and the main slot. Once that item is selected,
 * it raises onRightItemSelected and switches itself off. Hint calls SetActive and listens for the
 * event, and UnSubscribe detaches the inventory handlers.
 */
using UnityEngine;

public class InventoryPointer : MonoBehaviour
{
    [SerializeField]
    CircleEffect pointer;
    public Item pointedItem;
    IInventory inventory;

    public event System.Action onRightItemSelected;

    bool isActive;

    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }

    public void Initialize(IInventory inventory, IRatioFixer ratioFixer, IAdjuster adjuster, ILogger logger)
    {
        // Falls back to the first CircleEffect among the children when none is set.
        if (pointer == null)
        {
            pointer = GetComponentInChildren<CircleEffect>();
        }
        pointer.Initialize(ratioFixer, adjuster);
        this.inventory = inventory;
    }

    public void SetActive(bool value, Item pointedItem = null)
    {

        if (value)
        {
            inventory.onSparesDownEvent += OnSparesDownHandler;
            inventory.onSparesUpEvent += OnSparesUpHandler;
            inventory.itemChangesEvent += OnItemSelectedHandler;
            pointer.SetActiveEffect(true, true);
            this.pointedItem = pointedItem;
            isActive = true;

            // The start position depends on whether the spares panel is up: the item's own slot if
            // it is, otherwise the main slot.
            if (inventory.IsSparesUp)
            {
                pointer.transform.localPosition = inventory.ItemSlotPosition(pointedItem);
            }
            else
            {
                pointer.transform.localPosition = inventory.MainslotPosition();
            }
        }
        else
        {
            inventory.onSparesDownEvent -= OnSparesDownHandler;
            inventory.onSparesUpEvent -= OnSparesUpHandler;
            inventory.itemChangesEvent -= OnItemSelectedHandler;
            pointer.SetActiveEffect(false, false);
            isActive = false;
        }
    }

    public void OnSparesDownHandler()
    {
        pointer.transform.localPosition = inventory.MainslotPosition();
    }
    public void OnSparesUpHandler()
    {
        pointer.transform.localPosition = inventory.ItemSlotPosition(pointedItem);
    }

    public void OnItemSelectedHandler(Item selectedItem)
    {
        // Any other selection is ignored; on a match, the event is raised before the pointer
        // switches off.
        if (selectedItem == pointedItem)
        {
            this.onRightItemSelected();
            SetActive(false);
        }
    }

    public void UnSubscribe()
    {
        // Each pass removes at most one subscription of each handler, which clears up to ten
        // repeats.
        for (int i = 0; i < 10; i++)
        {
            try
            {
                inventory.onSparesDownEvent -= OnSparesDownHandler;
            }
            catch { }
            try
            {
                inventory.onSparesUpEvent -= OnSparesUpHandler;
            }
            catch { }
            try
            {
                inventory.itemChangesEvent -= OnItemSelectedHandler;
            }
            catch { }
        }
    }

}
