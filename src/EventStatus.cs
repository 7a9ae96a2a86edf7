/*
 * A community event's state, set by EventsManager from its dates and its count against the target.
 */
public enum EventStatus
{
	Future,
	Active,
	EndedSuccess,
	EndedFailed
}
