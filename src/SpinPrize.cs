/*
 * Base for spin prizes. Award records a per-prize count and a total-spin count, logs the prize,
 * then hands off to the subclass. Unavailable is true when available is false or the subclass says
 * so, and CompareTo orders prizes by sortOrder.
 */
using UnityEngine;
using System;

abstract public class SpinPrize : MonoBehaviour, IComparable< SpinPrize>
{
	public int symbolCountRequrement = 3;
	public int weight = 20;
	public string prizeTag;
	public bool featured;
	public bool available;
	public string description;
	public ReelSymbol reelSymbol;
	public SpinPrizeCharacteristic prizeCharacteristic;
	public int valueLevel;
	public int sortOrder;

	public void Start()
	{
	}
	
	public void Award()
	{
		// The count is stored under "SpinPrize." plus prizeTag, so prizes that share a tag share
		// one count.
		int tally = KeychainPrefs.GetInt(PrefsKey(), 0);
		tally++;
		
		SpinnerManager.GetInstance.totalSpins++;
		
		KeychainPrefs.SetInt(PrefsKey(), tally);
		
		StatsTracking.logEvent("Spin Prize", "Prize Name", prizeTag);
		StatsTracking.CommitLogTransaction();
		
		SpecificallyAward();
	}
	
	abstract public void SpecificallyAward();
	
	public string PrefsKey()
	{
		return "SpinPrize." + prizeTag;
	}
	
	public bool Unavailable()
	{
		if (!available)
		{
			return true;
		}
		return SpecificallyUnavailable();
	}
	
	abstract public bool SpecificallyUnavailable();
	
	public int CompareTo(SpinPrize obj)
	{
		return this.sortOrder.CompareTo(obj.sortOrder);
	}
}
