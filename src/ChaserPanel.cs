/*
 * Fade is a coroutine. It activates the panel, then lowers the white background's material alpha
 * by 0.05 every 0.1 seconds. When the alpha reaches zero it deactivates the panel and restores the
 * original colour, so the next fade starts from full colour.
 */
using UnityEngine;
using System.Collections;

public class ChaserPanel : MonoBehaviour 
{
	public SpriteSharesSheet whiteBackground;

	public IEnumerator Fade()
	{
		Color originalColor = whiteBackground.GetComponent<Renderer>().material.color;
		this.gameObject.SetActiveRecursively(true);
		Material fadeMaterial = whiteBackground.GetComponent<Renderer>().material;
		Color fadeColor = fadeMaterial.color;
		while(true)
		{
			fadeColor = fadeMaterial.color;
			fadeColor.a -= 0.05f;
			fadeMaterial.color = fadeColor;
			yield return new WaitForSeconds(.1f);
			if(fadeMaterial.color.a <= 0f)
			{
				this.gameObject.SetActiveRecursively(false);
				fadeMaterial.color = originalColor;
				break;
			}
		}
	}
}
