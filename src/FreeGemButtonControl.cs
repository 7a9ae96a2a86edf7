/*
 * Shows a rewarded-video button and grants one Crystal (Gems currency) when a video completes. The
 * first child is visible only while the video manager reports a ready video. That visibility is
 * checked at Start and again on each MoPub rewarded-loaded event. A click asks yes/no. Accepting
 * checks the network, stops music and plays the video, and the manager's videoCompleted event then
 * awards the gem. Handlers subscribed in Start are removed in OnDestroy.
 */
using UnityEngine;
using com.amazon.device.iap;

public class FreeGemButtonControl : MonoBehaviour
{
	public FreeGemButtonControl() {}
	/// <summary>
	/// Whichever instance ran Awake last becomes the static Instance.
	/// </summary>
	private static FreeGemButtonControl instance = null;
	public static FreeGemButtonControl Instance{
		get{
			return instance;
		}
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void Start () {
		BrinerexVideoManager.videoCompleted +=EarnGemFromAdd;
		MoPubManager.onRewardedVideoLoadedEvent += OnRewardedLoaded;	     

		if (BrinerexVideoManager.instance != null && BrinerexVideoManager.instance.HasVideo())
		{
			transform.GetChild(0).gameObject.SetActive(true);	
		}
		else
		{
			transform.GetChild(0).gameObject.SetActive(false);	
		}
	}

	void OnDestroy()
	{
		MoPubManager.onRewardedVideoLoadedEvent -= OnRewardedLoaded;	     
		BrinerexVideoManager.videoCompleted -=EarnGemFromAdd;
	}

     public void OnRewardedLoaded(string value){
		// If a load event arrives with no playable video, the manager is asked to retry before
		// visibility is refreshed.
		if (!BrinerexVideoManager.instance.HasVideo()) {
			BrinerexVideoManager.instance.RetryRequest ();
		}

		if (BrinerexVideoManager.instance != null && BrinerexVideoManager.instance.HasVideo())
		{
			transform.GetChild(0).gameObject.SetActive(true);	
		}
		else
		{
			transform.GetChild(0).gameObject.SetActive(false);	
		}
	}
	
	void VideoClicked()
	{
		NewGenericDialog.instance.ShowYesNo("Earn a free Crystal!","Watch a short video ad to earn a free Crystal?","Yes","No",StartVideoAdd,ShowNoAdd);
	}
	
	public void StartVideoAdd()
	{
		if(!NewMainMenu.instance.IsNetworkAvail())
		{
			NewGenericDialog.instance.ShowOk("No Internet!","You need an internet connection to earn free Crystals?","OK");
			return;
		}
		
		
		Yerdy.LogFeatureUse("Video Ad Watched");
			
	   if(BrinerexVideoManager.instance.HasVideo())
	   {
     	   NewGenericDialog.instance.ShowNoButtons("","... Ad incoming ...");
   		   SoundManager.GetInstance.StopMusic();
    	   BrinerexVideoManager.instance.ShowVideo();
    	   // Hidden once playback starts; only a later visibility refresh that finds a video shows
    	   // it again.
    	   transform.GetChild(0).gameObject.SetActive(false);
    	   BrinerexVideoManager.instance.onrewardedclosedfirst = false;
    	   BrinerexVideoManager.instance.onrewardedrewardfirst = false;
	   }
	}
	
	public void EarnGemFromAdd()
	{
		GameEvents.GemAwarded();
		InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Free, 1);
		// PlayMenuMusic(true) runs right away; ResumeMusic calls it again with false when the
		// award dialog closes.
		NewGenericDialog.instance.ShowCurrencyAward("Free Crystal!", 1, CurrencyType.Gems, ResumeMusic);
		SoundManager.GetInstance.PlayMenuMusic(true);
	}
	
	public void ResumeMusic()
	{
		SoundManager.GetInstance.PlayMenuMusic(false);
				
	}
	
	public void ShowNoAdd()
	{
		Debug.Log ("User does not want to earn free gem!");
	}
}
