/*
 * Builds card packs as Card arrays for three pack types and exposes the most recently awakened
 * component through the static Instance. Start has CardUtil set up its rarity lists once. Each
 * GeneratePack call then sets CardUtil's rarity chances for the pack, draws every slot through
 * CardUtil.GetRandomCard, and logs each card's rarity and name before returning the array.
 */
using UnityEngine;

public class CardPackGenerator : MonoBehaviour
{
    public enum PackType
    {
        BasicPack_4,
        RarePack_4,
        AwardCard_1
    }

    public static CardPackGenerator Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        CardUtil.SetupRarityLists();
    }

    public Card[] GeneratePack(PackType type)
    {
        Card[] returnPack = null;

        if (type == PackType.BasicPack_4)
        {
            // The chances are set before any draw so every slot in this pack is drawn with the
            // basic table. Every branch sets its own table first rather than relying on whatever
            // an earlier call left.
            CardUtil.SetRarityChances(GameConstants.awardChancesBasic);
            returnPack = new Card[4];
            returnPack[0] = CardUtil.GetRandomCard(CardRarity.Invalid);
            returnPack[1] = CardUtil.GetRandomCard(CardRarity.Invalid);
            returnPack[2] = CardUtil.GetRandomCard(CardRarity.Invalid);
            returnPack[3] = CardUtil.GetRandomCard(CardRarity.Common);

            Debug.Log("Basic Pack Generated!");
        }
        else if (type == PackType.RarePack_4)
        {
            CardUtil.SetRarityChances(GameConstants.awardChancesRare);
            returnPack = new Card[4];
            returnPack[0] = CardUtil.GetRandomCard(CardRarity.Invalid);
            returnPack[1] = CardUtil.GetRandomCard(CardRarity.Invalid);
            returnPack[2] = CardUtil.GetRandomCard(CardRarity.Invalid);
            returnPack[3] = CardUtil.GetRandomCard(CardRarity.Rare);

            Debug.Log("Rare Pack Generated!");
        }
        else if (type == PackType.AwardCard_1)
        {
            CardUtil.SetRarityChances(GameConstants.awardChancesBasic);
            returnPack = new Card[1];
            returnPack[0] = CardUtil.GetRandomCard(CardRarity.Invalid);

            Debug.Log("Single Card Generated");
        }

        for (int i = 0; i < returnPack.Length; i++)
        {
            Debug.Log(returnPack[i].cardRarity + " : " + returnPack[i].name);
        }

        return returnPack;
    }
}
