/*
 * Gathers requests to unload unused assets into one unload. Each request asks for an unload after
 * a delay; requests that arrive before the unload has run join it, and it runs once, at the
 * earliest requested time. The unloader creates itself on first use if the scene holds none.
 */
using UnityEngine;

public class BatchAssetUnloader : MonoBehaviour
{
	private static BatchAssetUnloader instance;
	public static BatchAssetUnloader Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("BatchAssetUnloader").AddComponent<BatchAssetUnloader>();
			}
			return instance;
		}
	}

	private float unloadAt = -1f;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	public void UnloadUnusedAssets(float delay)
	{
		float at = Time.realtimeSinceStartup + delay;
		if (unloadAt < 0f || at < unloadAt)
		{
			unloadAt = at;
		}
	}

	private void Update()
	{
		if (unloadAt >= 0f && Time.realtimeSinceStartup >= unloadAt)
		{
			unloadAt = -1f;
			Resources.UnloadUnusedAssets();
		}
	}
}
