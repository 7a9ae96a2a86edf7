/*
 * A trigger for the magnet that sends touched rings from RingCollect's `collecting` list into its
 * HUD flight and starts their timeout. Unlike RingCollect's own trigger, it plays no sound and
 * adds no speed.
 */
using System;
using UnityEngine;

public class VacuumCollector : MonoBehaviour
{
	
	
	private void Start()
	{
		// Needs RingCollect's Awake to have run, or GetInstance returns null.
		this.ringCollector = RingCollect.GetInstance;
		this.ringCollector.SetSuctionPoint(base.transform);
	}
	
	
	private void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.GetComponent<Collider>().CompareTag("Ring"))
		{
			Ring component = collision.gameObject.GetComponent<Ring>();
			// The coroutine runs on this component, so it stops if this object is disabled before
			// the 0.15 s pass.
			base.StartCoroutine(this.ringCollector.RingTimeout(component));
			if (this.ringCollector.collecting.Contains(component))
			{
				this.ringCollector.collecting.Remove(component);
			}
			if (!this.ringCollector.collectingToHud.Contains(component))
			{
				this.ringCollector.collectingToHud.Add(component);
			}
		}
	}
	
	
	private RingCollect ringCollector;
}
