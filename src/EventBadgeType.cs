/*
 * Which event state a badge reports; Any shows for any relevant event.
 */
public enum EventBadgeType
{
	Any,
	EventActive,
	EventAvailable,
	EventFinished
}
