using System;
using UnityEngine;

/// <summary>
/// Shows and hides a panel and reports changes of its visibility.
/// </summary>

public class UIPanelHelper : MonoBehaviour
{
    public Action<bool> visibilityChanged = delegate { };

    public bool panelVisible = true;

    /// <summary>
    /// Finds the panel helper in the given object or its parents.
    /// </summary>
    public static UIPanelHelper FindMine(GameObject gameObject)
    {
        return NGUITools.FindInParents<UIPanelHelper>(gameObject);
    }

   
    //public methods and details
    public virtual void Hide()
    {
        panelVisible = false;
        gameObject.SetActive(false);
        visibilityChanged(false);
    }

    public virtual void Show()
    {

        panelVisible = true;
        gameObject.SetActive(true);
        visibilityChanged(true);
    }

    public bool IsVisible
    {
        get
        {
            return panelVisible;
        }
    }
    protected virtual void OnEnable()
    {
        if (!panelVisible)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

}
