/*
 * Shows an achievement name in a sliding banner for four seconds or until cancelled, then slides
 * it out and deactivates it. A Show during a visible banner waits until that banner finishes, then
 * two more seconds. Only isShowing and canceled coordinate separate Show calls.
 */
using UnityEngine;
using System.Collections;

public class SessionMNotification : MonoBehaviour
{
	public static SessionMNotification instance;

    public GameObject child;
    public TweenPosition tween;
    
    bool isShowing;
    bool canceled;
    public UILabel lbl;
    
    float showForSeconds = 4.0f;
    
    void Awake()
    {
        instance = this;
    }
    
    public void Show(IAchievementData achievementData)
    {
        StartCoroutine(WaitToShow(achievementData));
    }
    
    IEnumerator WaitToShow(IAchievementData achievementData)
    {
        // Each waiting call polls isShowing on its own, so several waiters resume together rather
        // than in a queue.
        if(isShowing)
        {
            Debug.Log("[SessionMNotification] - Already showing achievement " + lbl.text + ", wait...");
            while(isShowing)
            {
                yield return null;
            }
            yield return new WaitForSeconds(2.0f);

        }
        Debug.Log("[SessionMNotification] - Show achievement: " + achievementData.GetName());

        child.SetActive(true);
        lbl.text = achievementData.GetName();
        isShowing = true;
        tween.Play(true);
        float waitTill = Time.realtimeSinceStartup + showForSeconds;
        // Real time ignores timeScale, so the four seconds pass even while paused; a cancel ends
        // the wait early.
        while(!canceled && Time.realtimeSinceStartup < waitTill)
        {
            yield return null;
        }
        Debug.Log("[SessionMNotification] - Hide achievement: " + achievementData.GetName());
        tween.Play(false);
        // WaitForSeconds uses scaled time, so the slide-out wait follows timeScale.
        yield return new WaitForSeconds(tween.duration);
        // Cleared only after hiding, so a cancel during the slide-out carries no effect into the
        // next banner.
        canceled = false;
        child.SetActive(false);
        isShowing = false;
    }
    
    void OnCancelClicked()
    {
        canceled = true;
    }
}
