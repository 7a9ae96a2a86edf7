/*
 * Store item that marks itself consumable in Awake and carries a type and count.
 */
using UnityEngine;

public class ConsumableItem : StoreItem
{
    public InventoryManager.ComsumableType consumableType;
    public int numberOfConsumables;

    void Awake()
    {
        isConsumable = true;
    }
}
