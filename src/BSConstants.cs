/*
 * Constants shared by the game-server client. LoginType names the kinds of cached login that
 * BSUserManager stores and hands to its CanAuthenticate listeners, with the same numbers.
 */
public static class BSConstants
{
	public enum LoginType
	{
		None = BSUserManager.LOGIN_TYPE_NONE,
		Email = BSUserManager.LOGIN_TYPE_USER_UNIQ,
		Facebook = BSUserManager.LOGIN_TYPE_USER_ID
	}
}
