/*
 * On an NGUI click, finds a scene object by name and broadcasts the configured method to it and
 * all its children. Logs an error if no such object exists.
 */
using UnityEngine;


public class ButtonBroadcast : MonoBehaviour 
{
	public string methodName;
	public string gameObjectName;
	
	private void OnClick()
	{
		GameObject go = GameObject.Find (gameObjectName);
		if(go!=null)
		{
			go.BroadcastMessage(methodName);
		}
		else
		{
			Debug.LogError("Couldn't broadcast method " + methodName + " to object " + gameObjectName );
		}
	}
	
}
