/*
 * State of one spinner reel.
 */
public enum ReelState
{
	IDLE,
	SPINNING,
	FINISHED
}
