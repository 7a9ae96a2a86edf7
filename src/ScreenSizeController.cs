/*
 * Compares the screen's aspect ratio with a 1024×768 base once in Awake and gives the factor to
 * other scripts through GetSizeModifier.
 */
using UnityEngine;

public class ScreenSizeController : MonoBehaviour
{
	
	
	private void Awake()
	{
		ScreenSizeController.Instance = this;
		this.currentWidth = (float)Screen.width;
		this.currentHeight = (float)Screen.height;
		this.ratio = this.baseWidth / this.baseHeight;
		this.currentRatio = this.currentWidth / this.currentHeight;
		// On a 1920×1080 screen: 1.778 / 1.333 ≈ 1.333. Since this is computed only in Awake, a
		// later resize does not change it.
		this.targetRatio = this.currentRatio / this.ratio;
	}
	
	
	private void Start()
	{
	}
	
	
	private void Update()
	{
	}
	
	
	public float GetSizeModifier()
	{
		return this.targetRatio;
	}
	
	
	public static ScreenSizeController Instance;
	
	
	private float currentWidth;
	
	
	private float currentHeight;
	
	
	private float baseWidth = 1024f;
	
	
	private float baseHeight = 768f;
	
	
	private float ratio;
	
	
	private float currentRatio;
	
	
	private float targetRatio;
}
