/*
 * Runs a chase pattern: every 0.35 s the current left and right light pair turns off and the next
 * pair, wrapping to 0, turns on.
 */
using UnityEngine;

public class PrizeScreenLights : MonoBehaviour
{
	public Renderer[] leftLights;
	public Renderer[] rightLights;
	private int currLight = 0;
	
	void Start()
	{
		InvokeRepeating("BlinkLights", 0.0f, 0.35f);
		
		foreach(Renderer light in leftLights)
			light.enabled = false;
		
		foreach(Renderer light in rightLights)
			light.enabled = false;
	}
	
	void BlinkLights()
 	{
		if(gameObject.active)
		{
  			leftLights[currLight].enabled = false;
  			rightLights[currLight].enabled = false;
			
  			currLight++;
  			// Wraps on leftLights.Length, so rightLights needs at least as many entries.
  			if(currLight >= leftLights.Length)
   				currLight = 0;
			
  			leftLights[currLight].enabled = true;
  			rightLights[currLight].enabled = true;
 		}
	}
}
