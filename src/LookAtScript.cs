/*
 * Turns this object toward the main camera every LateUpdate while its parent Tile is not
 * available. The object must have a Tile parent.
 */
using UnityEngine;

public class LookAtScript : MonoBehaviour {
	
	public Camera mainCamera;
	
	Transform myTransform;
	Transform mainCamTransform;
	
	Tile parent;
	
	void Start () {
		
		parent = transform.parent.GetComponent<Tile>();
		mainCamera = Camera.main;
		myTransform = gameObject.transform;
		
	}
	
	void LateUpdate () {
		
		if (!parent.available)
			myTransform.LookAt(Camera.main.transform.position);
		
	}
}
