/*
 * Writes "v" plus the platform app version into the attached UILabel on Awake, and exposes the
 * most recently awakened instance.
 */
using UnityEngine;

public class VersionNo : MonoBehaviour 
{
	static VersionNo myInstance;
	public static VersionNo GetInstance
	{
		get { return myInstance; }
	}
	
	private void Awake()
	{
		myInstance = this;	
		GetComponent<UILabel>().text = "v" + TelmeTra.TelmeTraPlatform.getAppVersion();
	}

	public void SetText()
	{
		string VersionLabeLText = "v" + TelmeTra.TelmeTraPlatform.getAppVersion();
	}
}
