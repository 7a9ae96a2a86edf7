/*
 * Consumable item that also links an UpgradeItem and a powerup type.
 */
using UnityEngine;

public class MountItem : ConsumableItem
{
    public UpgradeItem mountUpgrade;
	public PowerupManager.PowerupType mountType;
}
