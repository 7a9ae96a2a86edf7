/*
 * Debug panel for the AI's hand and last move. Clicking the collider toggles AI debugging through
 * AIHandler, and UpdateInfo fills the labels and shows the panel. In non-debug builds with
 * hideForBuild set, clicks are ignored and the panel stays hidden.
 */
using System.Collections.Generic;
using UnityEngine;


public class AIDebugVisuals : MonoBehaviour{

		public static AIDebugVisuals instance;
		public UILabel[] lbls;
		public UILabel lastLbl;
		public GameObject child;
		private bool isOn;

		public bool hideForBuild = true;

		private void Awake ()
		{
				instance = this;
				child.SetActive (false);
		}

		private void OnMouseDown ()
		{

		if(hideForBuild && !Debug.isDebugBuild) {
			return;
		}

				if (!isOn) {
						isOn = true;
						
			
						
						
						// Turning debugging on leaves the panel hidden; it appears when UpdateInfo
						// next runs.
						AIHandler.instance.DebugAi (true);
						return;
				}
				isOn = false;
				child.SetActive (false);
				AIHandler.instance.DebugAi (false);
				return;
		}

		public void UpdateInfo (Deck playerDeck)
		{

		if(hideForBuild && !Debug.isDebugBuild) {
			child.SetActive (false);
			return;
		} else {
			Debug.Log("Is debug build? "+Debug.isDebugBuild);
		}


				List<Card> miniHand = playerDeck.cardsInHand;
				child.SetActive (true);
				// lbls needs at least as many entries as the hand. A card whose name equals
				// lastDrawnCard gets the [N] mark.
				for (int i = 0; i < miniHand.Count; i++) {
						if (playerDeck.lastDrawnCard == miniHand [i].name) {
								lbls [i].text = miniHand [i].ToString () + "  [N]";
						} else {
								lbls [i].text = miniHand [i].ToString ();
						}
				}


				if (playerDeck.lastPlayed.Count > 0) {
						// lastPlayedWasDiscard is read at the same index as lastPlayed, so the two
						// lists stay parallel.
						lastLbl.text = playerDeck.lastPlayed [playerDeck.lastPlayed.Count - 1].name + ((playerDeck.lastPlayedWasDiscard [playerDeck.lastPlayed.Count - 1]) ? "DISCARDED" : string.Empty);
				
				} else {
						lastLbl.text = "no card played by ai yet";
				}
			
				
		}

}
