/*
 * Switches paired on and off visuals, either sprites or plain GameObjects, where any of the four
 * may be left unassigned. Toggle() reads the current state from the first assigned indicator,
 * flips every assigned one, and returns the new state, while Toggle(bool) sets a given state
 * directly.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{
    public UISprite onSprite;
    public UISprite offSprite;
	public GameObject onGameObject;
	public GameObject offGameObject;
    public UILabel amountLabel;

    public bool Toggle()
    {
        // Current state comes from onSprite if assigned, else onGameObject, else an inactive
        // offSprite; with none assigned it reads off, so the call returns true.
        if (onSprite != null ? onSprite.gameObject.activeSelf : (onGameObject != null ? onGameObject.activeSelf : (offSprite != null && !offSprite.gameObject.activeSelf)))
        {
            if (onSprite != null)
            {
                onSprite.gameObject.SetActive(false);
            }
            if (offSprite != null)
            {
                offSprite.gameObject.SetActive(true);
            }
			if(onGameObject != null) {
				onGameObject.SetActive(false);
			}
			if(offGameObject != null) {
				offGameObject.SetActive(true);
			}
            return false;
        }
        if (onSprite != null)
        {
            onSprite.gameObject.SetActive(true);
        }
        if (offSprite != null)
        {
            offSprite.gameObject.SetActive(false);
        }
		if(onGameObject != null) {
			onGameObject.SetActive(true);
		}
		if(offGameObject != null) {
			offGameObject.SetActive(false);
		}
        return true;
    }

    public void Toggle(bool turnOn)
    {
        if (onSprite != null)
        {
            onSprite.gameObject.SetActive(turnOn);
        }
        if (offSprite != null)
        {
            offSprite.gameObject.SetActive(!turnOn);
        }
		if(onGameObject != null) {
			onGameObject.SetActive(turnOn);
		}
		if(offGameObject != null) {
			offGameObject.SetActive(!turnOn);
		}
    }

}
