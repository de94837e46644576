using System;
using UnityEngine;

/// <summary>
/// What hints and the inventory pointer read from the inventory.
/// </summary>
public interface IInventory
{
    event Action<Item> itemChangesEvent;
    event Action onSparesUpEvent;
    event Action onSparesDownEvent;

    Item SelectedItem { get; }

    bool IsSparesUp { get; }

    Vector3 ItemSlotPosition(Item item);

    Vector3 MainslotPosition();
}
