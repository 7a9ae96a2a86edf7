/*
 * Walks the profile, options and stats screens. Tap sends each message with RequireReceiver, so a
 * message no component handles shows up as an error, then runs 30 frames. The first test renames,
 * picks an avatar and castle, sets options, then drops KeychainPrefs' private cache and starts
 * again so only stored values return; it then edits the stub server's user record through
 * reflection so stats come from the server. The second test checks trimming and the minimum name
 * length.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

// Profile, options and stats, from the program's start with taps sent as the buttons send them.
public class ProfileTests : System.IDisposable
{
	public void Dispose() { CollectionTests.Clean(); }

	static void Tap(string target, string message, object arg = null)
	{
		GameObject.Find(target).SendMessage(message, arg, SendMessageOptions.RequireReceiver);
		EngineHost.Frames(30);
	}

	[Fact]
	public void ARenameReachesTheHudOptionsAreKeptAndStatsComeFromTheServer()
	{
		CollectionTests.NewUser(6);
		Tap("NewMainMenu", "OnProfileClicked");
		// The spaces are trimmed: the HUD later shows "Robin".
		Tap("NewProfilePanel", "OnSubmit", "  Robin  ");
		// The avatar picker: a locked avatar tells how to unlock it, the starter is taken; then the castle picker's first (basic) castle.
		Tap("NewProfilePanel", "OpenAvatarSelectPanel");
		UserAvatarSelectionPanel.Instance.buttonControls[1].SendMessage("AvatarButtonHit");
		EngineHost.Frames(30);
		Assert.Equal("AVATAR LOCKED!", NewGenericDialog.instance.titleLabel.text);
		Tap("NewGenericDialog", "OnOkClicked");
		UserAvatarSelectionPanel.Instance.buttonControls[0].SendMessage("AvatarButtonHit");
		EngineHost.Frames(30);
		Assert.Equal(UserAvatarSelectionPanel.Instance.selectableTextures[0].name, KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY));
		Tap("UserAvatarSelectionPanel", "OnCloseClicked");
		Tap("NewProfilePanel", "OnCloseClicked");
		Tap("NewMainMenu", "OnCastleSelectClicked");
		UserCastleSelectionPanel.Instance.buttonContainer.GetChild(0).SendMessage("AvatarButtonHit");
		EngineHost.Frames(30);
		Assert.Equal("Basic", KeychainPrefs.GetString(DataKeys.USER_CASTLEATLAS));
		Tap("UserCastleSelectionPanel", "OnCloseClicked");
		Tap("NewProfilePanel", "OnCloseClicked");
		TestSetup.NoExceptions();
		Assert.Equal("Robin", ProfileHUDPanel.Instance.playerName.text);

		Tap("NewMainMenu", "OnOptionsClicked");
		Tap("NewOptionsPanel", "OnSoundScrollBarChange", 0.25f);
		Tap("NewOptionsPanel", "OnMusicScrollBarChange", 0.5f);
		// After the restart this box is unchecked while IsFastSpeed is true.
		Tap("NewOptionsPanel", "OnGameSpeedChecked", false);
		Tap("NewOptionsPanel", "OnCloseClicked");
		// The player leaves the app; the next start keeps only what KeychainPrefs saved.
		EngineHost.Pause(true);
		// Nulling the private static cache discards values held in memory, so the start reads them
		// from storage.
		typeof(KeychainPrefs).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		AccountTests.Start(false);
		Assert.Equal("Robin", ProfileHUDPanel.Instance.playerName.text);
		Assert.Equal(0.25f, SoundManager.GetInstance.GetSoundVol());
		Assert.Equal(0.5f, SoundManager.GetInstance.GetMusicVol());
		Assert.True(GameSpeedController.Instance.IsFastSpeed());
		NewOptionsPanel.instance.Show();
		Assert.Equal(0.25f, NewOptionsPanel.instance.soundSlider.scrollValue);
		Assert.False(NewOptionsPanel.instance.gameSpeedCheckBox.isChecked);
		NewOptionsPanel.instance.OnCloseClicked();

		// The server's record of this user's matches.
		object users = typeof(StubServers.GameServer).GetField("usersByUuid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TestSetup.Server);
		object me = ((IDictionary)users)[BSUserManager.Instance.CurrentUser.Uuid];
		me.GetType().GetField("Wins").SetValue(me, 3);
		me.GetType().GetField("Losses").SetValue(me, 2);
		Tap("NewMainMenu", "OnStatsClicked");
		// Games completed is wins plus losses: 3 + 2 = 5.
		AccountTests.Until(() => NewStatsPanel.instance.gamesCompleted.text == "5");
		Assert.Equal("3", NewStatsPanel.instance.victories.text);
		Assert.Equal("2", NewStatsPanel.instance.losses.text);
	}

	[Fact]
	public void ANameIsTrimmedAndKeepsFourCharactersAtLeast()
	{
		CollectionTests.NewUser(3);
		NewProfilePanel.instance.Show();
		// " Ann " trims to three characters and is refused: the stored name and the input stay at
		// the default and a dialog opens.
		NewProfilePanel.instance.OnSubmit(" Ann ");
		Assert.Equal(GameConstants.defaultPlayerName, KeychainPrefs.GetString(DataKeys.USER_NAME_KEY));
		Assert.Equal(GameConstants.defaultPlayerName, NewProfilePanel.instance.playerNameInput.text);
		Assert.True(NewGenericDialog.instance.gameObject.activeSelf);
		NewProfilePanel.instance.OnSubmit(" Anne ");
		// "Anne" has four characters and is kept, read here under CURRENT_PLAYER_NAME.
		Assert.Equal("Anne", KeychainPrefs.GetString(SinglePlayerConstants.CURRENT_PLAYER_NAME));
	}
}
