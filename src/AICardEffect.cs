/*
 * Stands in for the card the AI plays: PlayEffect takes the next of five AI hand slots in a
 * shuffled order, hides that slot, and puts this card in its place, showing its back and then
 * flipping it. It remembers the slot in chosenAiCards. DrawCardsToFill then replays a draw for
 * each remembered slot in turn, waiting for each one to finish through DrawCardComplete.
 * UpdateSingleton must run first, because it fills the play order, the start parent and the widget
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AICardEffect : MonoBehaviour {

	public static AICardEffect instance;

    private Transform startParent;
    private CardEffect cardEffect;
    [HideInInspector]
    public bool aiEffectPlaying;
    private int currIdx;
    private List<UIWidget> widgets;
    private bool playingRedraw;
    
    // save the orig pos and scale of a chosen card to place this one on later
    List<Transform> chosenAiCards = new List<Transform>();
    List<Vector3> chosenCardOrigScales = new List<Vector3>();
    List<Vector3> chosenCardOrigPoss = new List<Vector3>();

    /// <summary>
    /// Shuffled slot order 0 to 4, so each of the five AI slots is chosen once before any slot
    /// repeats.
    /// </summary>
    List<int> indexesToPlay = new List<int>();

    public void UpdateSingleton()
    {
        instance = this;

        startParent = transform.parent;

        indexesToPlay.Clear();
        indexesToPlay.Add(0);
        indexesToPlay.Add(1);
        indexesToPlay.Add(2);
        indexesToPlay.Add(3);
        indexesToPlay.Add(4);

        ListHelper.Shuffle<int>(indexesToPlay);

        widgets = new List<UIWidget>();
        foreach (Transform t in CardHandler.instance.aiCardPlaceholders)
        {
            widgets.AddRange(t.GetComponentsInChildren<UIWidget>());
        }
        widgets.AddRange(gameObject.GetComponentsInChildren<UIWidget>());
    }
    public void PlayEffect()
    {
        aiEffectPlaying = true;

        cardEffect = GetComponent<CardEffect>();

        // After five plays currIdx is 5, so it wraps to 0 and the order is reshuffled for the next
        // five.
        if (currIdx > 4)
        {
            currIdx = 0;
            ListHelper.Shuffle<int>(indexesToPlay);
        }

        int orderIdx = indexesToPlay[currIdx];
        currIdx++;
        Transform chosenCardTransform = CardHandler.instance.aiCardPlaceholders[orderIdx];

        chosenAiCards.Add(chosenCardTransform);
        chosenCardOrigPoss.Add(chosenCardTransform.localPosition);
        // The slot is hidden only on the next frame, after this card has been moved onto it.
        StartCoroutine(DelayedDisable(chosenCardTransform));
        chosenCardOrigScales.Add(chosenCardTransform.localScale);
        transform.parent = chosenCardTransform.parent;

        transform.position = chosenCardTransform.position;
        
        transform.localRotation = Quaternion.identity;
        TweenController.Instance.TweenTransToRot(transform, Quaternion.identity, 0.45f, 0f, null);
     
        cardEffect.ShowBack();
        StartCoroutine(FlipCard(cardEffect));
    }

    private IEnumerator FlipCard(CardEffect cardEffect)
    {
        yield return StartCoroutine(cardEffect.FlipCard(false, false));

        aiEffectPlaying = false;
    }


    private IEnumerator DelayedDisable(Transform chosenCardTransform)
    {
        yield return null;
        chosenCardTransform.gameObject.SetActive(false);
    }
	
	// if we are the current AI drawing
	public IEnumerator DrawCardsToFill()
	{
		// now play draw cards
		while(chosenAiCards.Count > 0)
		{
			Transform cardHolder = chosenAiCards[0];
            playingRedraw = true;
            DrawCardEffect(0);


            // Only DelayedReposition, which DrawCardComplete starts, clears this flag, so the loop
            // stalls until that call arrives; chosenAiCards[0] must stay in place until then.
            while(playingRedraw)
            {
            	yield return null;
            }
			
			// remove card
			chosenAiCards.RemoveAt(0);
		}

        // By now chosenAiCards is empty, so this only returns the card to the draw position and
        // refreshes the widgets.
        ForceReset();
	}

    /// <summary>
    /// Needs at least one remembered slot and the cardEffect set by PlayEffect; returns whatever
    /// CardEffect.DrawCard returns.
    /// </summary>
    public float DrawCardEffect(int drawIdx)
    {
        if (cardEffect != null)
            cardEffect.StopSpin();
        transform.parent = chosenAiCards[0].parent;
        return cardEffect.DrawCard(drawIdx, true, false);
    }

    public void DrawCardComplete(int idx)
    {
        transform.parent = startParent;
        chosenAiCards[0].gameObject.SetActive(true);

        StartCoroutine(DelayedReposition(idx));
    }

    /// <summary>
    /// playingRedraw is cleared last, so DrawCardsToFill moves to the next slot only after the card
    /// is back at the draw position.
    /// </summary>
    private IEnumerator DelayedReposition(int idx)
    {
        aiEffectPlaying = false;
        yield return new WaitForSeconds(0.05f);
        ForceResetAIVisualCard();

        playingRedraw = false;
    }


    public void ForceReset()
    {
        foreach (Transform t in chosenAiCards)
        {
            t.gameObject.SetActive(true);
        }

        ForceResetAIVisualCard();

        RefreshWidgets();
    }

    
    private void ForceResetAIVisualCard()
    {
        transform.position = CardHandler.instance.aiCardDrawPosition.position;
        if (cardEffect != null)
            cardEffect.StopSpin();
    }
    

    public void RefreshWidgets()
    {

        foreach (UIWidget w in widgets)
        {
            w.refresh = true;
        }
    }
}
