/*
 * The menu that opens over a tapped hand card: the card zooms in and Play and Discard buttons
 * appear. Play is offered only on the player's turn for a card they can afford, Discard on the
 * player's turn; RefreshTurn re-checks both when the turn changes. Choosing one closes the menu
 * and hands the card to GameMain. HidePopup closes it, and with resetCard the card tweens back
 * into the hand. While the menu is open the cards ignore drags and presses.
 */
using UnityEngine;

public class CardPopupMenu : MonoBehaviour
{
	public static CardPopupMenu instance;

	public GameObject menuRoot;
	public UIButton playButton;
	public UIButton discardButton;
	public float zoomInScale = 1.5f;

	private GameObject currentCard;
	private string currentSlot;
	private bool cardAffordable;
	private bool popupShowing = false;

	private void Awake()
	{
		instance = this;
		if (menuRoot != null)
		{
			menuRoot.SetActive(false);
		}
	}

	public bool IsVisible()
	{
		return popupShowing;
	}

	public bool PopupVisible()
	{
		return popupShowing;
	}

	public float GetZoomInScale()
	{
		return zoomInScale;
	}

	public void PopupOnCard(GameObject card, bool canAfford, string slotName)
	{
		HidePopup(true);
		currentCard = card;
		currentSlot = slotName;
		cardAffordable = canAfford;
		popupShowing = true;
		CardEffect effect = card.GetComponent<CardEffect>();
		if (effect != null)
		{
			effect.ZoomIn();
		}
		if (menuRoot != null)
		{
			menuRoot.SetActive(true);
		}
		RefreshTurn();
	}

	public void RefreshTurn()
	{
		if (!popupShowing)
		{
			return;
		}
		bool canPlay = GameMain.instance != null && GameMain.instance.CanPlay();
		if (playButton != null)
		{
			playButton.isEnabled = canPlay && cardAffordable;
		}
		if (discardButton != null)
		{
			discardButton.isEnabled = canPlay;
		}
	}

	private void OnPlayClicked()
	{
		if (!popupShowing || !cardAffordable || !GameMain.instance.CanPlay())
		{
			return;
		}
		GameObject card = currentCard;
		HidePopup(false);
		GameMain.instance.OnExecCard(card);
	}

	private void OnDiscardClicked()
	{
		if (!popupShowing || !GameMain.instance.CanPlay())
		{
			return;
		}
		int slot = int.Parse(currentSlot);
		HidePopup(false);
		GameMain.instance.DiscardCard(slot);
	}

	private void OnCloseClicked()
	{
		HidePopup(true);
	}

	public void HidePopup(bool resetCard)
	{
		if (!popupShowing)
		{
			return;
		}
		popupShowing = false;
		if (menuRoot != null)
		{
			menuRoot.SetActive(false);
		}
		GameObject card = currentCard;
		currentCard = null;
		// The menu is already closed here, so the card's ResetCard no longer ignores the call.
		if (resetCard && card != null)
		{
			card.SendMessage("ResetCard", SendMessageOptions.DontRequireReceiver);
		}
	}
}
