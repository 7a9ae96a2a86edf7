// Stand-in for NGUI's UICamera: there is no touch screen; it holds the camera and the touch that the host's presses and drags stand for.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 totalDelta;
	}

	public static Camera currentCamera;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static GameObject hoveredObject;

	protected void Awake()
	{
		if (currentCamera == null) currentCamera = GetComponent<Camera>();
	}

	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}
}
