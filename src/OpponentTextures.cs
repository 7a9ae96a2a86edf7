/*
 * Holds an inspector-assigned array of UITextures. Start and Update do nothing.
 */
using UnityEngine;

public class OpponentTextures : MonoBehaviour {

	public UITexture[] opponentTextures;
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}
}
