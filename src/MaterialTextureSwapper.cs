/*
 * On Awake, swaps a "_Low" texture on this object's shared material for the full-resolution one
 * from Resources, unless UtilScript flags the device, then destroys its own GameObject either way.
 * For example "Rock_Low" loads "Textures_HighRes/Rock", or OverrideBasePath plus "Rock" when that
 * is set. Because the material is shared, every renderer using it changes.
 */
using UnityEngine;

public class MaterialTextureSwapper : MonoBehaviour {
    const string BASE_HIGHRES_PATH = "Textures_HighRes/";
    public string OverrideBasePath = null;	// if this is set, use it instead of BASE_HIGHRES_PATH
	
	// Use this for initialization
	void Awake () 
	{
        Renderer myRenderer = GetComponent<Renderer>();
        string originalTextureName = myRenderer.sharedMaterial.mainTexture.name;
        
		
		if(!UtilScript.isShittyDevice() && originalTextureName.Substring( originalTextureName.Length-4 ) == "_Low" )
		{
            string newTextureName = originalTextureName.Substring(0, originalTextureName.Length - 4);

            // New Way
            string resourceLocation = (!string.IsNullOrEmpty(OverrideBasePath)) ? OverrideBasePath + newTextureName : BASE_HIGHRES_PATH + newTextureName;
            Texture2D oldTexture = Resources.Load(resourceLocation) as Texture2D;
			myRenderer.sharedMaterial.mainTexture = oldTexture;
            BatchAssetUnloader.Instance.UnloadUnusedAssets(1f);
		}
		
		Destroy(gameObject);
	}
}
