/*
 * Loads a renderer's material from Resources each time the object is enabled and clears it on
 * disable. When clearing it, the batch asset unloader is activated if it is off, so the asset can
 * be released.
 */
using UnityEngine;

public class SmartMaterialLoader : MonoBehaviour
{
	public string ResourcesMaterialPath;
	
	// Reload our material when we are enabled again
	void OnEnable()
	{
		GetComponent<Renderer> ().material = Resources.Load (ResourcesMaterialPath, typeof(Material)) as Material;
	}
	
	// Destroy our material instance so that our asset can be unloaded 
	void OnDisable()
	{
		GetComponent<Renderer>().material = null;
		
		if (!BatchAssetUnloader.Instance.enabled)
		{
			BatchAssetUnloader.Instance.gameObject.SetActiveRecursively(true);		
			BatchAssetUnloader.Instance.enabled = true;
		}
	}
}
