/*
 * Shows and hides a widget's game object through a stored visibility flag. OnEnable applies the
 * flag again, so a hidden widget turns itself off when it is enabled. ActivateChildren sets the
 * same flag on every helper below it.
 */
using UnityEngine;

/// <summary>
/// Shows or hides a widget and, on request, all widgets below it.
/// </summary>

public class UIWidgetHelper : MonoBehaviour
{
    public UIPanelHelper panelHelper;
    public bool controlVisible = true;

    //public methods and details
    public bool ControlVisible
    {
        get {
            return controlVisible;
        }
        set
        {
            controlVisible = value;
            if (!controlVisible)
            {
                NGUITools.SetActive(this.gameObject, false);
                
            }
            else
            {
                NGUITools.SetActive(this.gameObject, true);
            }
        }
    }
    void OnEnable()
    {
        if (!controlVisible)
        {
            NGUITools.SetActive(this.gameObject, false);
        } else
        {
            NGUITools.SetActive(this.gameObject, true);
        }

        
    }

    public void ActivateChildren(bool bActivate)
    {
        // Passing true includes inactive objects; the list also contains this object's own helper,
        // so it changes too.
        UIWidgetHelper[] gameObjects = this.gameObject.GetComponentsInChildren<UIWidgetHelper>(true);
        foreach (var gameObject in gameObjects)
        {
            gameObject.ControlVisible = bActivate;
        }
    }
   
}
