/*
 * Drives one island's level-select markers. The island texture follows this component's enabled
 * state, and SetupShip styles the ship as locked, next or open with its star counter. ShipUnlock
 * plays a timed unlock animation and has to be started as a coroutine.
 */
using System.Collections;
using UnityEngine;

public class WorldMarkers : MonoBehaviour
{
	public SingleplayerLevelMarker[] levelMarkers;
	public UITexture island;
	public UILabel islandName;
	public int islandNumber;
	public GameObject shipObject;
	public UITexture shipTexture;
	public CounterObject starCounter;

	private void OnEnable()
	{
		island.gameObject.SetActive(true);
	}
	
	private void OnDisable()
	{
		island.gameObject.SetActive(false);
	}

	/// <summary>
	/// Active and open gives white with no counter. Active but not open gives the next color plus
	/// the ship's star label. Inactive is always locked, whatever isOpen says.
	/// </summary>
	public void SetupShip(bool isActive, bool isOpen)
	{
		// Resets the scale so any earlier tween does not carry over.
		shipObject.transform.localScale = Vector3.one;
		if(isOpen && isActive) {
			shipTexture.color = Color.white;
			starCounter.Hide();
		}
		else if(isActive) {
			shipTexture.color = GameConstants.nextColor;
			starCounter.Display(NewLevelSelectPanel.instance.GetShipStarLabel(islandNumber), false);
		}
		else {
			shipTexture.color = GameConstants.lockColor;
			starCounter.Hide();
		}
	}

	public IEnumerator ShipUnlock()
	{
		shipTexture.color = GameConstants.lockColor;
		shipObject.transform.localScale = Vector3.one;
		starCounter.Hide();
		// The sequence takes about three seconds: a pause, then a tint and scale-up, then a scale
		// back, then the counter appears.
		yield return new WaitForSeconds(1f);
		SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_TowerGain, SoundManager.SoundType.GameSounds);
		TweenController.Instance.TweenTextureColor(shipTexture, GameConstants.nextColor, 1f);
		shipObject.GetComponent< TweenScale >().ResetAsForward();
		shipObject.GetComponent< TweenScale >().Play(true);
		yield return new WaitForSeconds(1f);
		shipObject.GetComponent< TweenScale >().Play(false);
		yield return new WaitForSeconds(1f);
		starCounter.Display(NewLevelSelectPanel.instance.GetShipStarLabel(islandNumber), true);
	}

	public void DisplayStarCounter(string labelContents)
	{
		starCounter.Display(labelContents, false);
	}
}
