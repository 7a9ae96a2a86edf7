/*
 * Turns the parent of this censor quad toward the main camera every frame and steps its texture
 * offset every 0.1 seconds to animate the bar. ActivateBox and DeactivateBox show or hide the
 * renderer and mirror that state in _enabled.
 */
using UnityEngine;

public class CensorBar : MonoBehaviour {
	public Camera mainCam;
	Transform myParentTransform;
	Transform mainCamTransform;
	
	PlayerController playerController;
	
	[HideInInspector] 
	public bool _enabled = false;

	int xCounter = 0;
	int yCounter = 0;
	void Start () {
		myParentTransform = transform.parent.transform;
		
		playerController = PlayerController.GetInstance;

		InvokeRepeating("DitherCensor", 0f, .1f);
	}

	void LateUpdate () {
		if (mainCamTransform == null) {
			mainCamTransform = Camera.main.transform;
		}
		myParentTransform.LookAt(mainCamTransform.position);



	}

	void DitherCensor () {
		// The counters cycle the offset through (0,0), (.5,0), (0,.5), (.5,.5). For example, on
		// the third call xCounter 2 gives 0 and yCounter 2 gives .5; after the fourth call
		// yCounter reaches 4 and resets.
		this.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(xCounter++%2 * .5f, (yCounter++ <= 1) ? 0 : .5f);
		if (yCounter >= 4) {
			yCounter = 0;
		}
	}
	
	public void ActivateBox () {
		_enabled = true;
		this.GetComponent<Renderer>().enabled = true;
	}
	
	public void DeactivateBox () {
		_enabled = false;
		this.GetComponent<Renderer>().enabled = false;
	}
}
