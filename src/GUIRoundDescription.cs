/*
 * Fills one row of a round summary: the round title or winner banner, both players' times and, on
 * the total row, the split labels. A negative time stands for a round that side has not yet
 * played. SetRound also starts a coroutine that copies the winner's portrait into this row's
 * texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIRoundDescription : MonoBehaviour {
	public UILabel roundLabel;
	public UILabel splitPlayerLabel;
	public UILabel splitOppLabel;
	public UILabel timePlayerLabel;
	public UILabel timeOppLabel;
	public UIWidgetHelper winGroup;
	public UILabel winnerRoundLabel;
	public UITextureHelper winnerTexture;

	public bool isTotalRoundObj;
	public bool isLocalGame = false;
	public bool isMyTurn;

	// Use this for initialization
	void Start () {
		isLocalGame = false;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetRound(string roundText, float newPlayerTime, float newOppTime, GameState.WinState roundWinState, UITextureHelper winnerPortrait, bool isCurrentRound)
	{
		gameObject.active = true;

		StartCoroutine(SetWinnerTexture(winnerPortrait));
		
		// Won and Lost both show the banner with the round text; any other state shows the plain
		// round label.
		if(roundWinState == GameState.WinState.Won)
		{
			roundLabel.text = string.Empty;
			winGroup.ActivateChildren(true);
			winnerRoundLabel.text = roundText;
		}
		else if(roundWinState == GameState.WinState.Lost)
		{
			roundLabel.text = string.Empty;
			winGroup.ActivateChildren(true);
			winnerRoundLabel.text = roundText;
		}
		else
		{
			winGroup.ActivateChildren(false);
			roundLabel.text = roundText;
		}
		
		// If both times are negative, nobody has played, and the current round shows whose turn it
		// is. If only the opponent's is negative, a local game shows Hidden for the player's time
		// and Your turn! for the opponent; otherwise it shows the player's time and Their turn!.
		if(0f > newPlayerTime && 0f > newOppTime) {
			timePlayerLabel.text = isCurrentRound && isMyTurn ? "Your turn!" : "---";
			timeOppLabel.text = isCurrentRound && !isMyTurn ? "Their turn!" : "---";
			splitPlayerLabel.text = string.Empty;
			splitOppLabel.text = string.Empty;
		} else if (0f > newOppTime) {
			timePlayerLabel.text = isLocalGame ? "Hidden" : GuiHudHandler.FormatScoreIntFromFloat(newPlayerTime);
			timeOppLabel.text = isLocalGame ? "Your turn!" : "Their turn!";
			splitPlayerLabel.text = string.Empty;
			splitOppLabel.text = string.Empty;
		} else if (0f > newPlayerTime) {
			timePlayerLabel.text = "Your turn!";
			timeOppLabel.text = "Hidden";
			splitPlayerLabel.text = string.Empty;
			splitOppLabel.text = string.Empty;
		} else {
			timePlayerLabel.text = GuiHudHandler.FormatScoreIntFromFloat(newPlayerTime);
			timeOppLabel.text = GuiHudHandler.FormatScoreIntFromFloat(newOppTime);
			if(isTotalRoundObj) {
				splitPlayerLabel.color = Color.black;
				splitOppLabel.color = Color.black;
				if(0f <= newPlayerTime)
					splitPlayerLabel.text = GuiHudHandler.FormatScoreIntFromFloat(newPlayerTime);
				if(0f <= newOppTime)
					splitOppLabel.text = GuiHudHandler.FormatScoreIntFromFloat(newOppTime);
			}
		}
	}
	
	IEnumerator SetWinnerTexture(UITextureHelper winnerPortrait) {
		float startTime = Time.time;
		// Polls for up to five seconds. A non-empty URL is loaded from the web and ends the loop;
		// otherwise the resource path is reloaded every 0.2 seconds, so a URL set later still gets
		// picked up.
		while(Time.time < startTime + 5.0f) {
			if(winnerPortrait && winnerTexture) {
				
				string url = winnerPortrait.imageURL;
				if(url != null && url.Length > 0) {
					winnerTexture.LoadImageFromWeb(url);
					yield break;
				} else {
					winnerTexture.LoadImageFromResources(winnerPortrait.imagePath);
					yield return new WaitForSeconds(0.2f);
				}
			} else {
				yield break;
			}
		}
	}
}
