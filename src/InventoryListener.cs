using UnityEngine;

/// <summary>
/// Handles Inventory updates listener
/// </summary>
public abstract class InventoryListener : MonoBehaviour{

	public abstract void UpdateInventory(int count);

}
