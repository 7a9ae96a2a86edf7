/*
 * Drives the menus by sending button messages and the Escape key through the engine host, then
 * checks which panel, menu or dialog is showing. Back presses Escape and runs 45 frames so
 * transitions finish before the next assertion. Each test starts a new user and Dispose cleans up
 * after it.
 */
using UnityEngine;
using Xunit;

// Menus, the back button and the dialogs, from the program's start.
public class MenuTests : System.IDisposable
{
	public void Dispose() { CollectionTests.Clean(); }

	static void Back()
	{
		Input.HostKey(KeyCode.Escape);
		EngineHost.Frames(45);
	}

	[Fact]
	public void TheBackButtonClosesTheDialogFirstThenStepsBackThroughThePanels()
	{
		CollectionTests.NewUser(3);
		NewMainMenu.instance.SendMessage("DeckViewerPressed");
		EngineHost.Frames(90);
		NewDeckViewer.Instance.SendMessage("SwitchViewCollection");
		EngineHost.Frames(40);
		NewGenericDialog.instance.ShowOk("Title", "Body", "Ok");
		EngineHost.Frames(40);
		// The first back closes only the dialog on top; the deck viewer stays.
		Back();
		Assert.False(NewGenericDialog.instance.isShowing);
		Assert.True(NewDeckViewer.Instance.isShowing);
		// Collection view -> deck view: a card tapped now goes from the deck to the collection.
		Back();
		NewDeckViewer.Instance.deckAddControl.transform.Find("Stone Block").gameObject.SendMessage("CardHit");
		// The tap raises a dialog titled "Deck Size".
		Assert.Equal("Deck Size", NewGenericDialog.instance.titleLabel.text);
		Back();
		// One back closes that dialog, the next leaves the deck viewer for the main menu.
		Back();
		Assert.False(NewDeckViewer.Instance.isShowing);
		Assert.True(NewMainMenu.instance.isShowing);
	}

	[Fact]
	public void TheMenuStackGoesBackAndMultiplayerWaitsForALogin()
	{
		CollectionTests.NewUser(1);
		MenuManager menus = MenuManager.Instance;
		menus.OpenOptions();
		menus.OpenStats();
		// Stats opened over options is now the current menu.
		Assert.Same(menus.statsMenu, menus.currentMenu);
		Back();
		// Back pops stats, reactivating options and deactivating stats.
		Assert.Same(menus.optionsMenu, menus.currentMenu);
		Assert.True(menus.optionsMenu.gameObject.activeSelf);
		Assert.False(menus.statsMenu.gameObject.activeSelf);
		// Not logged in: multiplayer opens the welcome (login) menu, which back can't leave.
		menus.OpenMultiplayerMenu();
		Assert.Same(menus.welcomeMenu, menus.currentMenu);
		Back();
		Assert.Same(menus.welcomeMenu, menus.currentMenu);
		// Only the close button leaves the welcome menu.
		menus.welcomeMenu.view.SendMessage("OnCloseClicked");
		Assert.NotSame(menus.welcomeMenu, menus.currentMenu);
		Assert.False(menus.welcomeMenu.view.IsVisible);
	}

	[Fact]
	public void DialogsRunTheChosenDelegateOrMessage()
	{
		CollectionTests.NewUser(1);
		// A message to a target: true for yes.
		NewGenericDialog.instance.Show("T", "M", NewMainMenu.instance.gameObject, "DebugCoins");
		NewGenericDialog.instance.SendMessage("OnOkClicked");
		// OK sent "DebugCoins" to the main menu, which leaves the new user with 200 coins.
		Assert.Equal(200, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins));
		int yes = 0, no = 0;
		NewGenericDialog.instance.ShowYesNo("Q", "?", "Y", "N", () => yes++, () => no++);
		NewGenericDialog.instance.SendMessage("OnCancelClicked");
		NewGenericDialog.instance.ShowYesNo("Q", "?", "Y", "N", () => yes++, () => no++);
		NewGenericDialog.instance.SendMessage("OnYesClicked");
		Assert.Equal(1, yes);
		// Cancel ran only the no delegate and Yes only the yes delegate, each once.
		Assert.Equal(1, no);

		GuiMenuOKCancel okCancel = (GuiMenuOKCancel)Object.FindObjectOfType(typeof(GuiMenuOKCancel));
		okCancel.ShowOk("T", "B", "Ok", () => yes++);
		Assert.True(okCancel.transform.GetChild(0).gameObject.activeSelf);
		Back();
		// Escape acts as OK here: the delegate runs (yes 1 to 2) and the first child hides.
		Assert.Equal(2, yes);
		Assert.False(okCancel.transform.GetChild(0).gameObject.activeSelf);

		ReallyGenericDialog.ShowWith(DialogType.EventPrize, "Prize", null, () => yes++, () => no++, () => yes += 10);
		ReallyGenericDialog prize = GameObject.Find("DialogEventPrize").GetComponent<ReallyGenericDialog>();
		Assert.Equal("Prize", prize.titleLabel.text);
		prize.SendMessage("OnCancelClicked");
		// Cancel on the prize dialog ran the third delegate, not the no one: yes goes 2 to 12, no
		// stays 1.
		Assert.Equal(12, yes);
		Assert.False(prize.isShowing);
	}
}
