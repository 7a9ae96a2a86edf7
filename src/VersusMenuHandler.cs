/*
 * Defines the abstract versus-screen view and the handler that holds the game, state and user it
 * displays and forwards its button presses. Awake links the view back to the handler and hides the
 * object; Activate refreshes the display before showing it.
 */
using UnityEngine;

public abstract class VersusMenuView : UIPanelHelper
{
	public abstract void SetHandler(VersusMenuHandler handler);
	
	public abstract void UpdateDisplay(BSGame game, GameState gameState, BSUser oppUser);
}
	

public class VersusMenuHandler : MonoBehaviour, IMenuHandler
{
	public VersusMenuView view;
	
	public GameState gameState = null;
	public BSGame currentGame = null;
	public BSUser currentUser = null;
	public System.Action buttonAction = null;
	public System.Action backAction = null;

	
	#region IMenuHandler
	public bool ShowBanners { get { return true; } }
	public bool CanUseBackButton { get { return true; } }
	public bool AddToMenuStack { get { return true; } }
	#endregion

	void Awake()
	{
		if (view != null)
			view.SetHandler(this);
			
		gameObject.SetActive(false);
	}
	
	public void Activate()
	{
		gameObject.active = true;
		UpdateView();
		view.Show();
	}
	
	public void Deactivate()
	{
		gameObject.active = false;
		view.Hide();
	}
	
	public void UpdateView()
	{
		view.UpdateDisplay(currentGame, gameState, currentUser);
	}

	public void NextPressed()
	{
		// buttonAction is called without a null check, so it must be set before Next is pressed.
		buttonAction();
	}
	
	public void BackPressed()
	{
		// Without a backAction, Back falls back to the game list.
		if (backAction == null)
			MenuManager.Instance.OpenGameList();
		else
			backAction();
	}

	/// <summary>
	/// Clears the local cached game, resets state for local play, then starts play through the HUD,
	/// in that order.
	/// </summary>
	public void ResetPNP()
	{
		GameStateCache.DeleteLocal();
		GameState.ResetForLocalPlay();
		GameHud.GetInstance.DoPlayButtonStuff();
	}
	
}
