/*
 * Fills the pre-match panel for one player with an avatar and a larger picture, both loaded from
 * Resources under the same key, and the name in upper case. It also rewinds the intro tweens.
 * ShowPlayer then plays them forward.
 */
using System;
using UnityEngine;

public class PreGamePlayerDisplay : MonoBehaviour
{
	
	
	public void SetupDisplay(string username, string userTex)
	{
		this.avatar.mainTexture = (Texture2D)Resources.Load("Art/Avatars/" + userTex);
		this.texture.mainTexture = (Texture2D)Resources.Load("Art/Islands/Enemies/" + userTex);
		this.texture.MakePixelPerfect();
		this.name.text = username.ToUpper();
		this.playerTweenPos.Reset();
		this.hudTweenPos.Reset();
		this.playerTweenScale.Reset();
	}
	
	
	/// <summary>
	/// Returns the player tween's duration so the caller can wait for the intro to finish.
	/// </summary>
	public float ShowPlayer()
	{
		this.playerTweenPos.Play(true);
		this.hudTweenPos.Play(true);
		this.playerTweenScale.Play(true);
		return this.playerTweenPos.duration;
	}
	
	
	public UITexture texture;
	
	
	public UITexture avatar;
	
	
	public UILabel name;
	
	
	public TweenPosition playerTweenPos;
	
	
	public TweenPosition hudTweenPos;
	
	
	public TweenScale playerTweenScale;
}
