/*
 * A static card catalogue. GetCards deserializes a Card array from an XML text asset in Resources
 * on first use and caches it, and all name lookups and list conversions read that cache.
 * SetupRarityLists must run before GetRandomCard: it splits the cards into four rarity lists and
 * sets the default chances, which SetRarityChances can later replace. Dust helpers give a fixed
 * sell price per rarity and a buy price that is a negative multiple of it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class CardUtil{

	private static Card[] cards;
	public static List<Card> commonInfo;
	public static List<Card> uncommonInfo;
	public static List<Card> rareInfo;
	public static List<Card> epicInfo;

	public static float[] currentRarityChances;

	public static Card[] GetCards()
	{
		// A null or empty cache triggers a reload, so an empty XML result is read again on the
		// next call.
		if(cards == null || cards.Length == 0)
		{
			String path = "Cards/Cards";
			TextAsset data = (TextAsset)Resources.Load(path);
			cards = CardUtil.XMLDeserialize(data.text);
		}
		
		return cards;
	}

	public static Card GetCardForName(string cardName)
	{
		// Calling GetCards in the loop condition fills the cache before cards[i] is read. The
		// first card with that name is returned, and null when there is none.
		for(int i = 0; i < GetCards().Length;i++)
		{
			if(cards[i].name == cardName) {return cards[i];}
		}
		return null;
	}

	public static string[] GetCardNamesInList(List<Card> cardList)
	{
		List<string> holder = new List<string>();
		for(int i =0; i < cardList.Count; i++)
		{
			holder.Add(cardList[i].name);
		}
		return holder.ToArray();
	}

	/// <summary>
	/// Names with no matching card are skipped, and repeated names produce repeated cards. A null
	/// list yields the first five catalogue cards.
	/// </summary>
	public static List<Card> CreateCardListFromNames(string[] nameList)
	{
		Card[] cards = GetCards();
		List<Card> holder = new List<Card>();
		if(nameList!=null){
			for(int i = 0; i < nameList.Length; i++)
			{
				for(int j = 0; j < cards.Length; j++)
				{
					if(nameList[i] == cards[j].name)
					{
						holder.Add(cards[j]);
						break;
					}
				}
			}
		}
		else
		{
			for(int i = 0; i < 5; i++)
			{
				holder.Add(cards[i]);
			}
		}
		return holder;
	}

	static Card[] XMLDeserialize(string data)
	{
		XmlSerializer s = new XmlSerializer(typeof(Card[]));
		StringReader reader = new StringReader(data);
		object voneblip = s.Deserialize(reader);
		Card[] piggy = (Card[])voneblip;
		
		return piggy;
	}

	public static void SetupRarityLists()
	{
		Card[] cards = GetCards();
		commonInfo = new List<Card>();
		uncommonInfo = new List<Card>();
		rareInfo = new List<Card>();
		epicInfo = new List<Card>();
		
		for(int i = 0; i < cards.Length;i++)
		{
			if(cards[i].cardRarity ==  CardRarity.Common)
			{commonInfo.Add(cards[i]);}
			if(cards[i].cardRarity == CardRarity.Uncommon)
			{uncommonInfo.Add(cards[i]);}
			if(cards[i].cardRarity == CardRarity.Rare)
			{rareInfo.Add(cards[i]);}
			if(cards[i].cardRarity == CardRarity.Epic)
			{epicInfo.Add(cards[i]);}
		}

		currentRarityChances = GameConstants.awardChancesBasic;
	}

	public static void SetRarityChances(float[] rarityChances)
	{
		currentRarityChances = rarityChances;
	}

	public static Card GetRandomCard(CardRarity rarity = CardRarity.Invalid)
	{
		Card holder = null;
		if(rarity == CardRarity.Invalid)
		{
			// The chances are cumulative and tested from the rarest first. With [3]=0.05, [2]=0.2
			// and [1]=0.5, r=0.03 gives Epic, 0.15 gives Rare, 0.4 gives Uncommon and 0.7 gives
			// Common.
			float r = UnityEngine.Random.Range(0f, 1f);
			if(r <= currentRarityChances[3]){ holder = GetRandomCard(CardRarity.Epic); }
			else if(r <= currentRarityChances[2]){ holder = GetRandomCard(CardRarity.Rare); }
			else if(r <= currentRarityChances[1]){ holder = GetRandomCard(CardRarity.Uncommon); }
			else{ holder = GetRandomCard(CardRarity.Common); }
	
		} 
		else
		{
			if(rarity == CardRarity.Common)
			{
				// The integer Range excludes its maximum, so the index is always within the list.
				// An empty list gives index 0, which is out of range.
				holder = commonInfo[UnityEngine.Random.Range(0,commonInfo.Count)];
			}
			else if(rarity == CardRarity.Uncommon)
			{
				holder = uncommonInfo[UnityEngine.Random.Range(0,uncommonInfo.Count)];
			}
			else if(rarity == CardRarity.Rare)
			{
				holder = rareInfo[UnityEngine.Random.Range(0,rareInfo.Count)];
			}
			else if(rarity == CardRarity.Epic)
			{
				holder = epicInfo[UnityEngine.Random.Range(0,epicInfo.Count)];
			}
		}
		return holder;
	}

	public static int GetDustSellValue(string cardName)
	{
		// The name must exist in the catalogue. An unknown name gives a null card here.
		Card card = GetCardForName(cardName);
		return GetDustSellValue(card.cardRarity);
	}
	
	public static int GetDustSellValue(CardRarity rarity)
	{
		if (rarity == CardRarity.Common){
			return 5;
		}
		if (rarity == CardRarity.Uncommon){
			return 25;
		}
		if (rarity == CardRarity.Rare){
			return 100;
		}
		if (rarity == CardRarity.Epic) {
			return 300;
		}
		return 0;
	}

	/// <summary>
	/// The cost is a negative multiple of the sell value: Common -25, Uncommon -100, Rare -300,
	/// Epic -600.
	/// </summary>
	public static int GetDustBuyValue(CardRarity rarity)
	{
		if (rarity == CardRarity.Common){
			return -(GetDustSellValue(rarity) *5);
		}
		if (rarity == CardRarity.Uncommon){
			return -(GetDustSellValue(rarity) * 4);
		}
		if (rarity == CardRarity.Rare){
			return -(GetDustSellValue(rarity) * 3);
		}
		if (rarity == CardRarity.Epic) {
			return -(GetDustSellValue(rarity) * 2);
		}
		return 0;
	}
	
}
