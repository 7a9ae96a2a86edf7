/*
 * Banner provider whose Initialize, Show and Hide each only write a log message and display
 * nothing themselves.
 */
using UnityEngine;

public class AndroidBannerProvider : IBannerProvider
{		
		private const string AD_UNIT_ID = "YOUR_AD_UNIT_ID";

    public AndroidBannerProvider()
    {
    }

    public void Initialize()
    {
				Debug.Log("MOPUB DROID: Initialize");
    }

    public void Show()
    {
				Debug.Log("MOPUB DROID: Show");
    }

    public void Hide()
    {
				Debug.Log("MOPUB DROID: Hide");
    }
}
