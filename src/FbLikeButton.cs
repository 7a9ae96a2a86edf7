/*
 * The "like us on Facebook" button. A tap asks SocialManager to like the game's page. Once a like
 * has been sent the button disables itself for good: the flag it stores under FBLikeTriggered is
 * the one LoginManager reads before showing the button again.
 */
using UnityEngine;

public class FbLikeButton : MonoBehaviour
{
	private const string LikeTriggeredKey = "FBLikeTriggered";

	private static FbLikeButton instance;
	public static FbLikeButton Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		instance = this;
		if (PlayerPrefs.GetInt(LikeTriggeredKey) == 1)
		{
			gameObject.SetActive(false);
		}
	}

	private void OnClick()
	{
		if (SocialManager.instance != null)
		{
			SocialManager.instance.DoLike(delegate(bool liked) { });
		}
	}

	public void DisableFBButton()
	{
		PlayerPrefs.SetInt(LikeTriggeredKey, 1);
		PlayerPrefs.Save();
		gameObject.SetActive(false);
	}
}
