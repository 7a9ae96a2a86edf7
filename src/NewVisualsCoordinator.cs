/*
 * Sequences what the screen shows for each turn. Coroutines move and zoom the played or discarded
 * card, wait for a tap or a timeout, then push the new resource values into a PlayerInfo panel and
 * spawn particles and sounds. Each card coroutine calls StartPlaying first, which sets isPlaying
 * and signals GameMain; FinishPlaying clears the flag and tells the active game mode whose turn is
 * next. speedMode skips most waits and card animations, and GameSpeedController.speedModifier
 * scales most of the rest. Camera shakes and magic level animations are queued in fields and
 * played later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

// Script that holds all the coroutines for increased readability of game state script.
public class NewVisualsCoordinator : MonoBehaviour
{
	/// <summary>
	/// Singleton reference assigned in Awake, so the last NewVisualsCoordinator to wake is the one
	/// every caller reaches.
	/// </summary>
	public static NewVisualsCoordinator instance;

	public Transform cardPlayedPosition;
	public Transform LeftCastleParticlePosition;
	public Transform RightCastleParticlePosition;

    public GameObject selfWallParticles;
	public GameObject selfTowerParticles;
	public GameObject selfMineParticles;

    public Transform LeftCastleVictoryParticlePosition;
	public Transform RightCastleVictoryParticlePosition;

	public Transform LeftPlayerMagicGemAnchor;
	public Transform RightPlayerMagicGemAnchor;
    [HideInInspector]
    public bool speedMode = false;
    [HideInInspector]
    public bool isPlaying = false;
    [HideInInspector]
    public int OppositeWallBeforeEffect = 0;

    /// <summary>
    /// Set by QueueCameraShake and cleared by ShakeCamera, so each queued shake plays at most once
    /// however often ShakeCamera is called.
    /// </summary>
    bool shakeQueued;

    /// <summary>
    /// Parallel to playerMagicChange: entry i in both lists describes one queued animation.
    /// QueueMagicLevelAnim adds to both and PlayMagicLevelingAnim clears both, which keeps their
    /// counts equal.
    /// </summary>
    private List<PlayerEntity> playerMagicAnimations = new List<PlayerEntity>();
    private List<int> playerMagicChange = new List<int>(); 
	
    void Awake()
	{
		instance = this;
	}

    void Start()
    {
 
    }


    //We return this to the original spot of the card so if it has moved around it refreshes on the next play
    public void ResetAiCard()
    {
        // Puts the AI card back at its draw anchor, so a card that moved during the last play
        // starts the next play from the right place.
        CardHandler.instance.AICard.gameObject.transform.position = CardHandler.instance.aiCardDrawPosition.position;
    }

    void StartPlaying()
    {
        // The flag is raised before GameMain is told of the input, so anything that checks
        // isPlaying during that call sees visuals as running.
        isPlaying = true;
        GameMain.instance.ReceivedInput();
    }


    public void FinishPlaying(bool currPlayerWasHuman, bool playAgain = false)
    {
        // determine whose turn it is next
        bool nextIsHumanTurn = (!currPlayerWasHuman && !playAgain) || (currPlayerWasHuman && playAgain);
        Debug.Log("FinishPlaying, curr player was human: " + currPlayerWasHuman + ", play again: " + playAgain + ", human turn next = " + nextIsHumanTurn);

        // Challenge games report to VersusGameMode and every other mode reports to AIHandler. In
        // both cases the visuals are marked finished and the next side is passed on.
        if (GameMain.instance.IsChallenge())
        {
            VersusGameMode.instance.SetVisualsPlaying(false, nextIsHumanTurn);
        }
        else
        {
            AIHandler.instance.SetVisualsPlaying(false, nextIsHumanTurn);
        }

        // Cleared only after the game mode has been notified.
        isPlaying = false;
    }


    // Update resource values and check presence of increase/decrease so appropriate animations and numbers are shown
    public void PlayResourceUpdateEffects(PlayerEntity player, GameStateManager.winConditions winConditions, bool playParticles, bool isCurrPlayer = true, bool includeDmgEffects = true)
    {
        // The local human's values go to player1Info and the other player's to player2Info. Gems
        // are always refreshed; tower, wall and magic only when includeDmgEffects is true. That
        // lets CardPlayedVisuals show gem changes before the self-damage particles and the damage
        // afterwards.
        PlayerInfo playerHolder;
        if (player.isLocalHuman)
        {
            playerHolder = UIHandler.instance.player1Info;
        }
        else
        {
            playerHolder = UIHandler.instance.player2Info;
        }
        //Battle in progress? animate changes to magic also
        playerHolder.UpdateResources(player.gems, playParticles);
        if(includeDmgEffects)
        {            
            playerHolder.updatePositions(player.tower, player.wall, player.magic, playParticles, winConditions, isCurrPlayer);
            playerHolder.UpdateResourceRegeneration(player.magic, playParticles);
        } 
    }
    
    /// <summary>
    /// Does the includeDmgEffects half of PlayResourceUpdateEffects (tower, wall and magic, with
    /// effects) without touching gems.
    /// </summary>
    public void PlayDamageEffectsOnly(PlayerEntity player, GameStateManager.winConditions winConditions, bool playParticles, bool isCurrPlayer = true) 
    {
        PlayerInfo playerHolder;
        if (player.isLocalHuman)
        {
            playerHolder = UIHandler.instance.player1Info;
        }
        else
        {
            playerHolder = UIHandler.instance.player2Info;
        }
        //Battle in progress? animate changes to magic also            
        playerHolder.updatePositions(player.tower, player.wall, player.magic, playParticles, winConditions, isCurrPlayer);
        playerHolder.UpdateResourceRegeneration(player.magic, playParticles);
    }

    public void PlayHealEffectsOnly(PlayerEntity player, GameStateManager.winConditions winConditions, bool playParticles, bool isCurrPlayer = true)
    {
        // Passes healOnly = true to updatePositions and leaves the magic label alone, unlike
        // PlayDamageEffectsOnly.
        PlayerInfo playerHolder;
        if (player.isLocalHuman)
        {
            playerHolder = UIHandler.instance.player1Info;
        }
        else
        {
            playerHolder = UIHandler.instance.player2Info;
        }
        //Battle in progress? animate changes to magic also            
        playerHolder.updatePositions(player.tower, player.wall, player.magic, playParticles, winConditions, isCurrPlayer, true);
    }

    /// <summary>
    /// Plays a card in order: the card animation, the current player's gems and heal, the
    /// self-damage particles and their duration, the current player's damage, and the opponent's
    /// full update. It then hides the card, re-lays the human's hand and resets the AI card. It
    /// does not call FinishPlaying; the caller must.
    /// </summary>
    public IEnumerator CardPlayedVisuals(PlayerEntity currPlayer, PlayerEntity opponentPlayer, CardInfo cardVisuals, bool playAgain, Card drawnCard, Card playedCard,
        GameStateManager gameState, bool gameWon)
    {
		StartPlaying();
        float waitTime = 0.0f;

        // play dramatic zooming card effect
        if (!speedMode)
        {
            if (!currPlayer.isLocalHuman)
            {
                // The AI's card gets an extra flash and a fixed 0.2 s pause that the speed
                // modifier does not scale.
                AICardEffect.instance.PlayEffect();
                yield return new WaitForSeconds(0.2f);
            }

            cardVisuals.gameObject.transform.rotation = Quaternion.identity;
            iTween.MoveTo(cardVisuals.gameObject, cardPlayedPosition.position, 0.75f * GameSpeedController.speedModifier);

            // get the zoom in duration, so we know how long to wait for the card to finish showing
            float zoomDur = cardVisuals.cardEffect.ZoomIn();
            // The wait covers whichever of the zoom and the 0.75 s move is longer, plus 0.15 s.
            // Example: zoomDur 0.5 with modifier 1 gives max(0.5, 0.75) + 0.15 = 0.9 s.
            yield return new WaitForSeconds(Mathf.Max(zoomDur, 0.75f * GameSpeedController.speedModifier) + 0.15f);

            // wait for player to tap anywhere else (or predefined amount of time) to zoom back and see effects
            float cardTimeOnScreen = Time.time + 1.5f * GameSpeedController.speedModifier;
            if (currPlayer.isLocalHuman)
            {
                // The human's own card stays for 0.5 s scaled and the AI's for 1.5 s, so the
                // player has longer to read the opponent's card.
                cardTimeOnScreen = Time.time + 0.5f * GameSpeedController.speedModifier;
            }
            // Polls every frame. Any touch or held left mouse button ends the hold early;
            // otherwise the loop runs until cardTimeOnScreen.
            while (Input.touchCount == 0 && !Input.GetMouseButton(0) && Time.time < cardTimeOnScreen)
            {
                yield return new WaitForEndOfFrame();
            }

            // play regular fade out/down card effect
            waitTime = cardVisuals.cardEffect.RegularEffect();
            cardVisuals.cardEffect.PlayCardFlash(waitTime);
            yield return new WaitForSeconds(waitTime);
        }

        // play resources update visuals
        PlayResourceUpdateEffects(currPlayer, gameState.winCond, true, true, false);
        PlayHealEffectsOnly(currPlayer, gameState.winCond, true, true);

        if (!speedMode)
        {
            // play card self dmg     
            float effectDuration = PlayCardVisualParticleEffects(currPlayer, playedCard, opponentPlayer);
            yield return new WaitForSeconds(effectDuration);
        }

        PlayDamageEffectsOnly(currPlayer, gameState.winCond, true, true);
        // The opponent is updated with isCurrPlayer false and with damage included, so its gems,
        // tower, wall and magic all change at once.
        PlayResourceUpdateEffects(opponentPlayer, gameState.winCond, true, false, true);

        // scale down card visuals and reset hidden state so it can be retrieved later
        if (cardVisuals.gameObject.GetComponent<TriggerCheck>() != null)
        {
            // Clears the TriggerCheck hidden state when the component is present, so the card
            // object can be taken up again later.
            cardVisuals.gameObject.GetComponent<TriggerCheck>().ResetHidden();
        }
        // A zero scale is how this class hides a card; UpdateCardVisualStates uses the same rule
        // for empty or freshly drawn slots.
        cardVisuals.gameObject.transform.localScale = new Vector3(0, 0, 0);

		if (!speedMode)
		{
			waitTime = 1.5f * GameSpeedController.speedModifier;

			if (playAgain && !gameWon)
			{
			}
		}

        // update cards
        if (currPlayer.isLocalHuman)
        {
            //update drawn player position
            if (!playAgain && !gameWon)
            {
                // The hand is reordered before visuals are refreshed because
                // UpdateCardVisualStates pairs playerHandCards[i] with handCards[i] by index.
                currPlayer.playerDeck.ReorderHand();
                UpdateCardVisualStates(CardHandler.instance.playerHandCards, currPlayer.playerDeck.handCards, currPlayer, gameState);
            }
        }
        else // AI
        {
            if (!gameWon && !playAgain)
            {
            }
        }

        // Runs after both human and AI plays.
        ResetAiCard();
    }

    /// <summary>
    /// Discards a card: the sacrifice marker, the card move and zoom, the discard tween, floating
    /// salvage numbers and the current player's full resource update, then the hand refresh. Like
    /// CardPlayedVisuals, it leaves FinishPlaying to the caller.
    /// </summary>
    public IEnumerator CardDiscardedVisuals(PlayerEntity currPlayer, PlayerEntity opponentPlayer, Card card, CardInfo cardVisuals, Card drawnCard,
        GameStateManager gameState)
    {
         StartPlaying();
		
        cardVisuals.sacrificeSprite.enabled = true;

        if (!speedMode)
        {
            yield return new WaitForSeconds(0.5f * GameSpeedController.speedModifier);

            if (!currPlayer.isLocalHuman)
            {
                AICardEffect.instance.PlayEffect();
                yield return new WaitForSeconds(0.2f);
            }
        }
		
		// A card already zoomed in during the human's turn is already on show, so it is neither
		// moved nor zoomed again. In speedMode the zoom still starts but nothing waits for it.
		if(!cardVisuals.cardEffect.IsZoomedIn() || !GameMain.instance.currentGameMode.HumanTurn())
		{
	        cardVisuals.gameObject.transform.rotation = Quaternion.identity;
	        iTween.MoveTo(cardVisuals.gameObject, cardPlayedPosition.position, 0.75f * GameSpeedController.speedModifier);
	
	        // get the zoom in duration, so we know how long to wait for the card to finish showing
	        float zoomDur = cardVisuals.cardEffect.ZoomIn();
		
	        if (!speedMode)
	        {
	            yield return new WaitForSeconds(Mathf.Max(zoomDur, 0.75f * GameSpeedController.speedModifier) + 0.15f);
	        }
        }

        // wait for player to tap anywhere else (or predefined amount of time) to zoom back and see effects
        float cardTimeOnScreen = Time.time + 1.5f * GameSpeedController.speedModifier;
        if (currPlayer.isLocalHuman)
        {
            cardTimeOnScreen = Time.time + 0.5f * GameSpeedController.speedModifier;
        }
        // speedMode is part of the loop condition here because this hold sits outside any
        // speedMode block.
        while (Input.touchCount == 0 && !Input.GetMouseButton(0) && Time.time < cardTimeOnScreen && !speedMode)
        {
            yield return new WaitForEndOfFrame();
        }

        // play card discard effect
        float tweenWaitTime = cardVisuals.cardEffect.DiscardEffect();
        if (!speedMode)
        {
            yield return new WaitForSeconds(tweenWaitTime);
		}
        // The spin is stopped only after the discard tween, or right away in speedMode.
        cardVisuals.cardEffect.StopSpin();

        // play floating numbers of salvage
        float salvageWaitTime = UIHandler.instance.AwardSalvage(card, !currPlayer.isLocalHuman);
		
        // wait until the text started dissapearing
        yield return new WaitForSeconds((salvageWaitTime + 1.2f) * GameSpeedController.speedModifier);
        // play resource efects
        PlayResourceUpdateEffects(currPlayer, gameState.winCond, true, true, true);
				
        // wait some more (should be the length of time it takes to tween back to the hand and fade)
        if (!speedMode)
        {
            yield return new WaitForSeconds(1f * GameSpeedController.speedModifier);
        }

        // update cards
        if (currPlayer.isLocalHuman)
        {
            //update position of all cards
            currPlayer.playerDeck.ReorderHand();
            // The same reorder-then-refresh order as after a play, so visual slot i matches hand
            // index i.
            UpdateCardVisualStates(CardHandler.instance.playerHandCards, currPlayer.playerDeck.handCards, currPlayer, gameState);
        }

        ResetAiCard();
    }

    //Used rarely to just redraw a card to fill a gap between animations - GetCardEffect - StartingDraw gives a basic show of a draw		
	public IEnumerator DrawCardToFill(int cardIdx, PlayerEntity currPlayer, GameStateManager gameState)
    {
        // only update and animate cards if it is the player
        if (currPlayer.isLocalHuman)
        {
            // Refreshes one human hand slot and plays its draw effect. cardIdx indexes both
            // playerHandCards and handCards, so it must be valid in both arrays.
            UpdateCardVisualState(CardHandler.instance.playerHandCards[cardIdx], currPlayer.playerDeck.handCards[cardIdx], currPlayer, gameState);
            CardHandler.instance.playerHandCards[cardIdx].cardEffect.DrawEffect(cardIdx);          //Local Human 
            // Clearing freshlyDrawn keeps UpdateCardVisualStates from scaling this slot to zero on
            // its next pass.
            CardHandler.instance.playerHandCards[cardIdx].freshlyDrawn = false;                        //Draw effect now does animations without flicker, but wont hurt adding this
           
            if (!speedMode)
            {
                yield return new WaitForSeconds(0.5f * GameSpeedController.speedModifier);
            }
        }
        else
        {
            // Non-human players are not animated here; the call only logs an error.
            Debug.LogError("SHOULDNT BE CALLED ANY MORE!");
        }
	}

    /// <summary>
    /// Handles spawning the correct visual effect for the card played in the correct locations.
    /// Returns duration of the effect played - 0 if none.
    /// </summary>
    public float PlayCardVisualParticleEffects(PlayerEntity Player, Card cardPlayed, PlayerEntity opponent)
    {
        // The local human's effects use the left castle anchor. Others use the right anchor and
        // set isRightSide, which mirrors particles in PlayParticle and is passed to
        // GameEffectController.
        Transform playerParticleAnchor;
        bool isRightSide = false;
        if (Player.isLocalHuman)
        {
            playerParticleAnchor = LeftCastleParticlePosition;
            isRightSide = false;
        }
        else
        {
            playerParticleAnchor = RightCastleParticlePosition;
            isRightSide = true;			//Flip the magic fx based on this
        }

        bool particleWasPlayed = false;
		bool selfDamage = false;

        // check if self tower damage was done and play particle respectively
        foreach (Effects effect in cardPlayed.monsterEffects)
        {
            if (effect.party == Party.Player && effect.action == ActionType.Subtract)
            {
                if (effect.resourceType == ResourceType.Gems || effect.resourceType == ResourceType.Magic)
                {
                    Debug.Log("Self damage magic");
					selfDamage = true;
					StartCoroutine(PlayParticle(selfMineParticles, playerParticleAnchor.position, isRightSide));
                }
            }
            if (effect.party == Party.Player && effect.action == ActionType.Subtract && effect.resourceType == ResourceType.Tower)
            {
                Debug.Log("Self damage tower");
				selfDamage = true;
                StartCoroutine(PlayParticle(selfTowerParticles, playerParticleAnchor.position, isRightSide));
            }
            else if (effect.party == Party.Player && effect.action == ActionType.Subtract && effect.resourceType == ResourceType.Wall)
            {
                Debug.Log("Self damage wall");
				selfDamage = true;
                StartCoroutine(PlayParticle(selfWallParticles, playerParticleAnchor.position, isRightSide));
            }
            if (effect.party == Party.Player && effect.action == ActionType.Subtract && effect.resourceType == ResourceType.Health)
            {
                Debug.Log("Self damage health");
				selfDamage = true;
                // Example: with wall 5 a self Health loss shows wall particles; with wall 0 it
                // shows tower particles.
                if (Player.wall > 0)
                {
                    StartCoroutine(PlayParticle(selfWallParticles, playerParticleAnchor.position, isRightSide));
                }
                else
                {
                    StartCoroutine(PlayParticle(selfTowerParticles, playerParticleAnchor.position, isRightSide));
                }
            }
        }
		
		// The cannon and whistle sounds play once however many self-damage effects matched;
		// particleWasPlayed then stops them playing a second time below.
		if( selfDamage )
		{
			particleWasPlayed = true;
			SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/cannon_1", SoundManager.SoundType.GameSounds);
			SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/whistle_3", SoundManager.SoundType.GameSounds);
		}
        

        float durationOfEffect = 0.0f;
        // Returns 0 before any anchor check, but any self particles already started keep running,
        // and nobody waits for them.
        if (cardPlayed.visualEffect == EffectId.NONE)
        {
            return durationOfEffect;
        }

        if (LeftCastleParticlePosition == null || RightCastleParticlePosition == null)
        {
            Debug.LogError("CARD PARTICLES - Anchors not set up");
            return durationOfEffect;
        }

        // The duration is read before the effect plays so the caller can wait that long.
        durationOfEffect = GameEffectController.Instance.GetEffectDuration(cardPlayed.visualEffect);
		
		if( !particleWasPlayed )		//No self damage sound played yet, play the regular sound
		{
			SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/cannon_1", SoundManager.SoundType.GameSounds);
			SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/whistle_3", SoundManager.SoundType.GameSounds);
		}
		
		bool doingEffectOnTower = false;
		bool doingEffectOnMagic = false;
        bool doingEffectOnGems = false;
        bool effectTargetFound = false;
        // Picks where the card effect lands. The scan stops at the first enemy Wall or Health
        // subtract, but not at Tower, so a later Wall entry can override an earlier Tower.
        // Example: [enemy Tower -, enemy Wall -] sets the tower flag, clears it at Wall, and the
        // target ends as Wall.
        foreach (Effects effect in cardPlayed.monsterEffects)
        {
            if (!effectTargetFound)
            {
                if (effect.party == Party.enemy && effect.action == ActionType.Subtract && effect.resourceType == ResourceType.Gems)
                {
                    doingEffectOnGems = true;
                }

                if (effect.party == Party.enemy && effect.action == ActionType.Subtract && effect.resourceType == ResourceType.Magic)
                {
                    doingEffectOnMagic = true;
                }


                if (effect.party == Party.enemy && effect.action == ActionType.Subtract && effect.resourceType == ResourceType.Wall)
                {
                    doingEffectOnTower = false;
                    effectTargetFound = true;
                }
                else if (effect.party == Party.enemy && effect.action == ActionType.Subtract && effect.resourceType == ResourceType.Tower)
                {
					doingEffectOnTower = true;
                }
                else if (effect.party == Party.enemy && effect.action == ActionType.Subtract && effect.resourceType == ResourceType.Health)
                {
                    // Enemy Health damage lands on the tower only when the opponent has no wall
                    // left; otherwise it lands on the wall.
                    if (opponent.wall == 0)
                    {
						doingEffectOnTower = true;
                    }
                    else
                    {
                        doingEffectOnTower = false;
                    }

                    effectTargetFound = true;
                }
            }
        }

		// Later checks override earlier ones, so the priority is Tower, then Magic, then Gems,
		// with Wall as the default.
		EffectTarget target = EffectTarget.Wall;
        if( doingEffectOnGems )
        {
            target = EffectTarget.Gems;
        }

		if( doingEffectOnMagic )
		{
			target = EffectTarget.Magic;
		}
		
		if( doingEffectOnTower )
		{
			target = EffectTarget.Tower;
		}
		
		
		GameEffectController.Instance.PlayEffect(playerParticleAnchor.position, cardPlayed.visualEffect, playerParticleAnchor, isRightSide, target);
		
        // The caller's wait ends 0.1 s before the effect does. Example: a 1.2 s effect gives a 1.1
        // s wait.
        return durationOfEffect - 0.1f;
    }

    /// <summary>
    /// Spawns a copy of the prefab at pos, turns it 180° about Y for the right side, and polls each
    /// frame until its ParticleSystem stops or the object is gone, then destroys it. The prefab
    /// needs a ParticleSystem on its root object.
    /// </summary>
    IEnumerator PlayParticle(GameObject ps, Vector3 pos, bool flip = false)
    {
        Debug.Log("Playing self particle: " + ps.name);
		GameObject activePS = Instantiate(ps, pos, Quaternion.identity) as GameObject;
        if(flip)
        {
            activePS.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
        ParticleSystem psys = activePS.GetComponent<ParticleSystem>();
        while (activePS != null && psys.IsAlive())
        {
            yield return null;
        }

        if (activePS != null)
        {
            Destroy(activePS.gameObject);
        }
    }

    public void PlayGemAnimation(PlayerEntity player)
    {
        if (player.isLocalHuman)
        {
            // Passes gems minus magic and magic separately. Example: gems 10 and magic 3 give 7
            // and 3. The gem label is passed in for the animation to use.
            UIHandler.instance.player1Info.gemBookAnim.PlayGemsFromBookAnim(player.gems - player.magic, player.magic, UIHandler.instance.player1Info.gemsLabel);
        }
        else
        {
            UIHandler.instance.player2Info.gemBookAnim.PlayGemsFromBookAnim(player.gems - player.magic, player.magic, UIHandler.instance.player2Info.gemsLabel);
        }
    }

    public void CancelGemAnimation(PlayerEntity player)
    {
        if (player.isLocalHuman)
        {
            // The human's animation is cancelled on player1Info and anyone else's on player2Info.
            UIHandler.instance.player1Info.gemBookAnim.CancelAnimation();
        }
        else
        {
            UIHandler.instance.player2Info.gemBookAnim.CancelAnimation();
        }
    }

    /// <summary>
    /// Plays the opening draw for five hand slots, passing the draw order i + 1 (1 to 5).
    /// showRedraw uses StartingDrawCard and then fans the hand out over 2 s; otherwise DrawCard is
    /// used. In speedMode no slot animates, but the fan-out still runs.
    /// </summary>
    public void PlayStartingVisuals(CardInfo[] visualCards, Card[] actualCards, PlayerEntity currPlayer, GameStateManager manager, bool showRedraw)
    {
        float drawWaitTime = 0.0f;
		
		if( showRedraw )
		{			
			for (int i = 0; i < 5; i++)
	        {
				if (!speedMode)
				{
					drawWaitTime = CardHandler.instance.playerHandCards[i].cardEffect.StartingDrawCard(i + 1);
				}
			}
			
			// Tween player cards to fanned out appearance
			CardHandler.instance.FanOutCards(2f, true);
		}
		else
		{
			for (int i = 0; i < 5; i++)
	        {
				if (!speedMode)
				{
					drawWaitTime = CardHandler.instance.playerHandCards[i].cardEffect.DrawCard( i + 1, false, true );
				}
			}
		}
    }

    public void UpdateCardVisualStates(CardInfo[] visualCards, Card[] actualCards, PlayerEntity currPlayer, GameStateManager manager)
    {
        string fSTR = string.Empty;

        for (int i = 0; i < 5; i++)
            if (visualCards[i].freshlyDrawn)
            {
                fSTR += " " + i;
            }

        // go over each visual card and check if  a card has been drawn. if so, update, otherwise, scale down to 0 to hide
        for (int i = 0; i < 5; i++)
        {
            if (actualCards[i] == null || visualCards[i].freshlyDrawn)
            {
                visualCards[i].gameObject.transform.localScale = Vector3.zero;
            }
            else
            {
                UpdateCardVisualState(visualCards[i], actualCards[i], currPlayer, manager);
            }
        }
    }

    private void UpdateCardVisualState(CardInfo visualCard, Card actualCard, PlayerEntity currPlayer, GameStateManager manager)
    {
        // The card back is looked up in CardBackHolder by the index getCardBackground returns, so
        // that index must be within cardBacks.
        visualCard.updateTexture(manager.getMonsterTexture(actualCard), CardBackHolder.instance.cardBacks[manager.getCardBackground(actualCard)]);
        string label = manager.getCardLabels(actualCard, 0);

        // The sacrifice marker set during a discard is turned off whenever the slot shows a card
        // again.
        visualCard.sacrificeSprite.enabled = false;
        visualCard.updateCardLabels(actualCard.name, actualCard.quntity.ToString(), label);

        // The info text is stored first and then formatted from that stored copy.
        visualCard.cardEffect.StoreInfoText();
        visualCard.cardEffect.FormatInfoText();

        // An affordable card shows the normal mana icon and white cost text; an unaffordable one
        // shows the disabled icon and half-transparent black text.
        if (currPlayer.CanAfford(actualCard))
        {
            visualCard.gem.spriteName = "mana_icon";
            visualCard.cost.color = new Color(1f, 1f, 1f, 1f);
            visualCard.cost.effectColor = new Color(0.38f, 0.34f, 0.655f);
        }
        else
        {
            visualCard.gem.spriteName = "mana_iconDisabled";
            visualCard.cost.color = new Color(0f, 0f, 0f, 0.5f);
            visualCard.cost.effectColor = new Color(1f, 1f, 1f);
        }

        // A zoomed-in card is not reset, so refreshing the hand does not snap a card the player is
        // viewing back into place.
        if (!visualCard.cardEffect.IsZoomedIn())
        {
            visualCard.cardEffect.Reset();
        }

        visualCard.cardEffect.RefreshWidgets();
    }

    /// <summary>
    /// Clears every freshlyDrawn flag, so the next UpdateCardVisualStates shows every non-null card
    /// instead of hiding new draws.
    /// </summary>
    public void ResetVisualCardStates()
    {
        Debug.LogError("Reset visual card states!");
        foreach (CardInfo visualCard in CardHandler.instance.playerHandCards)
        {
            visualCard.freshlyDrawn = false;
        }
    }

    public void PlayCannonBallVolley()
    {
        // Always fires the volley from the left anchor at the right player's castle display.
        StartCoroutine(TowerVictoryCannonBallsAnimation(false));
    }

    /// <summary>
    /// On WIN, fireworks play on the left victory anchor; on LOSE, on the right one; other
    /// conditions play none. Outside speedMode there is a 0.7 s gap before the sound and a 3 s hold
    /// before the panel. The last 0.5 s wait runs even in speedMode.
    /// </summary>
    public IEnumerator PlayEndGameVisuals(GameOverConditions GameOverCondition)
    {
        //Cancel the battle banner looks better
        GameMain.instance.banner.CancelBanner();
		
		float waitTime = 3f;

        if (GameOverCondition == GameOverConditions.WIN && LeftCastleParticlePosition != null)
        {
			GameEffectController.Instance.PlayEffect(LeftCastleVictoryParticlePosition.position, EffectId.VictoryFireWorks, null, false, EffectTarget.None);
			
            if (!speedMode)
            {
                yield return new WaitForSeconds(0.7f);
            }
            SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/fireworks_01", SoundManager.SoundType.GUISounds);

            if (!speedMode)
            {
            }
        }
        else if (GameOverCondition == GameOverConditions.LOSE && RightCastleVictoryParticlePosition != null)
        {
			GameEffectController.Instance.PlayEffect(RightCastleVictoryParticlePosition.position, EffectId.VictoryFireWorks, null, false, EffectTarget.None);
			
            if (!speedMode)
            {
                yield return new WaitForSeconds(0.7f);
            }
            SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/fireworks_01", SoundManager.SoundType.GUISounds);

			
            if (!speedMode)
            {
            }
        }

        if (!speedMode)
        {
            yield return new WaitForSeconds(waitTime);
        }

        //Show the win/lose panel
        NewLoadPanel.instance.Show();
		yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// false fires from the left anchor and shrinks player2Info using rightPlayer's values; true
    /// fires from the right and shrinks player1Info using leftPlayer's values. Only the display
    /// changes, since no player field is assigned here.
    /// </summary>
    public IEnumerator TowerVictoryCannonBallsAnimation(bool isRightPlayer)
    {
        Transform anchor = RightCastleParticlePosition;
        PlayerInfo playerHolder = AIHandler.instance.uiHandler.player1Info;
        PlayerEntity playerEntity = AIHandler.instance.leftPlayer;
        if (!isRightPlayer)
        {
            playerHolder = AIHandler.instance.uiHandler.player2Info;
            anchor = LeftCastleParticlePosition;
            playerEntity = AIHandler.instance.rightPlayer;
        }

        yield return new WaitForSeconds(0.01f);

		GameEffectController.Instance.PlayEffect(anchor.position, EffectId.CannonBall_Volley, null, isRightPlayer, EffectTarget.None);

        yield return new WaitForSeconds(1.9f);
        Debug.Log(" info " + playerEntity.tower);

        // Shrinks in steps to 75 %, 50 %, 25 % and 0, with 0.4, 0.3 and 0.2 s gaps. Integer
        // truncation gives tower 40 → 30, 20, 10, 0, and tower 7 → 5, 3, 1, 0.
        playerHolder.updatePositions((int)(playerEntity.tower * 0.75), (int)(playerEntity.wall * 0.75), (int)(playerEntity.magic * 0.75f), true,
            AIHandler.instance.gameState.winCond, false);
        yield return new WaitForSeconds(0.4f);
        playerHolder.updatePositions(playerEntity.tower / 2, playerEntity.wall / 2, playerEntity.magic / 2, true,
            AIHandler.instance.gameState.winCond, false);
        yield return new WaitForSeconds(0.3f);
        playerHolder.updatePositions(playerEntity.tower / 4, playerEntity.wall / 4, playerEntity.magic / 4, true,
            AIHandler.instance.gameState.winCond, false);
        yield return new WaitForSeconds(0.2f);
        playerHolder.updatePositions(0, 0, 0, true, AIHandler.instance.gameState.winCond, false);
        yield return new WaitForSeconds(0.8f);
    }

    public void QueueMagicLevelAnim(PlayerEntity player, int magicChange)
    {
        playerMagicAnimations.Add(player);
        playerMagicChange.Add(magicChange);
    }

    /// <summary>
    /// Plays every queued entry: a positive change plays the level-up book animation and zero or
    /// less plays the level-down one, on the left book for the local human and the right book for
    /// others. Both lists are then cleared together.
    /// </summary>
    private void PlayMagicLevelingAnim()
    {
        for (int i = 0; i < playerMagicAnimations.Count; i++)
        {
            PlayerEntity player = playerMagicAnimations[i];
            int magicChange = playerMagicChange[i];

            if (player.isLocalHuman)
            {
                if (magicChange > 0)
                {
                    GameMain.instance.leftBookAnim.PlayAnim("LevelUp_", 3);
                }
                else
                {
                    GameMain.instance.leftBookLevelDownAnim.PlayAnim("LevelDown_", 3);
                }
            }
            else
            {
                if (magicChange > 0)
                {
                    GameMain.instance.rightBookAnim.PlayAnim("LevelUp_", 3);
                }
                else
                {
                    GameMain.instance.rightBookLevelDownAnim.PlayAnim("LevelDown_", 3);
                }
            }
        }

        playerMagicAnimations.Clear();
        playerMagicChange.Clear();
    }

    public void UpdateRound(int roundNumber)
    {
        // The division happens before the text is joined, and as integers. Example: roundNumber 5
        // shows "Round: 2".
        UIHandler.instance.roundCount.text = "Round: " + roundNumber / 2;
    }

    public void QueueCameraShake()
    {
        shakeQueued = true;
    }

    public void ShakeCamera(float dur = 0.7f)
    {
        // Needs both a live ShakeEffect and a queued shake; the flag is cleared before the shake
        // starts.
        if (ShakeEffect.instance != null && shakeQueued)
        {
            shakeQueued = false;
            ShakeEffect.instance.OnShake(dur);
        }
    }

    public void SwitchBanner(PlayerEntity nextPlayer)
    {
        StartCoroutine(SwitchBannerRoutine(nextPlayer));
    }

    private IEnumerator SwitchBannerRoutine(PlayerEntity nextPlayer)
    {
        // When a banner was cancelled, the new one waits for its out-tween (except in speedMode)
        // so the two don't overlap.
        bool cancelledBanner = GameMain.instance.banner.CancelBanner();

        if (cancelledBanner && !speedMode)
        {
            yield return new WaitForSeconds(GameMain.instance.banner.GetTweenDuration());
        }

        // No turn banner appears for a player whose tower is 0 or less.
        if (nextPlayer.tower > 0)
        {
            ShowNameBanner(nextPlayer);
        }
    }

    private void ShowNameBanner(PlayerEntity player)
    {
        if (player != null && player.playerId != null)
        {
            // The id is compared ignoring case, so "Human" also shows "YOUR TURN"; any other id
            // shows "<id>'S TURN". The side is 0 for the local human and 1 otherwise.
            if (player.playerId.ToLower() == "human")
            {
                GameMain.instance.banner.ShowName("YOUR TURN", player.isLocalHuman ? 0 : 1);
            }
            else
            {
                GameMain.instance.banner.ShowName(player.playerId + "'S TURN", player.isLocalHuman ? 0 : 1);
            }
        }
    }

    public void UpdateDebugAiInfo(PlayerEntity ai)
    {
        // AI debug info updates only when practice settings exist with showAiDebug on and an
        // AIDebugVisuals instance is present.
        if (PracticeMatchSettings.instance != null && PracticeMatchSettings.instance.showAiDebug && AIDebugVisuals.instance != null)
        {
            AIDebugVisuals.instance.UpdateInfo(ai.playerDeck);
        }
    }
}
