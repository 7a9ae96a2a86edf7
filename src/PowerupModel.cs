/*
 * Tells the linked PowerupControl each time this renderer first comes into view, and re-arms once
 * it leaves view.
 */
using UnityEngine;

public class PowerupModel : MonoBehaviour {
	
	bool isVisible;
	
	public PowerupControl myControl;
	
	void Start ()
	{
		isVisible = false;	
	}
	
	void OnBecameVisible()
	{
		if(!isVisible)
		{
			isVisible = true;
			myControl.BecameVisible();
		}
	}
	
	void OnBecameInvisible()
	{
		isVisible = false;
	}
}
