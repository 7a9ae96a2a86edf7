/*
 * Equipable store item whose equipType reports StoreManager.EquipType.Fun.
 */
using UnityEngine;

public class FunItem : EquipableItem
{

    public override StoreManager.EquipType equipType()
    {
        return StoreManager.EquipType.Fun;
    }
}
