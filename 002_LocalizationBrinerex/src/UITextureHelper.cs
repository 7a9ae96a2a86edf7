using UnityEngine;
using System.Collections;

public class UITextureHelper : MonoBehaviour,NetworkPicCache.IObserver {
    //If  an image path is set, we use the one from resources
    private UITexture texture;
    public bool pixelPerfect = false;
    public string defaultTexture = string.Empty;
    private Texture2D _currentTexture;

    public string imageURL;
    public string imagePath;
    private Texture2D currentTexture
    {
        get{
            return _currentTexture;
        }
        set
        {
            _currentTexture = value;
            if (!texture)
            {
                texture = GetComponent<UITexture>();
            }
            if (texture)
            {
                texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
                texture.material.mainTexture = _currentTexture;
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
        Reset();
        currentTexture = null;
    }
    /// <summary>
    /// This is implementation of NetworkPicCache.IObserver
    /// </summary>
    public void PicAvailable(string url, byte[] jpgData)
    {
        Texture2D image = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        image.LoadImage(jpgData);
        currentTexture = image;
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
