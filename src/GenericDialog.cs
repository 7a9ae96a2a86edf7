/*
 * Abstract base for dialogs with yes/no, single-button or no-button layouts, where callers pass
 * the title, body, button labels and the delegates to run.
 */
using UnityEngine;

public abstract class GenericDialog : UIPanelHelper 
{
    public delegate void OnYesClicked();
    public delegate void OnNoClicked();
	
    /// <summary>
    /// noDelegate defaults to null, so a No choice may run nothing.
    /// </summary>
    public abstract void ShowYesNo(string title, string body, string yes, string no, OnYesClicked yesDelegate, OnNoClicked noDelegate = null);
	public abstract void ShowOk(string title, string body, string yes, OnYesClicked yesDelegate, bool showCharacterSprites = false, bool leaveUp = false, bool tween = false);
    public abstract void ShowNoButtons(string title, string body);
}
