/*
 * Describes one cross-promoted app entry: store URL, launch schema and intent, device type, and an
 * icon downloaded as its URL is set.
 */
using System;
using UnityEngine;

public class MoreGamesButton : MonoBehaviour
{
    public enum iOSAppType
    {
        iPhone = 3,
        iPad = -1,
        Universal = 2
    }
	
    public String storeURL;
    public String appSchema;
    public String appIntent;

    public iOSAppType appType;
    
    public UITextureHelper appIconTexture;
    private String _iconURL;
    public String iconURL {
        get { return _iconURL; }
        // Setting the URL starts the web load at once, so appIconTexture must already be assigned.
        set {
            _iconURL = value;
            appIconTexture.LoadImageFromWeb(value);
        }
    }
}
