/*
 * Abstract loading panel that shows a status message and exposes an optional timeout callback.
 */
using UnityEngine;

public abstract class GenericLoadingMenuView : UIPanelHelper
{
	public abstract void UpdateMessage(string message);

	public System.Action timeOutAction = null;
}
