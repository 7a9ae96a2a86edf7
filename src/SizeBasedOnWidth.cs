/*
 * On start, scales this object's x and y by the screen size factor and sets z to 1, then sends the
 * named message to `target`.
 */
using UnityEngine;

public class SizeBasedOnWidth : MonoBehaviour
{
	
	
	private void Start()
	{
		float sizeModifier = ScreenSizeController.Instance.GetSizeModifier();
		// With a factor of 1.333, a height-based scale of 1 becomes 0.75, while a width-based one
		// becomes 1.333.
		if (this.isBasedOnHeight)
		{
			base.transform.localScale = new Vector3(base.transform.localScale.x / sizeModifier, base.transform.localScale.y / sizeModifier, 1f);
		}
		else
		{
			base.transform.localScale = new Vector3(base.transform.localScale.x * sizeModifier, base.transform.localScale.y * sizeModifier, 1f);
		}
		if (this.target != null)
		{
			this.target.SendMessage(this.functionName);
		}
	}
	
	
	private void Update()
	{
	}
	
	
	public bool isBasedOnHeight;
	
	
	public GameObject target;
	
	
	public string functionName;
}
