/*
 * An icon that pulses its scale to draw the eye. It throbs while enabled, swelling to throbScale
 * and back once every throbPeriod seconds; StopAllThrobs settles every live icon at its own scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrobbingIcon : MonoBehaviour
{
	private static List<ThrobbingIcon> liveIcons = new List<ThrobbingIcon>();

	public float throbScale = 1.15f;
	public float throbPeriod = 0.8f;

	private Vector3 baseScale;
	private bool throbbing = false;
	private float throbStart;

	private void Awake()
	{
		baseScale = transform.localScale;
	}

	private void OnEnable()
	{
		liveIcons.Add(this);
		throbbing = true;
		throbStart = Time.time;
	}

	private void OnDisable()
	{
		liveIcons.Remove(this);
		StopThrob();
	}

	private void Update()
	{
		if (!throbbing || throbPeriod <= 0f)
		{
			return;
		}
		float phase = (Time.time - throbStart) / throbPeriod;
		float swell = 0.5f - 0.5f * Mathf.Cos(phase * 2f * Mathf.PI);
		transform.localScale = baseScale * (1f + (throbScale - 1f) * swell);
	}

	private void StopThrob()
	{
		throbbing = false;
		transform.localScale = baseScale;
	}

	public static void StopAllThrobs()
	{
		foreach (ThrobbingIcon icon in liveIcons)
		{
			icon.StopThrob();
		}
	}
}
