/*
 * Exposes the most recently awakened instance statically; each Awake overwrites the shared
 * reference.
 */
using UnityEngine;

public class ServiceGameObject : MonoBehaviour
{
	static ServiceGameObject sharedInstance = null;
	public static GameObject GameObject
	{
		get {return sharedInstance.gameObject;}
	}
	
	public static ServiceGameObject Script
	{
		get {return sharedInstance;}
	}
	
	private void Awake()
	{
		sharedInstance = this;
	}
}
