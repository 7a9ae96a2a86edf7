/*
 * Reusable dialogs keyed by DialogType in a static map filled at Awake. The static Show and
 * ShowWith open the instance for a type, with an optional title, body and yes, no or cancel
 * callbacks. Showing stores the callbacks, enables the blocker, replays the position tween and
 * records the time. Each button hides the dialog, disables the blocker, then runs its callback.
 * Cancel is ignored until preventCloseDelay seconds have passed, and Escape acts as No.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReallyGenericDialog : NewPanelParent {
	public DialogType myType;
	public TweenPosition positionTween;
	public UILabel titleLabel;
	public UILabel bodyLabel;
	public GameObject blocker;
	public delegate void OnYesClickedDel();
	public delegate void OnNoClickedDel();
	public delegate void OnCancelClickedDel();
	
	OnYesClickedDel yesClickDelegate;
	OnNoClickedDel noClickDelegate;
	OnCancelClickedDel cancelClickDelegate;
	
	public float preventCloseDelay;
	private float timeShown;
	
	/// <summary>
	/// Static, so entries are shared by every instance; a later Awake with the same type replaces
	/// the entry after a warning.
	/// </summary>
	private static Dictionary<DialogType, ReallyGenericDialog> dialogs = new Dictionary<DialogType, ReallyGenericDialog>();
	
	void Awake () {
		if(dialogs.ContainsKey(myType))
		{
			Debug.LogWarning("ALREADY HAVE A DIALOG OF TYPE " + myType.ToString());
			// The newest dialog of a type wins; the earlier one stays loaded but is no longer
			// reached through the static calls.
			dialogs[myType] = this;
		}
		else
		{
			dialogs.Add (myType, this);
		}
		
		
		base.Awake();
	}
	
	public static void Show(DialogType dialogType, OnYesClickedDel yesDelegate = null, OnNoClickedDel noDelegate = null, OnCancelClickedDel cancelDelegate = null)
	{
		if(dialogs.ContainsKey(dialogType)){
			dialogs[dialogType].Show(null, null, yesDelegate, noDelegate, cancelDelegate);
		}
		else
		{
			Debug.LogError ("DialogType " + dialogType.ToString() + " not defined!");
		}
	}
	
	public static void ShowWith(DialogType dialogType, string title=null, string body=null, OnYesClickedDel yesDelegate = null, OnNoClickedDel noDelegate = null, OnCancelClickedDel cancelDelegate = null)
	{
		if(dialogs.ContainsKey(dialogType)){
			dialogs[dialogType].Show(title, body, yesDelegate, noDelegate, cancelDelegate);
		}
		else
		{
			Debug.LogError ("DialogType " + dialogType.ToString() + " not defined!");
		}
	}
	
	public void CloseBlocker()
	{
		blocker.SetActive (false);
	}
	
	void Update () {
		// Escape is checked every frame this component runs and always takes the No path.
		if(Input.GetKeyDown (KeyCode.Escape))
		{
			OnNoClicked();
		}
	}
	
	public void Show(string title, string body, OnYesClickedDel yesDelegate, OnNoClickedDel noDelegate, OnCancelClickedDel cancelDelegate)
	{
		yesClickDelegate = yesDelegate;
		noClickDelegate = noDelegate;
		cancelClickDelegate = cancelDelegate;
		
		blocker.SetActive (true);
		// A null or empty title leaves the label's previous text, so text from an earlier ShowWith
		// can remain.
		if(titleLabel != null && title != null && title.Length > 0)
		{
			titleLabel.text = title;
		}
		if(bodyLabel != null && body != null && body.Length > 0)
		{
			bodyLabel.text = body;
		}

		if(positionTween != null)
		{
			// Reset before showing so the tween replays from its start.
			positionTween.Reset();
		}
		
		base.Show(false);

		if(positionTween != null)
		{
			positionTween.Play(true);
		}
		// Real time ignores timeScale, so the close delay still runs out while the game is paused.
		timeShown = Time.realtimeSinceStartup;
	}
	
	public void OnCancelClicked()
	{
		Debug.LogError("ReallyGenericDialog - OnCancelClicked");
		// With a delay of 2 and the dialog shown at 10.0, a click at 11.5 is ignored and a click
		// at 12.0 closes.
		if(Time.realtimeSinceStartup < timeShown + preventCloseDelay)
		{
			Debug.LogError("PreventCloseDelay not finished: " + preventCloseDelay);
			return;
		}
		
		Hide();
		
		CloseBlocker();
		
		// Callbacks run after hiding, so a callback can show this same dialog again.
		if(cancelClickDelegate != null)
		{
			cancelClickDelegate();
		}
	}
	
	public void OnNoClicked()
	{
		Hide();
		
		CloseBlocker();
		
		if(noClickDelegate != null)
		{
			noClickDelegate();
		}
	}
	
	public void OnYesClicked()
	{
		Hide();
		
		CloseBlocker();
		
		if(yesClickDelegate != null)
		{
			yesClickDelegate();
		}
	}
	
}
