using UnityEngine;
using Xunit;
using static TestSetup;

// The first start's tutorial: welcome, the player's name, then a free first match against the goblin.
public class TutorialTests : System.IDisposable
{
	public void Dispose() { CollectionTests.Clean(); }

	static TutorialPanel FreshStart()
	{
		CollectionTests.NewUser(1);
		return TutorialPanel.Instance;
	}

	// A tap on the name field, then typing.
	static void Type(string text)
	{
		Tap("TutorialPanel/Popup/NameInput", "OnSelect", true);
		Tap("TutorialPanel/Popup/NameInput", "OnInput", text);
	}

	[Fact]
	public void FirstStartAsksTheNameGreetsAndStartsAFreeTutorialMatch()
	{
		TutorialPanel t = FreshStart();
		Assert.Same(t.mainMessages[0], t.currentlyShownMessage);
		float energy = SinglePlayerEnergyManager.Instance.CurrentEnergy;
		Tap("TutorialPanel", "CloseMessage");
		Assert.Equal("ENTER NAME", t.nameInput.label.text);
		Type("Robin");
		Tap("TutorialPanel", "CloseMessage");
		Assert.Equal("ROBIN", KeychainPrefs.GetString(DataKeys.USER_NAME_KEY));
		Assert.Equal("ROBIN", ProfileHUDPanel.Instance.playerName.text);
		Assert.StartsWith("GREETINGS ROBIN!", t.bodyLabel.text);
		Tap("TutorialPanel", "CloseMessage");
		EngineHost.Frames(300);
		Assert.Equal(new[] { 1, 3 }, new[] { KeychainPrefs.GetInt(DataKeys.TUTORIAL_MAIN_FINISHED), KeychainPrefs.GetInt(DataKeys.TUTORIAL_MAIN_STEP) });
		Assert.False(t.isShowing);
		Assert.True(GameMain.instance.IsPractice());
		Assert.False(GameMain.instance.gameFinished);
		Assert.Equal(10, GameMain.instance.currentGameMode.rightPlayer.tower);
		Assert.Equal(energy, SinglePlayerEnergyManager.Instance.CurrentEnergy);
	}

	[Fact]
	public void TheNameCheckRefusesTheHintReservedShortAndSpaceLedNames()
	{
		TutorialPanel t = FreshStart();
		Tap("TutorialPanel", "CloseMessage");
		// OK on the untouched field, a reserved name in any case, three letters, a leading space: each
		// is refused with its message, the field shows the hint again and the name step stays.
		string[][] refused = { new[] { null, "Invalid Name" }, new[] { "admin", "Invalid Name" }, new[] { "Bob", "Too Short!" }, new[] { " Robin", "Invalid Character!" } };
		foreach (string[] r in refused)
		{
			if (r[0] != null) Type(r[0]);
			Tap("TutorialPanel", "CloseMessage");
			Assert.Equal(r[1], NewGenericDialog.instance.titleLabel.text);
			Assert.Equal("ENTER NAME", t.nameInput.label.text);
			Assert.Same(t.mainMessages[1], t.currentlyShownMessage);
			Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.TUTORIAL_MAIN_STEP));
			Tap("NewGenericDialog", "OnYesClicked");
		}
		Assert.Equal(GameConstants.defaultPlayerName, KeychainPrefs.GetString(DataKeys.USER_NAME_KEY));
		// The keyboard's return key submits the field.
		Type("Robin\n");
		Assert.Equal("ROBIN", KeychainPrefs.GetString(DataKeys.USER_NAME_KEY));
		Assert.Same(t.mainMessages[2], t.currentlyShownMessage);
	}
}
