/*
 * ShowMessage waits half a second, shows the load panel and runs the ad runner with only the
 * "Messaging" subset. A watcher coroutine polls Running each frame and hides the load panel one
 * frame after it turns false. TimedOut hides the panel after one frame without waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine; 

public class NewPullMessageHandler : MonoBehaviour 
{ 
	public static NewPullMessageHandler instance;
	
	public GameOverAdRunner adRunner ;
	
	void Awake()
	{
		instance = this;
	}
	
	public void ShowMessage()
	{
		StartCoroutine(StartAds());
	}
	IEnumerator StartAds()
	{ 
		Debug.Log("NewPullMessageHandler.StartAds() time start =  " + Time.realtimeSinceStartup );
		yield return new WaitForSeconds(0.5f);
		NewLoadPanel.instance.Show();
		List<string> subset = new List<string>();
        subset.Add("Messaging");
		// The watcher starts before Run, but its first yield defers the Running check until after
		// Run returns.
		StartCoroutine(WaitForAds());
        adRunner.Run(subset);
		
	}
	
	public void TimedOut()
	{
		StartCoroutine(NotifyFinished());
	}
	
	IEnumerator NotifyFinished()
	{
		yield return null;
		NewLoadPanel.instance.Hide();
	}
	
	IEnumerator WaitForAds()
	{
		yield return null;
		while(adRunner.Running)
			yield return null;
		yield return StartCoroutine(NotifyFinished());
	}
}
