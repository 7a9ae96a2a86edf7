/*
 * Animates the spin-to-win sign with coroutines. Title blinks the text, Lights walks a light along
 * six blinkers, and AwardPrize stops both to flash every part together before restarting them.
 * Title and Lights restart themselves by name at their end, which keeps one copy of each running
 * and lets StopCoroutine with that name halt them. Reset stops every coroutine and hides all
 * parts.
 */
using UnityEngine;
using System.Collections;

public class SpinToWinLights : MonoBehaviour {
	
	public UISprite blinker1;
	public UISprite blinker2;
	public UISprite blinker3;
	public UISprite blinker4;
	public UISprite blinker5;
	public UISprite blinker6;
	public UISprite text;
	
	float normalTextOnTime = 2.0f;
	float normalTextOffTime = 0.5f;
	float flashTextOnTime = 1.0f;
	float flashTextOffTime = 0.25f;
	float normalTimeToBlink = 0.3f;
	float flashTimeToBlink = 0.15f;
	int timesToFlash = 3;
		
	public IEnumerator Title()
	{
		text.gameObject.active = true;
		// Each cycle shows the text for 2 s and hides it for 0.5 s.
		yield return new WaitForSeconds(normalTextOnTime);
		text.gameObject.active = false;
		yield return new WaitForSeconds(normalTextOffTime);
		
		StartCoroutine("Title");
	}
	
	public IEnumerator Lights()
	{
		// One cycle has ten 0.3 s waits, 3.0 s in all; the extra waits after blinkers 4, 5 and 6
		// leave gaps with no blinker lit.
		blinker1.gameObject.active = true;
		yield return new WaitForSeconds(normalTimeToBlink);
		blinker1.gameObject.active = false;
		blinker2.gameObject.active = true;
		yield return new WaitForSeconds(normalTimeToBlink);
		blinker2.gameObject.active = false;
		blinker3.gameObject.active = true;
		yield return new WaitForSeconds(normalTimeToBlink);
		blinker3.gameObject.active = false;
		blinker4.gameObject.active = true;
		yield return new WaitForSeconds(normalTimeToBlink);
		blinker4.gameObject.active = false;
		yield return new WaitForSeconds(normalTimeToBlink);
		blinker5.gameObject.active = true;
		yield return new WaitForSeconds(normalTimeToBlink);
		blinker5.gameObject.active = false;
		yield return new WaitForSeconds(normalTimeToBlink);
		yield return new WaitForSeconds(normalTimeToBlink);
		blinker6.gameObject.active = true;
		yield return new WaitForSeconds(normalTimeToBlink);
		blinker6.gameObject.active = false;
		yield return new WaitForSeconds(normalTimeToBlink);

		StartCoroutine("Lights");
	}

	public IEnumerator AwardPrize()
	{
		StopCoroutine("Title");
		StopCoroutine("Lights");
		
		// Three flashes of 1 s on and 0.25 s off take 3.75 s before the idle animations restart.
		for(int i = 0; i < timesToFlash; i++)
		{
			text.gameObject.active = true;
			blinker1.gameObject.active = true;
			blinker2.gameObject.active = true;
			blinker3.gameObject.active = true;
			blinker4.gameObject.active = true;
			blinker5.gameObject.active = true;
			blinker6.gameObject.active = true;
			yield return new WaitForSeconds(flashTextOnTime);
			text.gameObject.active = false;
			blinker1.gameObject.active = false;
			blinker2.gameObject.active = false;
			blinker3.gameObject.active = false;
			blinker4.gameObject.active = false;
			blinker5.gameObject.active = false;
			blinker6.gameObject.active = false;
			yield return new WaitForSeconds(flashTextOffTime);
		}
		
		StartCoroutine("Title");
		StartCoroutine("Lights");
	}
	
	public void Reset()
	{
		// Stopping coroutines first keeps a running loop from relighting a part after it has been
		// hidden.
		StopAllCoroutines();
		blinker1.gameObject.active = false;
		blinker2.gameObject.active = false;
		blinker3.gameObject.active = false;
		blinker4.gameObject.active = false;
		blinker5.gameObject.active = false;
		blinker6.gameObject.active = false;
		text.gameObject.active = false;
	}
	
}
