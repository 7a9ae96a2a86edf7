/*
 * The dialogs ReallyGenericDialog registers by kind.
 */
public enum DialogType
{
	EventNew,
	EventPrize,
	LeaderboardTutorial
}
