/*
 * Fills one arena opponent slot with portrait, name, reward and castle, and forwards its battle
 * button to NewArenaPanel with the slot's opponentNumber.
 */
using UnityEngine;

public class ArenaOpponentDisplay : MonoBehaviour {
	public int opponentNumber;
	public UILabel opponentNameDisplay;
	public UITexture opponentTexture;
	public UILabel opponentRewardDisplay;
	public UILabel opponentCastleDisplay;


	public void SetupOpponentDisplay(string name,string texID,int rewardAmnt, string castle){

		opponentTexture.mainTexture = (Texture2D) Resources.Load(GameConstants.enemyTextureStoragePath + texID);
		opponentTexture.MakePixelPerfect();

		// Names longer than 8 characters are cut, so "Goblinking" becomes "Goblinki..". The
		// blank-name check runs only for shorter names.
		if (name.Length > 8) {
			opponentNameDisplay.text = name.Substring(0,8)+"..";
		}  else if (name.Trim ().Length == 0) {
			opponentNameDisplay.text = "GUEST";
		} else {
			opponentNameDisplay.text = name;
		}
		opponentRewardDisplay.text =  rewardAmnt.ToString ();
		opponentCastleDisplay.text = castle;
	}

	public void BattleOpponent(){
		NewArenaPanel.instance.BattleOpponent(opponentNumber);
	}


}
