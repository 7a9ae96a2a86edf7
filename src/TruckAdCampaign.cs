/*
 * Holds one truck-ad campaign parsed from a JSON-style dictionary and paces its interstitials with
 * counters in PlayerPrefs. FromJSONDictionary keeps only values of the expected types and returns
 * null unless Validate accepts the result. The counters for trucks passed, interstitial show
 * count, last show time and next interstitial index are stored under keys prefixed with uniqueId,
 * so campaigns with different ids keep separate counts. Callers add trucks through
 * UpdateTrucksPassed, test CanShowInterstitial, take an ad from GetInterstitialToShow, then call
 * ShowedInterstitialAd to reset trucks passed, raise the count and stamp the time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TruckAdCampaign
{
	/// <summary>
	/// When isPriority is absent or not a bool, the field keeps its default, Backfill, the first
	/// value. Only Priority campaigns are paced and require interstitials.
	/// </summary>
	public enum CampaignType
	{
		Backfill,
		Priority,
	}
	
	public CampaignType campaignType;
	public string uniqueId;
	
	public List<string> truckAds;
	// Only necessary for priority
	public List<string> interstitialAds;
	/// <summary>
	/// A value of zero or less disables the show cap in CheckPriorityRestraints.
	/// </summary>
	public int interstitialMaxShows;
	public int truckAdsBeforeInterstitial;
	public bool enabled = true;
	
	// only needed for priority
	public float interstitialInterval = 1;
	public string interstitialURL;
	
	/// <summary>
	/// These subkeys are combined with uniqueId by GetKey.
	/// </summary>
	private const string LastInterstitialShowKey = "LastInterstitial";
	private const string InterstitialShowCountKey = "ShowCount";
	private const string LastInterstitialAdKey = "LastInterstitialAd";
	private const string TrucksPassedKey = "TrucksPassed";
	
	/// <summary>
	/// Instances can only be created through FromJSONDictionary.
	/// </summary>
	private TruckAdCampaign()
	{
	}
	
	public static TruckAdCampaign FromJSONDictionary( Dictionary<string,object> jsonDict )
	{
		if( jsonDict == null )
		{
			return null;
		}
		
		TruckAdCampaign ret = new TruckAdCampaign();
		object obj;
		// A missing or wrongly typed value is skipped silently, and the field keeps its default.
		if( jsonDict.TryGetValue( "isPriority", out obj ) &&
		    obj is bool )
		{
			ret.campaignType = (bool)obj ? CampaignType.Priority : CampaignType.Backfill;
		}
		if( jsonDict.TryGetValue( "enabled", out obj ) &&
		   obj is bool )
		{
			ret.enabled = (bool)obj;
		}
		if( jsonDict.TryGetValue( "uniqueId", out obj ) &&
		   obj is string )
		{
			ret.uniqueId = (string)obj;
		}
		
		if( jsonDict.TryGetValue( "truckAds", out obj ) &&
		    obj is List<object> )
		{
			ret.truckAds = new List<string>();
			foreach( object o in (List<object>)obj )
			{
				if( o is string )
				{
					ret.truckAds.Add( (string)o );
				}
			}
		}
		
		if( jsonDict.TryGetValue( "interstitialAds", out obj ) &&
		    obj is List<object> )
		{
			ret.interstitialAds = new List<string>();
			foreach( object o in (List<object>)obj )
			{
				if( o is string )
				{
					ret.interstitialAds.Add( (string)o );
				}
			}
		}

		if( jsonDict.TryGetValue( "interstitialInterval", out obj ) )
		{
			// Any other numeric type, such as int, is ignored and the default of 1 is kept.
			if( obj is double || obj is float || obj is long )
			{
				ret.interstitialInterval = (float)NumberConverter.Convert( obj, typeof(float) );
			}
		}
		
		if( jsonDict.TryGetValue( "interstitialMaxShows", out obj ) )
		{
			if( obj is long || obj is int )
			{
				ret.interstitialMaxShows = (int)NumberConverter.Convert( obj, typeof(int) );
			}
		}
		
		if( jsonDict.TryGetValue( "truckAdsBeforeInterstitial", out obj ) )
		{
			if( obj is long || obj is int )
			{
				ret.truckAdsBeforeInterstitial = (int)NumberConverter.Convert( obj, typeof(int) );
			}
		}
		
		if( jsonDict.TryGetValue( "interstitialURL", out obj ) &&
		   obj is string )
		{
			ret.interstitialURL = (string)obj;
		}
		
		// Returns null, not a partially filled object, when validation fails.
		return Validate( ret ) ? ret : null;
	}
	
	/// <summary>
	/// Requires a non-empty uniqueId and at least one truck ad. Priority campaigns also need
	/// interstitial ads and an interstitial URL.
	/// </summary>
	private static bool Validate( TruckAdCampaign campaign )
	{
		if( string.IsNullOrEmpty( campaign.uniqueId ) )
		{
			return false;
		}
		if( campaign.truckAds == null || campaign.truckAds.Count == 0 )
		{
			return false;
		}
		if( campaign.campaignType == CampaignType.Priority )
		{
			if( campaign.truckAds == null || campaign.truckAds.Count == 0 )
			{
				return false;
			}
			
			if( campaign.interstitialAds == null || campaign.interstitialAds.Count == 0 )
			{
				return false;
			}
			
			if( string.IsNullOrEmpty( campaign.interstitialURL ) )
			{
				return false;
			}
		}
		
		return true;
	}
	
	private string GetKey( string subKey )
	{
		// For example, uniqueId "abc" with "ShowCount" gives "TruckAdCampaign_abc_ShowCount".
		return "TruckAdCampaign_"+uniqueId+"_"+subKey;
	}
	
	private bool HasKey( string key )
	{
		return PlayerPrefs.HasKey( GetKey( key ) );
	}
	
	private int GetInt( string key, int defaultValue )
	{
		return PlayerPrefs.GetInt( GetKey( key ), defaultValue );
	}
	
	private float GetFloat( string key, float defaultValue )
	{
		return PlayerPrefs.GetFloat( GetKey( key ), defaultValue );
	}
	
	private void SetInt( string key, int value )
	{
		PlayerPrefs.SetInt( GetKey( key ), value );
	}
	
	private void SetFloat( string key, float value )
	{
		PlayerPrefs.SetFloat( GetKey( key ), value );
	}
	
	public bool CanShowTruckAds()
	{
		if( !enabled )
		{
			return false;
		}
		
		if( campaignType == CampaignType.Priority &&
		    !CheckPriorityRestraints() )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Blocks while the last show is within interstitialInterval seconds. Mathf.Abs also blocks a
	/// clock that has moved backwards by less than the interval. With an interval of 60 and a last
	/// show 30 seconds ago, it returns false.
	/// </summary>
	private bool CheckPriorityRestraints()
	{
		if( HasKey( LastInterstitialShowKey ) )
		{
			int curTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			int last = GetInt( LastInterstitialShowKey, 0 );
			if( Mathf.Abs( curTime - last ) < interstitialInterval )
			{
				return false;
			}
		}
		
		// Before the first show, the count key is absent and the cap is not checked.
		if( HasKey( InterstitialShowCountKey ) &&
		    interstitialMaxShows > 0 )
		{
			int count = GetInt( InterstitialShowCountKey, 0 );
			
			if( count >= interstitialMaxShows )
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// A value of zero only reads the stored total. Otherwise the total is increased and saved, so
	/// 3 stored plus 2 passed stores and returns 5.
	/// </summary>
	public int UpdateTrucksPassed( int passed )
	{
		if( passed == 0 )
		{
			return GetInt( TrucksPassedKey, 0 );
		}
		int current = GetInt( TrucksPassedKey, 0 );
		current += passed;
		SetInt( TrucksPassedKey, current );
		return current;
	}
	
	public void ResetTrucksPassed( )
	{
		SetInt( TrucksPassedKey, 0 );
	}
	
	/// <summary>
	/// Requires a Priority campaign, enough trucks passed, and the enable flag and pacing checks in
	/// CanShowTruckAds.
	/// </summary>
	public bool CanShowInterstitial()
	{
		return campaignType == CampaignType.Priority &&
			GetInt( TrucksPassedKey, 0 ) >= truckAdsBeforeInterstitial &&
				CanShowTruckAds();
	}
	
	/// <summary>
	/// Rotates through the interstitials. With 2 ads, calls return ads[0], then ads[1], then the
	/// stored 2 is out of range and wraps to ads[0]. A validated Priority campaign always has at
	/// least one ad.
	/// </summary>
	public string GetInterstitialToShow()
	{
		int index = GetInt( LastInterstitialAdKey, 0 );
		
		if( index < 0 || index >= interstitialAds.Count )
		{
			index = 0;
		}
		
		SetInt( LastInterstitialAdKey, index+1 );
		
		return interstitialAds[index];
	}
	
	/// <summary>
	/// Builds the analytics parameters for a click, with the current truck count and the campaign
	/// id as its tag.
	/// </summary>
	public Dictionary<string,string> ClickFlurryParams()
	{
		Dictionary<string,string> ret = new Dictionary<string,string>();
		ret["click"] = "true";
		ret["trucks"] = GetInt( TrucksPassedKey, 0 ).ToString();
		ret["tag"] = uniqueId;
		return ret;
	}
	
	/// <summary>
	/// The same parameters as the click case, but with click set to false.
	/// </summary>
	public Dictionary<string,string> DismissFlurryParams()
	{
		Dictionary<string,string> ret = new Dictionary<string,string>();
		ret["click"] = "false";
		ret["trucks"] = GetInt( TrucksPassedKey, 0 ).ToString();
		ret["tag"] = uniqueId;
		return ret;
	}
	
	public void ShowedInterstitialAd()
	{
		SetInt( TrucksPassedKey, 0 );
		SetInt( InterstitialShowCountKey, GetInt( InterstitialShowCountKey, 0 )+1 );
		// Stores the show time as whole Unix seconds, matching what CheckPriorityRestraints reads
		// back.
		SetInt( LastInterstitialShowKey, (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds );
		KeychainPrefs.Save( false );
	}
}
