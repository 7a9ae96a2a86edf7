/*
 * Runs the game's login flow through the real LoadGame scene and the test server. Start boots the
 * engine and waits for a login, and NewPhone wipes saved games and keychain prefs before a
 * restart. Until polls frames, and Type feeds text into input fields. The first test checks that a
 * guest's Uuid survives a restart. The second takes an email account through registration, the
 * email-game panel, feedback, logout, a wrong password on a new phone and the emailed reset
 * password.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AccountTests
{
	// The program's start on this phone: a restart keeps only what KeychainPrefs saved.
	internal static void Start(bool restart)
	{
		if (restart)
		{
			// The static field outlives FreshEngine, so it is cleared here by reflection. If the
			// private field's name changes, GetField returns null and SetValue throws.
			typeof(KeychainPrefs).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
		TestSetup.FreshEngine();
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(150);
		Until(() => BSUserManager.Instance.LoggedIn);
	}

	// Frames until the condition holds: the server answers in real time, and some waits are in real seconds.
	internal static void Until(System.Func<bool> done)
	{
		// The loop runs at most 400 times with a 10 ms sleep each, about 4 seconds plus frame
		// time. On timeout it just returns without failing, so callers assert the condition again
		// afterwards.
		for (int i = 0; i < 400 && !done(); i++)
		{
			EngineHost.Frame();
			System.Threading.Thread.Sleep(10);
		}
	}

	// A fresh install on another phone, signed in to another Play Games account (no cloud save).
	internal static void NewPhone()
	{
		string saves = System.IO.Path.Combine(TestSetup.DataDir, "SavedGames");
		if (System.IO.Directory.Exists(saves))
		{
			System.IO.Directory.Delete(saves, true);
		}
		// The deletion is saved to storage before Start(true) drops the in-memory cache, so the
		// restart finds no keys.
		KeychainPrefs.DeleteAll();
		KeychainPrefs.Save();
		PlayerPrefs.Save();
		Start(true);
	}

	internal static void Type(string field, string text)
	{
		// Sixty frames give the panel time to show before its field is looked up by name.
		EngineHost.Frames(60);
		GameObject.Find(field).SendMessage("OnInput", text);
	}

	[Fact]
	public void GuestIsRegisteredThenLoggedBackInFromTheCache()
	{
		TestSetup.FreshEngine();
		NewPhone();
		BSUser guest = BSUserManager.Instance.CurrentUser;
		Assert.NotNull(guest);
		Assert.Null(guest.Email);
		Assert.True(LoginManager.instance.IsLoggedInGuest());
		// A second restart on the same data must log the same guest back in, which the matching
		// Uuid shows.
		Start(true);
		Assert.Equal(guest.Uuid, BSUserManager.Instance.CurrentUser.Uuid);
	}

	[Fact]
	public void EmailAccountWrongPasswordResetAndFeedback()
	{
		// Format "N" gives 32 hex digits with no hyphens, and six of them make the address new on
		// each run, so the first login registers an account.
		string email = "ada" + System.Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
		Start(false);
		NewLoginPanel.instance.Show();
		Type("emailInput", email);
		Type("nameInput", "Ada");
		NewLoginPanel.instance.OnLoginClicked();
		// The email is checked too: Start(false) already left a guest logged in, so LoggedIn alone
		// would hold at once.
		Until(() => BSUserManager.Instance.LoggedIn && BSUserManager.Instance.CurrentUser.Email == email);
		Assert.Equal(email, BSUserManager.Instance.CurrentUser.Email);
		Assert.Equal("Ada", BSUserManager.Instance.CurrentUser.Name);
		Assert.True(LoginManager.instance.IsLoggedInEmail());
		// The choose-game menu's email game opens the invite panel under the player's name.
		TestSetup.Tap("NewChooseGameTypePanel", "OnEmailGameClicked");
		Assert.Equal("Ada", NewEmailInvitePanel.instance.playerLabel.text);

		GuiMenuFeedback feedback = new GameObject("Feedback").AddComponent<GuiMenuFeedback>();
		EngineHost.FillReferences(feedback);
		feedback.PostMessage("Lovely cards");
		Until(() => TestSetup.Server.Feedback.Count > 0);
		Assert.Contains(TestSetup.Server.Feedback, f => f.Uuid == BSUserManager.Instance.CurrentUser.Uuid && f.Message == "Lovely cards");

		NewOptionsPanel.instance.OnLogoutClicked();
		Assert.False(BSUserManager.Instance.LoggedIn);
		Assert.False(LoginManager.instance.IsLoggedIn());

		// Another phone: the account exists, so the password panel asks for its password.
		NewPhone();
		NewLoginPanel.instance.Show();
		Type("emailInput", email);
		NewLoginPanel.instance.OnLoginClicked();
		Until(() => NewPasswordPanel.instance.willShow);
		Assert.True(NewPasswordPanel.instance.willShow);
		Assert.Equal(email, NewPasswordPanel.instance.emailAddress);
		Type("passwordInput", "guess");
		NewPasswordPanel.instance.OnLoginClicked();
		Until(() => NewGenericDialog.instance.bodyLabel.text == "Incorrect password. Please try again.");
		Assert.False(BSUserManager.Instance.LoggedIn);
		Assert.Equal("Incorrect password. Please try again.", NewGenericDialog.instance.bodyLabel.text);

		NewPasswordPanel.instance.OnForgotClicked();
		Until(() => TestSetup.Server.Outbox.Exists(m => m.To == email));
		string mail = TestSetup.Server.Outbox.FindLast(m => m.To == email).Text;
		// The five backspaces erase the five letters of "guess" still in the field. The regex's
		// first group then takes the password word that follows "password is" in the mail.
		Type("passwordInput", "\b\b\b\b\b" + Regex.Match(mail, "password is (\\w+)").Groups[1].Value);
		NewPasswordPanel.instance.OnLoginClicked();
		Until(() => BSUserManager.Instance.LoggedIn);
		Assert.Equal(email, BSUserManager.Instance.CurrentUser.UserUniq);
	}
}
