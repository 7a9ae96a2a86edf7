/*
 * The store platform the ad plugin runs on; UNSET until the game chooses one.
 */
namespace TelmeTra
{
	public enum Platform
	{
		UNSET,
		GOOGLE,
		AMAZON,
		IOS
	}
}
