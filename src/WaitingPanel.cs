/*
 * Each time the panel is enabled, the refresh button is hidden and reappears 15 seconds later.
 * Clicking it hides it again, asks the Photon manager to refresh, and brings it back after 10
 * seconds.
 */
using UnityEngine;

public class WaitingPanel : MonoBehaviour {

	public GameObject refreshButton;

	void OnEnable()
	{
		HideRefresh();
		Invoke("ShowRefresh", 15f);
	}
	void OnDisable()
	{
		CancelInvoke("ShowRefresh");
	}

	void HideRefresh()
	{
		refreshButton.SetActive(false);
	}

	void ShowRefresh()
	{
		refreshButton.SetActive(true);

	}
	void RefreshClicked()
	{
		HideRefresh();
		Invoke ("ShowRefresh", 10f);
		VersusPhotonManager.instance.RefreshServer();
	}
}
