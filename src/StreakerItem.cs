/*
 * Places a 3D store item in the Streaker equip slot.
 */
using UnityEngine;

public class StreakerItem : Store3DItem
{
	public string streakerName;
	
	public override StoreManager.EquipType equipType()
	{
		return StoreManager.EquipType.Streaker;
	}

}
