/*
 * Abstract base for equipable items: each subclass reports an equip type, plus three float tuning
 * fields.
 */
using UnityEngine;

public abstract class EquipableItem : StoreItem
{
    public abstract StoreManager.EquipType equipType();

    public float coinMultiplier;
    public float chanceForDollar;
    public float chanceForTrophy;
}
