/*
 * Told by SocialManager when the player logs into or out of Facebook.
 */
public interface ISocialManagerObserver
{
	void LoggedIntoFacebook();
	void LoggedOutOfFacebook();
}
