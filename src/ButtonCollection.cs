/*
 * Makes a group of UIButtons react as one. Their own components are disabled at Start, and presses
 * on this object's box collider recolour all of them together.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ButtonCollection : MonoBehaviour {

	public UIButton[] buttons;

	void Start() {
		if(buttons != null) {
			foreach(UIButton aButton in buttons) {
				aButton.enabled = false;
			}
		}
	}

	void ActivateButtons() {
		if (buttons != null) {
			foreach (UIButton aButton in buttons) {
				aButton.UpdateColor (false, false);
			}
		}
	}

	void DeactivateButtons() {
		if (buttons != null) {
			foreach (UIButton aButton in buttons) {
				aButton.UpdateColor (true, false);
			}
		}
	}

	void OnPress(bool isPressed) {
		if (isPressed) {
			ActivateButtons ();
		} else {
			DeactivateButtons ();		
		}
	}
}
