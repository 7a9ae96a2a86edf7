/*
 * Singleton match panel: Awake publishes the instance before base setup runs, and Hide logs before
 * hiding.
 */
using UnityEngine;

public class CardGameManager : NewPanelParent
{
		public static CardGameManager instance;
		public GameObject matchObjects;
	
		void Awake ()
		{
				instance = this;
				base.Awake ();
		}

		public override void Hide ()
		{
				Debug.LogError ("Hide Card Game");
				base.Hide ();
		}
}
