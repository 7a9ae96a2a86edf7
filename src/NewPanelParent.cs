/*
 * Serves as the base for menu panels, showing and hiding a panel by switching its children on or
 * off, with an optional FadeController fade and a background texture loaded and released through
 * DynamicTextureHandler. willShow is set as soon as Show starts, but isShowing only once the
 * children are active, and a completed Hide clears both. The fade coroutines run when
 * UseReversedFade is set, or when UseFadeTransition is set and NewLoadPanel is not showing;
 * otherwise the change happens immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewPanelParent : MonoBehaviour {

    public bool hideOnAwake = true;
    public bool showOnAwake = false;
    public bool UseFadeTransition = true;

    public bool UseReversedFade = false;
    [HideInInspector]
    public bool isShowing = false;
    [HideInInspector]
    public bool willShow = false;

    public bool doInitStretch = true;

    public UITexture bgUiTexture;
    public string bgTexturePath = string.Empty;

    /// <summary>
    /// The panel that GoBack shows again; only Show(NewPanelParent) sets it.
    /// </summary>
    private NewPanelParent comingFromPanel;

    protected void Awake()
    {
        // With both flags at their false defaults, Hide returns at once here. When doInitStretch
        // is set, the children are actually switched off by InitScale.
        if (hideOnAwake)
        {
            this.Hide();
            isShowing = false;
            willShow = false;
        }
        else
        {
            this.Show(false);
            willShow = true;
            isShowing = true;

        }
        if (doInitStretch)
            StartCoroutine(InitScale());
    }

    public IEnumerator InitScale()
    {
        // Activates every child for 0.01 seconds, then deactivates them again unless showOnAwake
        // is set.
        UtilScript.SetChildrenActive(gameObject, true);
        yield return new WaitForSeconds(0.01f);
        if(!showOnAwake)
        {
            UtilScript.SetChildrenActive(gameObject, false);            
        }
    }

    public void Show(NewPanelParent fromPanel)
    {
        comingFromPanel = fromPanel;
        Show();
    }

    public void Show(bool forceNoFade = false)
    {
        willShow = true;

        // The background is loaded only when both a UITexture and a path are set.
        if (bgUiTexture != null && !string.IsNullOrEmpty(bgTexturePath))
        {
            bgUiTexture.mainTexture = DynamicTextureHandler.GetTexture(bgTexturePath);
           
        }

        if (UseReversedFade)
        {
            // On the fade paths, isShowing and the children change only after the fade, while
            // willShow is already true.
            StartCoroutine(ShowWithFade());
        }
        else if (UseFadeTransition && !NewLoadPanel.instance.isShowing)
        {
            StartCoroutine(ShowWithFade());
        }
        else
        {
            // forceNoFade matters only on this immediate path; the coroutine paths ignore it.
            if (UseFadeTransition && !forceNoFade)
            {
                FadeController.instance.PlayAlpha();
            }
            isShowing = true;
            UtilScript.SetChildrenActive(gameObject, true);
            StretchBgIfNecessary();
        }
    }

    private void UnloadBg()
    {
        if (!string.IsNullOrEmpty(bgTexturePath))
        {
            bgUiTexture.mainTexture = null;
            // The "MenuBackground" texture stays cached in the handler, and every other path is
            // released.
            if (bgTexturePath != "MenuBackground")
                DynamicTextureHandler.RemoveTexture(bgTexturePath);
            
        }
    }

    private void StretchBgIfNecessary()
    {
        if (bgUiTexture != null)
        {
            UIStretch stretch = bgUiTexture.gameObject.GetComponent<UIStretch>();
            if (stretch != null)
            {
                stretch.DoStretch();
            }
        }
    }

    public virtual void Hide()
    {
        // Nothing to hide when the panel is neither shown nor about to be shown.
        if(!isShowing && !willShow)
        {
            return;
        }
        if (NewMainMenu.instance != null)
        {
            if (UseReversedFade)
            {
                // If the panel is not yet fully shown, all coroutines on this component are
                // stopped, including a pending ShowWithFade, so it cannot reactivate the children
                // after the hide.
                if (isShowing == false) StopAllCoroutines();
                StartCoroutine(HideWithFade());
            }
            else if (UseFadeTransition && !NewLoadPanel.instance.isShowing)
            {
                StartCoroutine(HideWithFade());
            }
            else
            {
                if (UseFadeTransition)
                {
                    FadeController.instance.PlayAlpha();
                }
                isShowing = false;
                willShow = false;
                UnloadBg();
                UtilScript.SetChildrenActive(gameObject, false);
            }
        }
        else
        {
            // Without a main menu instance the panel hides with no fade and leaves willShow
            // unchanged.
            isShowing = false;
            UnloadBg();
            UtilScript.SetChildrenActive(gameObject, false);
        }
    }
        

    public void GoBack()
    {
        if (comingFromPanel != null)
        {
            // The previous panel is shown before this one hides.
            comingFromPanel.Show(false);
        }
        Hide();
    }

    IEnumerator ShowWithFade()
    {
        if (UseFadeTransition)
        {
            var fadeDur = FadeController.instance.PlayAlpha();
            yield return new WaitForSeconds(fadeDur);
        }

        StretchBgIfNecessary();
        isShowing = true;
        UtilScript.SetChildrenActive(gameObject, true);
    }

    IEnumerator HideWithFade()
    {
        if (UseFadeTransition)
        {
            var fadeDur = FadeController.instance.PlayAlpha();
            yield return new WaitForSeconds(fadeDur);
        }

        isShowing = false;
        willShow = false;
        UnloadBg();
        UtilScript.SetChildrenActive(gameObject, false);
    }
}
