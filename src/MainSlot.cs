/*
 * Shows the selected item by mirroring another slot instead of holding its own item, drawing that
 * item at its mainSlotSize. Initialize swaps the base tap handlers for one that raises
 * mainSlotTaped, so a single tap on it is not gated on an item and a double tap does nothing.
 */
using System;
using UnityEngine;


public class MainSlot : InventorySlot
{
    private InventorySlot reflectedSlot;
    public event Action mainSlotTaped = delegate { };

    public InventorySlot ReflectedSlot
    {
        get
        {
            return reflectedSlot;
        }
        // A non-null slot must hold an item, because its sprite is read; null clears only the
        // atlas.
        set
        {
            reflectedSlot = value;
            if (reflectedSlot != null)
            {
                thisSprite.atlas = reflectedSlot.CurrentItem.sprite.atlas;
                thisSprite.spriteName = reflectedSlot.CurrentItem.sprite.spriteName;
                thisSprite.width = (int)reflectedSlot.CurrentItem.mainSlotSize.x;
                thisSprite.height = (int)reflectedSlot.CurrentItem.mainSlotSize.y;
            } else
            {
                thisSprite.atlas = null;
            }
        }
    }

    public override void Initialize(IAdjuster adjuster, IRatioFixer ratioFixer)
    {
        base.Initialize(adjuster, ratioFixer);
        // Removes the handlers the base Initialize just attached.
        try
        {
            once.Tapped -= Once;
        } catch { }
        try
        {
            twice.Tapped -= Twice;
        } catch { }
        once.Tapped += MainSlotOnceTaped;
    }
    
    private void MainSlotOnceTaped(object sender, EventArgs e)
    {
        mainSlotTaped();
    }
}
