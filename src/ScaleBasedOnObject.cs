/*
 * Copies another transform's local scale onto this object through ScaleObject.
 */
using UnityEngine;

public class ScaleBasedOnObject : MonoBehaviour
{
	
	
	private void Start()
	{
	}
	
	
	private void Update()
	{
	}
	
	
	private void ScaleObject()
	{
		base.transform.localScale = this.targetObject.localScale;
	}
	
	
	public Transform targetObject;
}
