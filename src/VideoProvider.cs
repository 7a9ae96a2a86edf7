/*
 * Declares the contract OfferwallManager drives for video sources: a platform check, Initialize
 * after Manager is set, availability and playback.
 */
using UnityEngine;

public abstract class VideoProvider : MonoBehaviour {
	
	public OfferwallManager Manager {
		set { offerwallManager = value; }
	}
	
	protected OfferwallManager offerwallManager;
	
	public abstract bool SupportsPlatform(RuntimePlatform platform);
	public abstract void Initialize();
	
	public abstract bool HasVideos();
	public abstract void ShowVideo();
}
