/*
 * Shares textures loaded from Resources among UITextures by path, using a static reference count.
 * A component with bgTexturePath loads its texture on enable if its UITexture is empty,
 * re-stretches it when a UIStretch is present, and releases it on disable. GetTexture loads only
 * when the count for a path is 0. RemoveTexture at zero swaps the cached entry for a shared 1x1
 * placeholder and asks Unity to unload unused assets, so a later GetTexture reloads the texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicTextureHandler : MonoBehaviour
{
    public UITexture bgUiTexture;
    public UIStretch stretch;
    public string bgTexturePath = string.Empty;
    private static Dictionary<string, int> textureRefCounts = new Dictionary<string, int>();
    private static Dictionary<string, Texture2D> pathToTexture = new Dictionary<string, Texture2D>();
    private static Texture2D dummyTex;
    private bool holdsTexture;
    
    public static Texture2D GetTexture(string texPath)
    {
        if (!textureRefCounts.ContainsKey(texPath))
        {
            textureRefCounts.Add(texPath, 0);
        }

        // Both a new path and a fully released path reach 0 here and load again.
        if (textureRefCounts[texPath] == 0)
        {
            pathToTexture[texPath] = (Texture2D)Resources.Load(texPath);
        }

        textureRefCounts[texPath]++;

        return pathToTexture[texPath];
    }

    public static void RemoveTexture(string texPath)
    {
        if (!textureRefCounts.ContainsKey(texPath))
        {
            return;
        }

        textureRefCounts[texPath]--;

        if (textureRefCounts[texPath] <= 0)
        {
            Texture2D tex = pathToTexture[texPath];

            if (dummyTex == null)
            {
                dummyTex = new Texture2D(1, 1);
            }

            // Once the cache holds the placeholder, it no longer references the texture, so
            // UnloadUnusedAssets can free it when nothing else does.
            pathToTexture[texPath] = dummyTex;

            tex = null;
            Resources.UnloadUnusedAssets();
        }
    }
    
    
    void OnEnable()
    {
        if (bgUiTexture == null)
        {
            bgUiTexture = gameObject.GetComponent<UITexture>();
        }
        
        if (bgUiTexture != null && !string.IsNullOrEmpty(bgTexturePath) && bgUiTexture.mainTexture == null)
        {
            if (stretch == null){
                stretch = bgUiTexture.gameObject.GetComponent<UIStretch>();
            }
            bgUiTexture.mainTexture = GetTexture(bgTexturePath);
            holdsTexture = true;
            StretchBgIfNecessary();
        }
    }
    
    void OnDisable()
    {
        if (holdsTexture && !string.IsNullOrEmpty(bgTexturePath))
        {
            // Cleared before the release so this UITexture does not keep the texture loaded.
            if (bgUiTexture != null)
            {
                bgUiTexture.mainTexture = null;
            }
            RemoveTexture(bgTexturePath);
            holdsTexture = false;
        }
    }
    
    private void StretchBgIfNecessary()
    {
        if (bgUiTexture != null && stretch != null)
        {
            stretch.DoStretch();
        }
    }

}
