/*
 * Rewards the level-select screen presents after a win.
 */
public enum PopupRewardType
{
	RandomCard,
	SilverCard,
	GoldCard,
	Avatar,
	Castle,
	BossCastle,
	Island,
	Ship,
	Enemy,
	Bundle
}
