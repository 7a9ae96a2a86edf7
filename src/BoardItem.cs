/*
 * Board store item that equips in the Board slot. Ownership is delegated to its bundle when one is
 * set. isEquippable accepts a board that is default or owned, or one whose bundle reports itself
 * owned.
 */
using UnityEngine;

public class BoardItem : Store3DItem
{
    public string boardName;
    public ProductBundle belongsToBundle;

    public override StoreManager.EquipType equipType()
    {
        return StoreManager.EquipType.Board;
    }

    public bool isBoardOwned()
    {
        if (belongsToBundle != null)
        {
            return StoreManager.instance.isOwned(belongsToBundle);
        }

        return StoreManager.instance.isOwned(this);
    }

    public override bool isEquippable()
    {
        if (isDefault || StoreManager.instance.isOwned(this))
        {
            if (this is EquipableItem)
            {
                return true;
            }
        }
        if (belongsToBundle != null && belongsToBundle.isOwned())
        {
            return true;
        }

		return false;
    }

}
