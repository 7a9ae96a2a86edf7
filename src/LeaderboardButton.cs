/*
 * Fills one leaderboard row with name, rank and points, colouring the name yellow for the local
 * player and white otherwise.
 */
using UnityEngine;

public class LeaderboardButton : MonoBehaviour {
	
	public UILabel nameLabel;
	public UILabel rankLabel;
	public UILabel pointsLabel;
	
	public void Init(string name, int rank, int points, bool isLocal)
	{
		nameLabel.text = name;
		rankLabel.text = rank.ToString();
		pointsLabel.text = points.ToString();
		
		if(isLocal)
		{
			nameLabel.color = Color.yellow;
		}
		else
		{
			nameLabel.color = Color.white;
		}
	}
}
