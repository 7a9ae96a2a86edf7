/*
 * Drives one player's HUD panel: labels for magic, gems, tower, wall, name and remaining cards,
 * plus a TowerDisplay prefab loaded from Resources under towerPosition. NewVisualsCoordinator
 * pushes new values in. Resource changes go through towerDisplay.CheckPlayEffects, whose signed
 * difference chooses sounds, camera shake and the gem-loss effect, and tower, wall and magic
 * changes go to TowerDisplay.
 */
using UnityEngine;

public class PlayerInfo : MonoBehaviour
{
    public UILabel magicLabel;
    public UILabel gemsLabel;
    public UILabel towerLabel;
    public UILabel wallLabel;
    public UILabel playerName;
    public UITexture playerAvatar;
    public UISlicedSprite avatarBackground;
    public UILabel cardsRemaining;

    public int gemsAmount = 0;
    public int magicAmount = 0;
    public int wallAmount = 0;
    public int towerAmount = 0;


    public GemsFromBookAnimation gemBookAnim;

    public TowerDisplay towerDisplay;
    public Transform towerPosition;

    [HideInInspector]
    private static GameStateManager.winConditions winc;

    // Use this for initialization
    void Awake()
    {
        if (cardsRemaining != null)
        {
            // The label starts hidden; UpdateCardsRemaining sets only its text and never shows it.
            cardsRemaining.enabled = false;
        }
    } 

    public void UpdateCardsRemaining(PlayerEntity p)
    {
        if (cardsRemaining != null)
        {
            // Remaining counts deck plus hand, and the total adds discard. Example: 20 in deck, 5
            // in hand and 10 discarded show "25/35 CARDS LEFT".
            cardsRemaining.text = (p.playerDeck.cardsInDeck.Count + p.playerDeck.cardsInHand.Count) + "/" + (p.playerDeck.cardsInDeck.Count + p.playerDeck.cardsInHand.Count + p.playerDeck.cardsInDiscard.Count) + " CARDS LEFT";
        }
    }
    
    public void UpdateName(string name)
    {
        string buffer = name;
        // Names longer than 13 characters are cut to their first 13.
        if (buffer.Length > 13)
        {
            buffer = buffer.Substring(0, 13);
        }
        playerName.text = buffer;
    }

    public void CreateTower(string towerName, bool isEnemyCastle = false)
    {
        if (towerDisplay != null)
        {
            // An existing display is kept when its atlas name equals the requested name; otherwise
            // it is destroyed before a new one is built.
            if (towerName == towerDisplay.currentAtlasName)
            {
                return;
            }
            else
            {
                Destroy(towerDisplay.gameObject);
            }
        }

        // use the enemy variant of the castle
        if (isEnemyCastle)
        {
            towerName += "_Enemy";
        }

        // The prefab path is ResourceKeys.Prefab_Tower plus the name, with "_Enemy" added for the
        // enemy castle. The copy is parented under towerPosition with its local position and scale
        // reset.
        GameObject towerClone = Instantiate(Resources.Load(ResourceKeys.Prefab_Tower + towerName), Vector3.zero, Quaternion.identity) as GameObject;
        towerClone.transform.parent = towerPosition;
        towerClone.transform.localPosition = Vector3.zero;
        towerClone.transform.localScale = Vector3.one;

        towerDisplay = towerClone.GetComponent<TowerDisplay>();
        // The display gets this panel's tower and wall labels so it can write those numbers
        // itself.
        towerDisplay.TowerSizeLabel = towerLabel;
        towerDisplay.WallSizeLabel = wallLabel;
		towerDisplay.SetTowerPlayer(isEnemyCastle);
    }
    
    //Update magic resource
    public void UpdateResourceRegeneration(int magic, bool playEffects = false)
    {
        if (playEffects)
        {
            // A magic loss shows both the lost-text animation and the shared loss particles, and a
            // gain shows the gained particles. The returned difference is negative on a loss and
            // positive on a gain.
            int diff = towerDisplay.CheckPlayEffects(new MenuEffect[] { UIHandler.instance.resourceLostTextAnim, UIHandler.instance.sharedResourceLostParticles },
                UIHandler.instance.sharedResourceGainedParticles, magicLabel, magic, magicLabel.transform.position);

            //Add shake if magic dropped
            if (diff < 0)
            {
                SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/damage", SoundManager.SoundType.GUISounds);
                // The shake is queued and then requested at once, so a magic loss shakes the
                // camera for 0.4 s whenever a ShakeEffect exists.
                NewVisualsCoordinator.instance.QueueCameraShake();
                NewVisualsCoordinator.instance.ShakeCamera(0.4f);
            }

            if (diff > 0)
            {
                SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/bricks up", SoundManager.SoundType.GUISounds);
            }
        }

        magicLabel.text = magic.ToString();
    }

    public void UpdateResources(int gems, bool playEffects = false)
    {
        //see if there is any affect on the tower and if damage was received or awarded
        if (playEffects)
        {
            // Unlike magic, a gem loss passes only the lost-text animation and no loss particles
            // to CheckPlayEffects.
            int diff = towerDisplay.CheckPlayEffects(new MenuEffect[] { UIHandler.instance.resourceLostTextAnim }, UIHandler.instance.sharedResourceGainedParticles, gemsLabel, gems, gemsLabel.transform.position);

            // play gem noise
            if (diff < 0)
            {
                SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/bricks down", SoundManager.SoundType.GUISounds);
            }
			
			if( diff > 0 )
			{
			     SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/bricks up", SoundManager.SoundType.GUISounds);
			}
			
            // animate effects showing gem change
            if (diff < 0)
            {
                // The effect sits 1.5 units closer on Z than the gem label.
                GameEffectController.Instance.PlayEffect(gemsLabel.transform.position + new Vector3(0f, 0f, -1.5f), EffectId.Gem_Loss);
            }
        }
        // While the gems-from-book animation is running, the label keeps its current text.
        if (!gemBookAnim.IsAnimating())
        {
            gemsLabel.text = gems.ToString();  
        }
    }

    //After a battle/spell cast updates player positions for ease
    public void updatePositions(int towerSize, int wallSize, int magicSize, bool playEffects, GameStateManager.winConditions winCond, bool isCurrPlayer = false, bool healOnly = false)
    {
        winc = winCond;
        towerDisplay.UpdateTowerWall(towerSize, wallSize, magicSize, playEffects, winCond, isCurrPlayer, healOnly);
    }
    //After a battle/spell cast updates player positions for ease
    public void SetPositions(int towerSize, int wallSize, bool playEffects, GameStateManager.winConditions winCond)
    {
        winc = winCond;
        // Snaps the tower to a state without effects; playEffects is not used and only
        // winCond.Tower is passed on.
        towerDisplay.SetTowerState(towerSize, wallSize, winCond.Tower);
    }

}
