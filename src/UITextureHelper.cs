/*
 * Shows a texture on the UITexture of this object, loaded either from the web through
 * NetworkPicCache or from Resources. Each texture assignment builds a new material and destroys
 * the previous one. Only a web-decoded texture is destroyed when it is replaced. Each load first
 * calls Reset, which stops coroutines and unregisters this object from NetworkPicCache.
 */
using UnityEngine;
using System.Collections;

public class UITextureHelper : MonoBehaviour,NetworkPicCache.IObserver {
    //If  an image path is set, we use the one from resources
    private UITexture texture;
    public bool pixelPerfect = false;
    public string defaultTexture = string.Empty;
    private Texture2D _currentTexture;
    /// <summary>
    /// Texture created here from downloaded bytes; this object owns it and destroys it once another
    /// texture replaces it.
    /// </summary>
    private Texture2D _webTexture;
    private Material _material;

    public string imageURL;
    public string imagePath;
    private Texture2D currentTexture
    {
        get{
            return _currentTexture;
        }
        set
        {
            // Only an owned web texture is destroyed; textures from Resources are left alone.
            if (_webTexture != null && _webTexture != value)
            {
                Destroy(_webTexture);
                _webTexture = null;
            }
            _currentTexture = value;
            if (!texture)
            {
                texture = GetComponent<UITexture>();
            }
            if (texture)
            {
                Material oldMaterial = _material;
                // A new material each time, so this widget does not share a material with other
                // textures.
                _material = new Material(Shader.Find("Unlit/Transparent Colored"));
                texture.material = _material;
                texture.material.mainTexture = _currentTexture;
                if (oldMaterial != null)
                {
                    Destroy(oldMaterial);
                }
                if (pixelPerfect)
                {
                    texture.MakePixelPerfect();
                }
            }

        }

    }
    protected void Awake()
    {
        texture = GetComponent<UITexture>();
    }
    protected void OnDestroy()
    {
        // Unregisters before the texture is cleared, and clearing it destroys any owned web
        // texture.
        Reset();
        currentTexture = null;
        if (_material != null)
        {
            Destroy(_material);
            _material = null;
        }
    }
    /// <summary>
    /// This is implementation of NetworkPicCache.IObserver
    /// </summary>
    public void PicAvailable(string url, byte[] jpgData)
    {
        // The 4x4 size is a placeholder; LoadImage resizes the texture to match the decoded image.
        Texture2D image = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        image.LoadImage(jpgData);
        currentTexture = image;
        // Ownership is taken after the assignment, so the setter does not destroy the image it was
        // just given.
        _webTexture = image;
    }
    /// <summary>
    /// This is helper function used for cleaning up all references from the web
    /// </summary>
    private void Reset()
    {
        StopAllCoroutines();
        NetworkPicCache.Instance.RemoveObserver(this);
    }

    public void LoadImageFromWeb(string url)
    {
        imageURL = url;
        imagePath = null;
        Reset();
        if(url == null)
        {
            currentTexture = null;
            return;
        }

        NetworkPicCache.Instance.LoadImage(url, this);
    }
    public void LoadImageFromResources(string path)
    {
        imagePath = path;
        imageURL = null;

        Reset();
        
        if (path == null)
        {
            currentTexture = null;
            return;
        }
        
        // A coroutine cannot start on an inactive object, so that case loads directly.
        // StartCoroutine runs up to the first yield at once, so both paths assign the texture
        // before returning.
        if (gameObject.active)
        {
            StartCoroutine(LoadImageInternalResources(path));
        }
        else
        {
            currentTexture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
        }
    }
    IEnumerator LoadImageInternalResources(string path)
    {
        Texture2D image = Resources.Load(path, typeof(Texture2D)) as Texture2D;
        currentTexture = image;
        yield return image;
    }
}
