/*
 * Where a versus match stands for this device.
 */
public enum MultiplayerMatchStatus
{
	LocalPlayerTurn,
	OpponentTurn,
	Finished
}
