/*
 * Holds size settings per iOS device generation and applies one entry by scaling the object and,
 * optionally, replacing its NGUI position tween endpoints.
 */
using System;
using UnityEngine;

// A GameObject component holding size settings for specific iOS devices.

public class SizeOnSpecificDevice : MonoBehaviour
{
	private void Awake()
	{
	}
	
	private void SetSize(SizeOnSpecificDevice.SizeInfo sizeInfo)
	{
		// Scales uniformly; for example, a modifier of 0.8 gives a local scale of (0.8, 0.8, 0.8).
		base.transform.localScale = Vector3.one * sizeInfo.sizeModifier;
		if (sizeInfo.changeTweenPos)
		{
			TweenPosition component = base.GetComponent<TweenPosition>();
			if (component != null)
			{
				component.from = sizeInfo.newTweenPosFrom;
				component.to = sizeInfo.newTweenPosTo;
				// Moves the object to the new start point, so it begins where the replaced tween
				// starts.
				base.transform.localPosition = component.from;
			}
		}
	}
	
	[Serializable]
	public class SizeInfo
	{
		public UnityEngine.iOS.DeviceGeneration iPhoneGen;
		
		public float sizeModifier;
		
		public bool changeTweenPos;
		
		public Vector3 newTweenPosFrom;
		
		public Vector3 newTweenPosTo;
	}
	
	public SizeOnSpecificDevice.SizeInfo[] sizeInfoArray;
}
