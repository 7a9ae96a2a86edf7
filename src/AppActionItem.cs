/*
 * Store item that adds one string field, appActionURL, to StoreItem.
 */
using UnityEngine;

public class AppActionItem : StoreItem
{
	public string appActionURL;
}
