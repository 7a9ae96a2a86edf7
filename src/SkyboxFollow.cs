/*
 * Each physics step, keeps this object 13 units above the assigned camera, matching its x and z.
 */
using UnityEngine;

public class SkyboxFollow : MonoBehaviour 
{	
	public Transform mainCam;
	
	Transform myTransform;
	
	void Start () 
	{
		myTransform = GetComponent<Transform>();
	}
	
	void FixedUpdate () 
	{
		myTransform.position = new Vector3(mainCam.position.x, mainCam.position.y + 13.0f, mainCam.position.z);
	}
}
