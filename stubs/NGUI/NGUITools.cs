// Stand-in for NGUI's NGUITools: adding children, (de)activating, destroying, finding components up the hierarchy, the camera for a layer, widget colliders and button sounds.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
			if ((cam.cullingMask & mask) != 0) return cam;
		return Camera.main;
	}

	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	internal static void PlaySound(AudioClip clip, float volume)
	{
		if (clip == null || volume <= 0.01f) return;
		AudioListener listener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
		if (listener == null) return;
		AudioSource source = listener.GetComponent<AudioSource>();
		if (source == null) source = listener.gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(clip, volume);
	}

	// Whether a tap reaches this component: NGUI's camera skips disabled components, objects whose collider is off and disabled buttons.
	internal static bool Live(Behaviour c)
	{
		if (c == null || !c.enabled) return false;
		Collider col = c.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		UIButton button = c.GetComponent<UIButton>();
		return button == null || button.isEnabled;
	}
}
