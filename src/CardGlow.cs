/*
 * Sweeps the glow sprite's outer x by ±1.5 on a 2-second cycle while enabled, and restores it when
 * disabled.
 */
using UnityEngine;

public class CardGlow : MonoBehaviour {
	public UISprite	mySprite;
	private float origX;
	
	void Start () {
		origX = mySprite.sprite.outer.x;
	}
	
	void Update () {
		mySprite.sprite.outer.x = origX + (Mathf.PingPong(Time.time, 1f)-0.5f)*3f;
	}
	
	void OnDisable() {
		mySprite.sprite.outer.x = origX;
	}
}
