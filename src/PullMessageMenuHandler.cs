using System.Collections;
using UnityEngine;

public class PullMessageMenuHandler : MonoBehaviour, IMenuHandler {
    public GenericLoadingMenuView view;
    public GameOverAdRunner adRunner;
	public System.Action finishedAction;
    private const float LOADING_TIMEOUT = 300f;
    

    public bool ShowBanners {
        get {
            return false;
        }
    }
    
    public bool CanUseBackButton {
        get {
            return false;
        }
    }

    public bool AddToMenuStack {
        get {
            return false;
        }
    }
    
    void Awake() {
        gameObject.SetActive(false);
    }
    
    public void Activate() {
        gameObject.active = true;

        view.UpdateMessage("");
        view.Show();
        view.timeOutAction = TimedOut;
        StartCoroutine(StartAds());
    }
    
    public void Deactivate() {
        gameObject.active = false;
        if(KeychainPrefs.HasKey("FrstPlayed"))
        {
            view.Hide();
        }
    }

    private IEnumerator StartAds() {
        Debug.Log("PullMessageMenuHandler.StartAds() time start =  " + Time.realtimeSinceStartup); 
        yield return new WaitForSeconds(0.5f); // Let things get nice and prepared

		System.Collections.Generic.List<string> subset = new System.Collections.Generic.List<string>();

        MessagingAdProvider messaging = adRunner.GetComponent<MessagingAdProvider>();
        // This is the ONLY way messaging gets in -- this is a pull message happening at startup.
        if(messaging!= null)
        {
            Debug.Log("MessagingAdProvider is NOT null, so no pull messaging should work");
            subset.Add(messaging.GetAdTag());
            messaging.Placement = "launch";
        }
        else
        {
            Debug.Log("MessagingAdProvider is null, so no pull messaging :(");
        }


        StartCoroutine(WaitForAds());
		adRunner.Run(subset);
    }
	
	public void TimedOut() {
		StartCoroutine(NotifyFinished());										// Notify which finished the loading
	}
    
    private IEnumerator NotifyFinished() {
        yield return null;
        // DO NOT Deactivate here -- it causes the pull message to pop up in a new state between games.
        finishedAction();
    }

    private IEnumerator WaitForAds() {
        yield return null;
        while (adRunner.Running) {
            yield return null;
        }
        yield return StartCoroutine(NotifyFinished());
    }
}
