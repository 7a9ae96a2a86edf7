/*
 * Polls the video ad library until it reports a rewarded video. Start sets the platform and begins
 * a loop that checks every videoAdRecheckTime seconds, ending once a video is found. StartVideo
 * checks again, shows the video through videoManager if one is ready, and otherwise restarts the
 * polling loop.
 */
using UnityEngine;
using TelmeTra;
using System.Collections;

public class BrinerexAdManager : MonoBehaviour
{
    public static BrinerexAdManager instance;
	public BrinerexVideoManager videoManager;

    private bool videoAvailable;
	public float videoAdRecheckTime = 15.0f;
	/// <summary>
	/// Returns the last polled result without checking again.
	/// </summary>
	public bool VideoAdsAvailable
	{
		get
		{
			return videoAvailable;
		}
	}
	
	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start ()
	{
        UtilScript.Log("Initializing Brinerex Ads");

		// set the platform
		BrinerexAdLib.SetPlatform( TelmeTra.Platform.GOOGLE );
		
		StartCoroutine(ReCheckVideoAdAvailable());
	}

    IEnumerator ReCheckVideoAdAvailable()
    {
        UtilScript.Log("Checking Video Ads Availability...");

        // The loop ends as soon as a check succeeds, and nothing starts it again except
        // StartVideo.
        while (!videoAvailable)
        {
            CheckVideoAvailability();

            yield return new WaitForSeconds(videoAdRecheckTime);

            yield return null;
        }

        UtilScript.Log("Done Checking Video Ads!");
    }
	
	public bool CheckVideoAvailability()
	{
		UtilScript.Log("Checking Video Ads...");

        // Availability requires both that the video manager singleton exists and that it reports a
        // video.
        videoAvailable = (BrinerexVideoManager.instance != null && BrinerexVideoManager.instance.HasVideo());

        UtilScript.Log(" ====== Brinerex Video Ads Status: " + (videoAvailable ? "Available" : "Unavailable") + " ====== ");

		return videoAvailable;
	}
	
	public void StartVideo()
	{
		if (CheckVideoAvailability())
		{
			UtilScript.Log("Starting Video Ad");
			videoManager.ShowVideo();
		}
		else
		{
            StartCoroutine(ReCheckVideoAdAvailable());
            UtilScript.Log("Could not start Video Ad: Brinerex Video Ads Unavailable");
		}
	}
}
