/*
 * Holds an inspector-assigned array of OpponentTextures. Start and Update do nothing.
 */
using UnityEngine;

public class OpponentContainer : MonoBehaviour 
{
	public OpponentTextures[] inspectorOpponentObjects;
	void Start () 
	{
	
	}
	
	void Update () 
	{
	}
}
