using System;
using System.Runtime.CompilerServices;
using Xunit;

public class FacebookTests
{
	// The stand-in's Facebook user and friend (read once, when Facebook is first asked).
	[ModuleInitializer]
	internal static void Init()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER")))
		{
			Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", "Ada Lovelace;Bob Byte");
		}
	}

	[Fact]
	public void FacebookLoginUpgradesTheGuestWithItsFacebookId()
	{
		AccountTests.NewPhone();
		BSUser guest = BSUserManager.Instance.CurrentUser;
		try
		{
			NewOptionsPanel.instance.FacebookButtonClicked();
			AccountTests.Until(() => LoginManager.instance.IsLoggedInFb());
			Assert.True(LoginManager.instance.IsLoggedInFb());
			Assert.Equal(guest.Uuid, BSUserManager.Instance.CurrentUser.Uuid);
			Assert.True(BSUserManager.Instance.CurrentUser.UserId.HasValue);
		}
		finally
		{
			SocialManager.instance.DoFacebookLogout();
		}
	}
}
