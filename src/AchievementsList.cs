/*
 * Fills a menu grid with one button per loaded achievement. On Start it loads the
 * AchievementButton prefab, adds a child instance for each entry in the manager's
 * code-to-achievement dictionary, initialises each view, then asks the grid to reposition.
 */
using UnityEngine;
using System.Collections;

public class AchievementsList : MonoBehaviour
{
	bool isLoading;

	public AchievementsList()
	{
	}
	public void Start()
	{
		StopCoroutine("LoadListItemsAsync");
		isLoading = false;
		gameObject.SetActiveRecursively(true);
		
		StartCoroutine("LoadListItemsAsync");
	}
	
	IEnumerator LoadListItemsAsync()
	{
		// isLoading keeps a second load from running while one is in progress.
		if (isLoading) yield break;
		
		isLoading = true;
		GameObject achievementButtonPrefab = (GameObject)Resources.Load("AchievementButton");
		
		System.Collections.Generic.Dictionary<string, Achievement> achievements = AchievementsManager.GetInstance.GetCodeToAchievementsDict();
		foreach (System.Collections.Generic.KeyValuePair<string, Achievement> pair in achievements) 
		{
			AchievementView achievementView = NGUITools.AddChild(this.gameObject, achievementButtonPrefab).GetComponent<AchievementView>();
			achievementView.name += "View";
			achievementView.InitWith (pair.Value);	
		}
		this.GetComponent<UIGridOffset>().repositionNow = true;
		isLoading = false;
	}
}
