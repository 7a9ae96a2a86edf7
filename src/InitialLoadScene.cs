/*
 * Shows a persistent loading screen while the main game scene loads additively, and again whenever
 * other scripts call Show. Start keeps the object across scene loads and runs the Load coroutine,
 * which waits a few frames and for the cloud save to allow it, loads "GameNew", then recomputes
 * visibility 1.5 seconds later. The screen stays up while either the internal or the external flag
 * is set. Update cycles the dot count of the loading text, and killingApp stops both Load and
 * Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InitialLoadScene : MonoBehaviour {
    private static InitialLoadScene s_Instance = null;
    public static InitialLoadScene instance { get { return s_Instance; } }

    private const float TextUpdateInterval = 0.2f;

    /// <summary>
    /// Cycled by Update every TextUpdateInterval seconds; textState indexes into it.
    /// </summary>
    private static readonly string[] TextStates = new string[] { "Loading.", "Loading..", "Loading..." };
    
    public Renderer loadImageRenderer;
    private Texture2D bgTexture;
    private Texture2D dummyTex;

    private int textState;
    private float lastTextUpdate;

    /// <summary>
    /// Two independent reasons to show the screen; UpdateVisibility keeps it up while either is
    /// true.
    /// </summary>
    private bool showingInternally;
    private bool showingExternally;

    private bool killingApp;

    IEnumerator KillApp()
    {
        // Waits four seconds, then quits; Load and Update both return early while killingApp is
        // set.
        yield return new WaitForSeconds( 4 );
        Application.Quit();
    }

    void Awake () {
        s_Instance = this;
	}

    void LoadBG()
    {
        // A 1x1 placeholder replaces the background on unload, so the material drops its reference
        // before UnloadUnusedAssets runs.
        if (!dummyTex)
        {
            dummyTex = new Texture2D(1, 1);
        }

        bgTexture = Resources.Load("Textures/Loading1", typeof(Texture2D)) as Texture2D;
        if (loadImageRenderer)
        {
            loadImageRenderer.material.mainTexture = bgTexture;
        }
    }

    void UnloadBG()
    {
        if ( loadImageRenderer )
        {
            loadImageRenderer.material.mainTexture = dummyTex;
        }
        Resources.UnloadUnusedAssets();
        bgTexture = null;
    }

    private void ProcessAuthentication(bool success)
    {
        if (success)
        {
            UtilScript.Log("Social authentication succeeded in load scene....");
        }
        else
        {
            UtilScript.Log("Social authentication FAILED in load scene....");
        }
    }
    
	void Start () {
        // Kept across scene loads because the game scene is loaded additively and Show and Hide
        // are called later.
        GameObject.DontDestroyOnLoad(this.gameObject);
        StartCoroutine(Load());
	}

    IEnumerator Load()
    {
        if (killingApp)
        {
            yield break;
        }

        // Clears the tag so tag-based lookups no longer match this object.
        this.gameObject.tag = "Untagged";
        this.gameObject.name = "LoadingScreenCamera";

		showingInternally = true;
		
		// this is to give it a chance to finish an AddItemCount call from fb friends
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;

        // Loading waits here, one frame at a time, while CloudSaveManager.ShouldYield is true.
        while (CloudSaveManager.ShouldYield)
        {
            yield return null;
        }

        CloudSaveManager.nowNeedsRestart();
        AsyncOperation asyncOperation = Application.LoadLevelAdditiveAsync("GameNew");

        yield return asyncOperation;
    
		// Clearing the internal flag hides nothing by itself; visibility is recomputed 1.5 seconds
		// later by the Invoke below.
		showingInternally = false;

        if (KeychainPrefs.GetInt("StartupCount", 0) == 0)
        {
            Invoke("UpdateVisibility", 1.5f);
        }
        else
        {
            Invoke("UpdateVisibility", 1.5f);
        }
    }

    // Can be called from any of Load(), Show(), or Hide()
    // Calculates the new visibility of the loading screen at the moment, then alters it accordingly.
    void UpdateVisibility()
    {
        Debug.Log("Visibility updated");
        bool loading = showingExternally || showingInternally;

        if (loading)
        {
            LoadBG();
        }
        else
        {
            UnloadBG();
        }

        // Deactivating also stops Update on this object; banner ads are suppressed only while the
        // screen is visible.
        this.gameObject.SetActiveRecursively(loading);
        BannerAdManager.DisableOverride = loading;
    }

    // Shows the loading screen externally (i.e. from another script)
    public void Show()
    {
        showingExternally = true;
        UpdateVisibility();
    }

    // Hides the loading screen externally (i.e. from another script)
    public void Hide()
    {
        showingExternally = false;
        UpdateVisibility();
    }

    void Update()
    {
        if (killingApp)
            return;

        // Example: textState 2 advances to 3, which equals TextStates.Length, so it wraps back to
        // 0.
        if (Mathf.Abs(Time.realtimeSinceStartup - lastTextUpdate) > TextUpdateInterval)
        {
            this.textState++;
            if (this.textState >= TextStates.Length)
                this.textState = 0;

            lastTextUpdate = Time.realtimeSinceStartup;
        }
    }
}
