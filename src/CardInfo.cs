/*
 * Holds references to one card's UI widgets; its methods set the text, the monster and rarity
 * textures, and the gem sprite.
 */
using UnityEngine;

public class CardInfo : MonoBehaviour {

    internal const int maxLabelSize = 95;

    public GameObject cardObject;
    public UILabel label;
    public UILabel name;
    public UILabel cost;
    public UITexture monsterImage;
    public UITexture cardRarity;
    public UISprite cardBack;
    public UISprite sacrificeSprite;
    public UISprite gem;

    public CardEffect cardEffect;

    public bool freshlyDrawn = false;

    public void updateCardLabels(string cardName, string cardCost, string cardDescription)
    {
        label.text = cardDescription;
        name.text = cardName;
        cost.text = cardCost;
    }
    public void updateTexture(Texture2D MonsterImage, Texture2D Background)
    {
        monsterImage.mainTexture = MonsterImage;
        cardRarity.mainTexture = Background;
    }

    /// <summary>
    /// Sets the text first and the textures second; SetAICard in CardHandler calls this after
    /// resetting the card's effect.
    /// </summary>
    public void SetupCard(string cardName, string cardCost, string cardDesc, Texture2D cardImage, Texture2D background)
    {
        updateCardLabels(cardName, cardCost, cardDesc);
        updateTexture(cardImage, background);
    }

    /// <summary>
    /// A true value switches the gem to its disabled mana sprite. The default of false restores the
    /// normal icon.
    /// </summary>
    public void GreyOutGem(bool greyOut = false)
    {
        if(greyOut)
        {
            gem.spriteName = "mana_iconDisabled";
        }
        else
        {
            gem.spriteName = "mana_icon";
        }
    }
}
