/*
 * State of an end-of-game ad while GameOverAdRunner waits on it.
 */
public enum AdStatus
{
	Running,
	Success,
	Failed
}
