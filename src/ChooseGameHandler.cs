/*
 * Defines the abstract view contract for the game chooser and the menu handler that drives it.
 * Awake passes the handler to its view and then turns its own GameObject off. Activate clears the
 * error message and shows the view, and Deactivate hides it. The back button is allowed only while
 * the loading flag is false.
 */
using UnityEngine;

public abstract class ChooseGameView : UIPanelHelper {
	public abstract void SetHandler(ChooseGameHandler handler);
	public abstract void UpdateState(bool loading, string errorMessage);
}

public class ChooseGameHandler : MonoBehaviour, IMenuHandler {
	public ChooseGameView view;

	private string currentErrorMessage;
	
	private bool loading;

	#region IMenuHandler implementation
	public bool ShowBanners {
		get { return false; }
	}
	
	public bool CanUseBackButton {
		get { return !loading; }
	}
	
	public bool AddToMenuStack {
		get { return true; }
	}
	#endregion
	
	private void Awake()
	{
		view.SetHandler(this);
		gameObject.SetActive(false);
	}

	public void Activate()
	{
        currentErrorMessage = null;
		view.Show();
	}
	
	public void Deactivate()
	{
		view.Hide();
	}
}
