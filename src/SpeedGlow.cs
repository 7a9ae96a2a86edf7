/*
 * A glow that stays hidden until ToggleGlow(true). While it is on, it spins 10 degrees around z
 * each frame, so the spin speed follows the frame rate.
 */
using UnityEngine;

public class SpeedGlow : MonoBehaviour
{
	
	
	private void Start()
	{
		base.GetComponent<Renderer>().enabled = false;
		this.glow = false;
		this.myTransform = base.transform;
	}
	
	
	public void ToggleGlow(bool enabled)
	{
		base.GetComponent<Renderer>().enabled = enabled;
		this.glow = enabled;
	}
	
	
	private void Update()
	{
		if (this.glow)
		{
			this.myTransform.Rotate(0f, 0f, 10f);
		}
	}
	
	
	private bool glow;
	
	
	private Transform myTransform;
}
