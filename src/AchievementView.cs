/*
 * One row of the achievements list: the achievement's name, its progress as count/target and a
 * mark shown once it is completed.
 */
using UnityEngine;

public class AchievementView : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel progressLabel;
	public GameObject completedMark;

	public void InitWith(Achievement achievement)
	{
		int target = achievement.targetEventCount;
		int count = Mathf.Min(AchievementsManager.GetInstance.GetProgressCount(achievement), target);
		if (nameLabel != null)
		{
			nameLabel.text = achievement.achievementName;
		}
		if (progressLabel != null)
		{
			progressLabel.text = count + "/" + target;
		}
		if (completedMark != null)
		{
			completedMark.SetActive(achievement.IsCompleted());
		}
	}
}
