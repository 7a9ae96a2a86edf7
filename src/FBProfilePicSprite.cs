/*
 * Shows a remote image, such as a profile picture, on the sibling SpriteSharesSheet's renderer.
 * LoadImage cancels any earlier load and starts a WWW request in a coroutine; the result goes
 * through the currentTexture setter, which frees the old texture and hides the renderer while
 * there is no image.
 */
using UnityEngine;
using System.Collections;
using P31RestKit;

public class FBProfilePicSprite : MonoBehaviour
{
	private SpriteSharesSheet sprite;
	private WWW currentRequest;
	private Texture2D _currentTexture;
	/// <summary>
	/// Every assignment destroys the texture it replaces; setting null also disables the renderer.
	/// Awake must have found the sprite before this is set.
	/// </summary>
	private Texture2D currentTexture
	{
		get { return _currentTexture; }
		set 
		{
			if (_currentTexture != null)
			{
				Destroy (_currentTexture);
			}
			_currentTexture = value;
			sprite.GetComponent<Renderer>().material.mainTexture = _currentTexture;
			sprite.GetComponent<Renderer>().enabled = ( _currentTexture != null );
		}
	}
	
	protected void Awake()
	{
		sprite = GetComponent<SpriteSharesSheet>();
	}
	
	protected void OnDestroy()
	{
		DisposeRequest();
		currentTexture = null;
	}
	
	private void DisposeRequest()
	{
		if(currentRequest != null)
		{
			currentRequest.Dispose();
			currentRequest = null;
		}
	}
	
	public void LoadImage(string url)
	{
		// Stopping the coroutine and disposing the request first keeps a slower earlier response
		// from replacing the newer image.
		StopAllCoroutines();
		DisposeRequest();
		
		if(url == null)
		{
			currentTexture = null;
		}
		else
		{
			StartCoroutine(LoadImageInternal(url));
		}
	}
	
	private IEnumerator LoadImageInternal(string url)
	{	
		Debug.Log("Loading Image URL: " + url);
		
		WWW request = new WWW(url);
		currentRequest = request;
		yield return request;
		
		if(request.error == null)
		{
			// On success the texture is passed to the setter, which also enables the renderer.
			currentTexture = request.textureNonReadable;
		}
		else
		{
			Debug.Log("Loading Image URL: "+request.error);
			currentTexture = null;
		}
		
		DisposeRequest();
	}
}
