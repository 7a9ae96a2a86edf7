/*
 * Static hooks named after engagement events such as buying packs, forging cards or finishing
 * matches. Every method body is empty.
 */
using UnityEngine;

public static class SessionMEvents
{
	
	
	public static void DailyEvent()
	{
	}
	
	
	public static void BuyPack()
	{
	}
	
	
	public static void CompleteArenaMatch()
	{
	}
	
	
	public static void ForgeCard()
	{
	}
	
	
	public static void SalvageCard()
	{
	}
	
	
	public static void ChallengeFriend()
	{
	}
	
	
	public static void FacebookFriendMatch()
	{
	}
	
	
	public static void CollectRareCard()
	{
	}
	
	
	public static void EditDeck()
	{
	}
	
	
	public static void CompleteAdventureMatch()
	{
	}
	
	
	public static void WinAdventureMatch()
	{
	}
	
	
	public static void WinArenaMatch()
	{
	}
}
