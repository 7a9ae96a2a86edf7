/*
 * Deactivates its own game object whenever the panel helper found for it reports becoming visible,
 * never reactivating it; the subscription made in Awake is removed in OnDestroy.
 */
using UnityEngine;

public class GUIBannerAdHider : MonoBehaviour 
{
	const bool HIDE = true;
	private UIPanelHelper panelHelper;
	
	private void Awake()
	{
		panelHelper = UIPanelHelper.FindMine(gameObject);
		if(panelHelper != null)
		{
			panelHelper.visibilityChanged += VisibilityChanged;
		}
	}
	
	private void OnDestroy()
	{
		if(panelHelper != null)
		{
			panelHelper.visibilityChanged -= VisibilityChanged;
		}
	}
	
	private void VisibilityChanged(bool visible)
	{
		if(visible)
		{
			NGUITools.SetActive(gameObject, !HIDE);
		}
	}
}
