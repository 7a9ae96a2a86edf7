/*
 * Equipable item holding one game mode's run tuning. Every getter returns the value parsed into
 * FetchPrices.gameModeDetails for myGameMode when that mode is present there, and otherwise the
 * value set on this component. The static table is refilled whenever FetchPrices parses a file
 * with a GameModes section, so the same getter can return different numbers before and after a
 * price file loads.
 */
using UnityEngine;

public class GameModeItem : EquipableItem
{
	/// <summary>
	/// FetchPrices finds each mode's settings by these member names, so renaming a member breaks
	/// the lookup of its cloud values.
	/// </summary>
	public enum GameMode
	{
		Normal,
		Hard,
		Insane,
		Experienced
	}
	public GameMode myGameMode;
	
    /// <summary>
    /// Fallback values used only while FetchPrices has no entry for myGameMode.
    /// </summary>
    public int startDistance;
    public float multiplier;
    public float startSpeed;
    public float speedIncrease;
    public float speedMax;
    public float stumbleReduction;
    public float stumbleRecovery;
    public int yardMin;
    public int yardMax;
    public int roofMin;
    public int roofMax;
    public int carMin;
    public int carMax;
    public int trenchMin;
    public int trenchMax;
	
	public override StoreManager.EquipType equipType()
	{
		return StoreManager.EquipType.GameMode;
	}
	
	/// <summary>
	/// A loaded entry wins even for keys the file lacked: if the Normal object had no
	/// startDistance, this returns 1, the ParseJsonInt default, not the field.
	/// </summary>
	public int GetStartDistance()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].startDistance;
		}
	    return startDistance;
	}
	
	public float GetMultiplier()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].multiplier;
		}
	    return multiplier;
	}
	
	public float GetStartSpeed()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].startSpeed;
		}
	    return startSpeed;
	}
	
	public float GetSpeedIncrease()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].speedIncrease;
		}
	    return speedIncrease;
	}
	
	/// <summary>
	/// Likewise, a missing speedMax in the file's mode object makes this return -1,
	/// ParseJsonFloat's default.
	/// </summary>
	public float GetSpeedMax()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].speedMax;
		}
	    return speedMax;
	}
	
	public float GetStumbleReduction()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].stumbleReduction;
		}
	    return stumbleReduction;
	}
	public float GetStumbleRecovery()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].stumbleRecovery;
		}
	    return stumbleRecovery;
	}

	public int GetYardMin()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].yardMin;
		}
	    return yardMin;
	}
	
	public int GetYardMax()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].yardMax;
		}
	    return yardMax;
	}
	
	public int GetRoofMin()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].roofMin;
		}
	    return roofMin;
	}
	
	public int GetRoofMax()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].roofMax;
		}
	    return roofMax;
	}
	public int GetCarMin()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].carMin;
		}
	    return carMin;
	}
	
	public int GetCarMax()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].carMax;
		}
	    return carMax;
	}
	public int GetTrenchMin()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].trenchMin;
		}
	    return trenchMin;
	}
	
	public int GetTrenchMax()
	{
		if(FetchPrices.gameModeDetails.ContainsKey(myGameMode)) 
		{
			return FetchPrices.gameModeDetails[myGameMode].trenchMax;
		}
	    return trenchMax;
	}

}
