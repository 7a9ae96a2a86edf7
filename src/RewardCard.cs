/*
 * Holds references for a reward card: locked and unlocked objects, name, cost and label texts,
 * texture and unlock particle effect.
 */
using UnityEngine;
using com.amazon.device.iap;

public class RewardCard : MonoBehaviour
{
	public GameObject cardLocked;
	public GameObject cardUnlocked;
	public UILabel rewardCardName;
	public UILabel rewardCardCost;
	public UILabel rewardCardLabel;
	public UITexture rewardCardTexture;
	public ParticleSystem cardUnlockedEffect;
}
