/*
 * What a level-up or prize reward gives; Invalid means no reward.
 */
public enum RewardType
{
	Invalid,
	Coins,
	Gems,
	Gold,
	Energy,
	Card,
	Rank1,
	Rank2,
	Rank3
}
