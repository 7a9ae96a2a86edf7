/*
 * When target is set, unlocked buttons send LevelButtonHit with level to it, and locked ones send
 * ShowLockedExplanation with no argument.
 */
using UnityEngine;
using com.amazon.device.iap;
public class LevelSelectButton : MonoBehaviour
{
	public GameObject target;
	public int level;
	public bool isUnlocked;
	
	void SelectLevel()
	{
		if(target != null)
		{
			SendTargetMessage();
		}
	}
	
	void SendTargetMessage()
	{
		Debug.Log ("Sending target message at level " + level);
		if (isUnlocked)
		{
			target.SendMessage("LevelButtonHit", level, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage("ShowLockedExplanation",SendMessageOptions.DontRequireReceiver);
		}
	}
}
