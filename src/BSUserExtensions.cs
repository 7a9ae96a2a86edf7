/// <summary>
/// Classifies login kind: a UserId means Facebook; otherwise UserUniq means email.
/// </summary>
public static class BSUserExtensions
{
	public static bool IsFacebookUser (this BSUser user)
	{
		return user.UserId.HasValue;
	}

	public static bool IsEmailUser (this BSUser user)
	{
		return (user.UserUniq != null && !user.IsFacebookUser ());
	}
}
