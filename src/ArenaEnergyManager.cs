/*
 * Keeps arena energy that refills over real time, measured by the NTP clock from FetchTime.
 * Current energy, maximum and last fill time are stored in KeychainPrefs, so refilling continues
 * across sessions. Start restores these values and catches up once, then Update calls
 * CalculateEnergy every frame. Every write through CurrentEnergy is clamped and saved.
 */
using System;
using System.Timers;
using UnityEngine;

public class ArenaEnergyManager : MonoBehaviour
{
		private float LastTime = 0;

		private float currentEnergy;

		public float totalEarnedEnergy;
		public float totalRegeneratedEnergy;
		public float totalSpentEnergy;

		private DateTime lastFillTime = DateTime.MinValue;

		public static ArenaEnergyManager instance;

		public void Awake ()
		{
			instance = this;
		}
		public bool HasFullEnergy ()
		{

			// Exact comparison works after a refill because the setter stores MaxEnergy itself
			// when it clamps.
			return currentEnergy == MaxEnergy;

		}

		public void AddEnergy (float energyNum)
		{
			CurrentEnergy += energyNum;
		}

		public void ResetEnergy ()
		{
			// This adds the stored maximum instead of assigning it; the setter's cap then makes
			// the result the maximum.
			CurrentEnergy += KeychainPrefs.GetInt (DataKeys.ARENA_MAXENERGY_KEY);
		}
		public void IncreaseMaxEnergy ()
		{
			KeychainPrefs.SetInt (DataKeys.ARENA_MAXENERGY_KEY, (int)(MaxEnergy + 1));
		}
		public void SetEnergyToMax ()
		{
			CurrentEnergy += KeychainPrefs.GetInt (DataKeys.ARENA_MAXENERGY_KEY, SinglePlayerConstants.energyMax);
		}

		/// <summary>
		/// Clamps to the range 0 to MaxEnergy and saves on every write; with max 10 and current 8,
		/// adding 5 stores 10.
		/// </summary>
		public float CurrentEnergy {
				get {
						return currentEnergy;
				}
				set {

						if (value < 0) {
								currentEnergy = 0;
						} else if (value > MaxEnergy) {
								currentEnergy = MaxEnergy;
						} else {
								currentEnergy = value;
						}

						KeychainPrefs.SetFloat (DataKeys.ARENA_CURENERGY_KEY, currentEnergy);
				}
		
		}

		public float MaxEnergy {
				get {
						return KeychainPrefs.GetInt (DataKeys.ARENA_MAXENERGY_KEY);
				}
		
		}

		public float RefillTime {
				get {
						return GameConstants.arenaEnergyRefillRate;
				}
		
		}

		public float FillRate {
				get {

						// Energy per second: with max 10 and a RefillTime of 600 seconds, one unit
						// regenerates every 60 seconds.
						return MaxEnergy / RefillTime;
						
	
				}

		}

		public DateTime LastFillTime {

				get { return lastFillTime; }
				set {
						lastFillTime = value;
						KeychainPrefs.SetString (DataKeys.ARENA_LASTFILLTIME_KEY, lastFillTime.ToString ());
				}
		}

		public void SetLastFillTimeToNow ()
		{
				lastFillTime = DateTime.Now;
		}


		// Use this for initialization
		public void Start ()
		{

				if (!KeychainPrefs.HasKey (DataKeys.ARENA_MAXENERGY_KEY)) {
						KeychainPrefs.SetInt (DataKeys.ARENA_MAXENERGY_KEY, GameConstants.arenaMaxEnergy);
				}

				if (KeychainPrefs.HasKey (DataKeys.ARENA_LASTFILLTIME_KEY)) {
			
						// An unreadable saved time falls back to MinValue, so the next Update or
						// CalculateEnergy fetches a fresh time instead of refilling.
						if (!DateTime.TryParse (KeychainPrefs.GetString (DataKeys.ARENA_LASTFILLTIME_KEY),out lastFillTime)) {
								lastFillTime = DateTime.MinValue;
						}
				}		else {
						lastFillTime = DateTime.MinValue;
				}

				if (KeychainPrefs.HasKey (DataKeys.ARENA_CURENERGY_KEY)) {
						// Reading straight into the field means the saved value is neither
						// re-clamped nor re-saved.
						currentEnergy = KeychainPrefs.GetFloat (DataKeys.ARENA_CURENERGY_KEY);
				} else {
						CurrentEnergy = MaxEnergy;
				}

				CalculateEnergy ();

		}
	
		// Update is called once per frame
		public void Update ()
		{

				float differenceTime = Time.realtimeSinceStartup - LastTime;
				LastTime = Time.realtimeSinceStartup;

				if (LastFillTime == DateTime.MinValue) {
						LastFillTime = FetchTime.GetInstance ().GetNtpTime ();
				} else {
						CalculateEnergy ();
				}


		}

		public void CalculateEnergy ()
		{
		
				if (FetchTime.GetInstance () == null) {
						return;
				}

				if (LastFillTime == DateTime.MinValue) {
						LastFillTime = FetchTime.GetInstance ().GetNtpTime ();
				} else {
						if (FetchTime.GetInstance () != null) {

								DateTime now = FetchTime.GetInstance ().GetNtpTime ();

								// MinValue from GetNtpTime is handled as "no time available yet",
								// so nothing is added.
								if (now.Equals (DateTime.MinValue)) {
										return;
								}
									
								TimeSpan delta = now.Subtract (LastFillTime);

								// Skips when energy is full or less than 0.9 s has passed; small
								// per-frame deltas therefore build up in the span instead of being
								// added piecemeal.
								if (CurrentEnergy >= MaxEnergy || delta.TotalSeconds < 0.9f) {
										return;
								}

								float fillValue = (float)delta.TotalSeconds;
								totalRegeneratedEnergy += fillValue * FillRate;
								CurrentEnergy += fillValue * FillRate;


								// The fill time moves forward only after energy is added, so each
								// elapsed second is counted once.
								LastFillTime = now;

						}
				}


		}

		public void ConsumeEnergy (float amt)
		{
				totalSpentEnergy += amt;

				CurrentEnergy -= amt;
		}

		public int MinutesToFill ()
		{
				float temp = RefillTime / 60;

				// now take that percentage off
				temp *= (1 - CurrentEnergy / MaxEnergy);
				// can't fill 0.25 of a minute, so round
				return Mathf.CeilToInt (temp);
		}

		public int SecondsToFill ()
		{
				float temp = RefillTime;
				 
				// The missing fraction times the full refill time: refill 600, current 5 and max
				// 10 give 300 seconds, and MinutesToFill gives 5.
				temp *= (1 - CurrentEnergy / MaxEnergy);
				return Mathf.CeilToInt (temp); 
		}

		public string GetTimeRemainingWordString ()
		{

				int seconds = SecondsToFill ();
				int minutes = seconds / 60;
		
				if (minutes == 0 && seconds == 0) {
						return "MAX";
						
				}
				
				seconds %= 60;
				// Minutes wrap at the per-unit refill time in minutes, rounded up. With refill
				// 3000 and max 10 that is 5, so 450 seconds left reads "2 mins and 30 seconds".
				minutes %= Mathf.CeilToInt (RefillTime / MaxEnergy / 60);

				string ret = string.Empty;
				if (minutes > 0)
						ret += minutes.ToString () + " mins and ";

				ret = ret + seconds.ToString () + " seconds";

				return ret;
		}
}
