/*
 * Tracks single-player energy, which is spent on levels and regenerates over time, and keeps the
 * current energy, the maximum and the last fill time in KeychainPrefs. Awake registers the
 * component as the shared Instance. Start restores the last fill time, seeds the maximum and
 * raises it once, then loads or fills current energy, catches up regeneration and hooks local
 * notifications. Each Update calls CalculateEnergy, which adds the seconds elapsed since
 * LastFillTime times FillRate, preferring network time from FetchTime. Every write through
 * CurrentEnergy clamps the value and saves it.
 */
using UnityEngine;
using System;
using System.Collections;

public class SinglePlayerEnergyManager:MonoBehaviour{
	[HideInInspector]
	public static string KEY_CURENERGY = "CastleWars_CurrentEnergy";
	[HideInInspector]
	public static string KEY_MAXENERGY = "CastleWars_MaxEnergy";
	
	string KEY_LASTFILLTIME="CastleWars_LastFillTime";
	
	
	
	//Analytics tracking
	string GAMEPLAY_NAME = "AdvGame";
	float yerdyEnergyCount = 0;
	
	/// <summary>
	/// MinValue means no fill time is known; CalculateEnergy then starts the clock at now instead
	/// of regenerating.
	/// </summary>
	System.DateTime lastFillTime = System.DateTime.MinValue;
	float currentEnergy;
	
	/// <summary>
	/// Session counters raised by EarnEnergy, CalculateEnergy and ConsumeEnergy; they are kept only
	/// in memory.
	/// </summary>
	public float totalEarnedEnergy=0;
	public float totalRegeneratedEnergy=0;
	public float totalSpentEnergy=0;
	
	private static SinglePlayerEnergyManager instance;
	public static SinglePlayerEnergyManager Instance{
		get{
			if(instance == null)
			{
				instance = new SinglePlayerEnergyManager();
			}
			return instance;
		}
	}
	
	public void EarnEnergyFromAdd(int energyAmnt){
		
		Debug.Log("EarnEnergyFromAdd, amount = "+energyAmnt);
		
		// A zero reward returns before the ad event is logged or the dialog is shown.
		if(energyAmnt == 0)
		{
			return;
		}
		
		StatsTracking.logEvent("WatchedVideoAd");
		
		string log = "Reward for completing ad = "+energyAmnt;
		Debug.Log("TelmeTra: "+log);
		
		NewGenericDialog.instance.ShowOk("Energy Earned!", "Congratulations!\n\nYou Earned " + energyAmnt + " ", "Okay", null, false, false, true);
		EarnEnergy(energyAmnt);
	}
	
	
	public bool HasFullEnergy(){
		return (currentEnergy == MaxEnergy);
	}
	
	
	/// <summary>
	/// Analytics gets only the part that fits under the maximum: with 8 of 10 and 5 earned it
	/// reports 2, because AddEnergy clamps the rest away, while totalEarnedEnergy still counts all
	/// 5.
	/// </summary>
	public void EarnEnergy(float energyNum){
		totalEarnedEnergy+=energyNum;
		
		if(currentEnergy + energyNum < MaxEnergy)
		{
			Yerdy.EarnedCurrency("Energy", (int)Mathf.Floor(energyNum));
		}
		else
		{
			Yerdy.EarnedCurrency("Energy", (int)Mathf.Floor(MaxEnergy - currentEnergy));
		}
		AddEnergy(energyNum);
	}
	public void AddEnergy(float energyNum){
		CurrentEnergy+=energyNum;
	}
	public void SetEnergyToMax(){
		CurrentEnergy+=KeychainPrefs.GetInt(KEY_MAXENERGY,SinglePlayerConstants.energyMax);
	}
	public void ResetEnergyToStart(){
		CurrentEnergy+=KeychainPrefs.GetInt(KEY_MAXENERGY,SinglePlayerConstants.energyMax);
	}
	
	/// <summary>
	/// Clamps into 0..MaxEnergy and saves on every write, so a -= that overshoots lands at 0 and a
	/// regeneration overshoot lands at the maximum.
	/// </summary>
	public float CurrentEnergy{
		get{
			return currentEnergy;
		}
		set{
			if(value<0){
				currentEnergy=0;
			}
			else if(value > MaxEnergy){
				currentEnergy=MaxEnergy;
			}
			else{
				currentEnergy=value;
			}
			
			KeychainPrefs.SetFloat(KEY_CURENERGY,currentEnergy);
		}
	}
	
	/// <summary>
	/// Read from storage on each access, so IncreaseMaxEnergy and TweakEnergy take effect at once.
	/// </summary>
	public float MaxEnergy{
		get{
			return KeychainPrefs.GetInt(KEY_MAXENERGY,SinglePlayerConstants.energyMax);
		}
	}
	
	public int GetCurrentMaxEnergy(){
		return (int)MaxEnergy;
	}
	
	public float RefillTime{
		get{
			return SinglePlayerConstants.energyRefillRate;
		}
	}
	public float FillRate{
		get{
			return 1/RefillTime;
		}
	}
	
	public System.DateTime LastFillTime{
		get{
			return lastFillTime;
		}
		// Saved with DateTime.ToString and read back in Start with DateTime.TryParse; a failed
		// parse falls back to MinValue.
		set{
			lastFillTime=value;
			KeychainPrefs.SetString(KEY_LASTFILLTIME,lastFillTime.ToString());
		}
	}
	
	public void SetLastFillTimeToNow(){
		LastFillTime = System.DateTime.Now;
	}
	
	
	#region MonoBehaviour Functions
	
	public void Awake(){
		instance=this;
	}
	
	public void Start(){
		#region Initial LastFill
		if(KeychainPrefs.HasKey(KEY_LASTFILLTIME)){
			if(!System.DateTime.TryParse(KeychainPrefs.GetString(KEY_LASTFILLTIME),out lastFillTime)){
				lastFillTime=System.DateTime.MinValue;
			}
		}
		else{ 
			lastFillTime=System.DateTime.MinValue;
		}
		#endregion
		
			// The maximum must exist before TweakEnergy adds to it, and current energy must be
			// loaded before CalculateEnergy adds regeneration on top.
			if(!KeychainPrefs.HasKey(KEY_MAXENERGY)){
				KeychainPrefs.SetInt(KEY_MAXENERGY,SinglePlayerConstants.energyMax);
			}
			TweakEnergy();
			if(KeychainPrefs.HasKey(KEY_CURENERGY)){
				currentEnergy=KeychainPrefs.GetFloat(KEY_CURENERGY);
			}
			else{
				// With no saved energy the player starts full; assigning through the property also
				// saves the value.
				CurrentEnergy=KeychainPrefs.GetInt(KEY_MAXENERGY);
			}
			CalculateEnergy();
		
		LocalNotificationManagerNew.ScheduleNotificationEvent += ScheduleNotifications;
		LocalNotificationManagerNew.instance.RescheduleNotifications();
	}
	
	/// <summary>
	/// Guarded by the EnergyTweak1 flag, so this runs once per install: it raises the stored
	/// maximum by energyTweakAmount, adds 5 to any saved current energy, and shows the popup only
	/// when FrstPlayed is already set.
	/// </summary>
	private void TweakEnergy () {
		if (!KeychainPrefs.HasKey("EnergyTweak1")) {
			Debug.LogError("Adding energy");
			
			if (KeychainPrefs.HasKey ("FrstPlayed")) {
				StartCoroutine(DelayedEnergyPopup());
			}

			if (KeychainPrefs.HasKey (KEY_CURENERGY)) {
				float energy = KeychainPrefs.GetFloat (KEY_CURENERGY);
				KeychainPrefs.SetFloat (KEY_CURENERGY, energy + 5);
			}
			
			int maxEnergy = KeychainPrefs.GetInt (KEY_MAXENERGY);
			KeychainPrefs.SetInt (KEY_MAXENERGY, maxEnergy + SinglePlayerConstants.energyTweakAmount);

			KeychainPrefs.SetInt ("EnergyTweak1", 1);

			KeychainPrefs.Save(false);
		}
	}

	IEnumerator DelayedEnergyPopup(){
		// Opens the dialog one second after Start rather than during it.
		yield return new WaitForSeconds(1);
		Debug.LogError("Should open popup");
		
		NewGenericDialog.instance.ShowOk("Energy Boost!", "To thank you for playing Mines & Magic, we have increased your maximum energy by 5!", "Ok!", null, false, false, false);
	}
	
	public void OnDestroy()
	{
		LocalNotificationManagerNew.ScheduleNotificationEvent -= ScheduleNotifications;
	}
	
	/// <summary>
	/// Runs through the ScheduleNotificationEvent subscription; schedules a notice for now plus
	/// MinutesToFill, and none when energy is full and the minutes come out as 0.
	/// </summary>
	private void ScheduleNotifications()
	{
		int minutesRequired = MinutesToFill();
		Debug.Log("SinglePlayerEnergyManager - minutes to fill: "+minutesRequired+", current energy: "+currentEnergy);
		if(minutesRequired > 0)
		{
			float time = UtilScript.CurrentUnixTime() + (minutesRequired * 60f);
			string text = "Your energy has been restored, go on an adventure now!";
			
			LocalNotificationManagerNew.instance.ScheduleSomeNotification(time, "Mines & Magic", text, 1);
			Debug.Log("Energy notification added: "+System.DateTime.Now.Add(new System.TimeSpan(0, minutesRequired, 0)).ToString());
		}
	}
	
	public void Update(){
		if(FetchTime.GetInstance() == null)
		{
			return;
		}
		CalculateEnergy();
	}
	#endregion
	
	public void CalculateEnergy(){
		//NEW NTP code
		if(FetchTime.GetInstance() == null)
		{
			return;
		}
		
		// With no known fill time, this call only starts the clock and grants no energy.
		if(lastFillTime == System.DateTime.MinValue)
		{
			if(FetchTime.GetInstance().NtpAvailable())
			{
				LastFillTime = FetchTime.GetInstance().GetNtpTime();
			}
			else
			{
				LastFillTime = System.DateTime.Now;
			}
		}
		else if(FetchTime.GetInstance() != null)
		{
			System.DateTime nowTime = FetchTime.GetInstance().GetNtpTime();
			
			// Both branches run the same catch-up; this one uses the device clock because no
			// network time came back.
			if(nowTime == System.DateTime.MinValue)
			{
				nowTime = System.DateTime.Now;
				
				// Moving the fill time to now while full keeps time spent at the maximum from
				// being credited once energy drops.
				if(CurrentEnergy >= MaxEnergy) lastFillTime = nowTime;
				System.TimeSpan timeSpan = nowTime.Subtract(LastFillTime);
				// Returning on gaps under 0.9 s without moving LastFillTime lets short frame gaps
				// add up into one larger step later.
				if(CurrentEnergy >= MaxEnergy || (timeSpan.TotalSeconds < 0.9f))
				{
					return;
				}
				float totalTime = (float)timeSpan.TotalSeconds;
				
				totalRegeneratedEnergy+=totalTime*FillRate;
				
				// For example, 300 s elapsed at FillRate 1/600 adds 0.5 energy; the setter caps
				// the result at MaxEnergy.
				CurrentEnergy+=totalTime*FillRate;
				LastFillTime=nowTime;
			}
			else
			{
				if(CurrentEnergy >= MaxEnergy) lastFillTime = nowTime;
				System.TimeSpan timeSpan = nowTime.Subtract(LastFillTime);
				if(CurrentEnergy >= MaxEnergy || (timeSpan.TotalSeconds < 0.9f))
				{
					return;
				}
				float totalTime = (float)timeSpan.TotalSeconds;
				
				totalRegeneratedEnergy+=totalTime*FillRate;
				
				CurrentEnergy+=totalTime*FillRate;
				LastFillTime=nowTime;			
			}
		}

	}

	/// <summary>
	/// Raises the stored maximum by 2 without changing current energy.
	/// </summary>
	public void IncreaseMaxEnergy () {
		KeychainPrefs.SetInt (KEY_MAXENERGY, (int)(MaxEnergy + 2));
	}
	
	public void ConsumeEnergy (float amt) {
		totalSpentEnergy+=amt;
		CurrentEnergy-=amt;
		// The equality works because the setter clamps any overspend to exactly 0.
		if(CurrentEnergy == 0) {
			StatsTracking.logEvent("energyDepleted");
		}
		Yerdy.PurchasedItem(GAMEPLAY_NAME, "Energy", (int)Mathf.Floor(amt), false);
	}
	
	/// <summary>
	/// Formats SecondsToFill as m:ss, so 125 s gives "2:05"; "MAX" is returned when nothing is left
	/// to fill.
	/// </summary>
	public string GetTimeRemainingString(){
		int seconds = SecondsToFill();
		int minutes = seconds/60;
		if(minutes == 0 && seconds == 0)
		{
			return "MAX";
		}
		
		seconds%=60;
		
		minutes%=10;
		
		string rVal=minutes.ToString()+":";
		if(seconds<10){
			rVal+="0";
		}
		rVal+=seconds.ToString();
		
		return rVal;
	}
	/// <summary>
	/// Same split in words: 125 s gives "2 mins and 5 seconds" and 40 s gives "40 seconds".
	/// </summary>
	public string GetTimeRemainingWordString(){
		int seconds = SecondsToFill();
		int minutes = seconds/60;
		if(minutes == 0 && seconds == 0)
		{
			return "MAX";
		}
		
		seconds%=60;
		
		minutes%=10;
		
		string rVal=string.Empty;
		
		if(minutes>0){
			rVal+=minutes.ToString()+" mins and ";
		}
		rVal+=seconds.ToString()+" seconds";
		
		return rVal;
	}
	
	/// <summary>
	/// For 3700 s this builds "1 Hrs 1 Mins 40 Sec ", and for full energy an empty string, since
	/// each unit is added only when above zero.
	/// </summary>
	public string GetTimeUntilFullEnergyRecharge () {
		float seconds = SecondsToFill();
		float minutes = seconds/60;
		float hours = minutes/60;
		if(minutes > 0){
			minutes = Mathf.Floor(minutes);
			seconds -= minutes*60;
		}
		
		if(hours > 0){
			hours = Mathf.Floor(hours);
			minutes -= hours*60;
		}
		
		string s = string.Empty;
		if(hours > 0) {
			s += (int)hours + " Hrs ";
		}
		if(minutes > 0) {
			s += (int)minutes + " Mins ";
		}
		if(seconds > 0) {
			s += (int)seconds + " Sec ";
		}
		
		return s;
	}
	
	/// <summary>
	/// Full refill time times the missing fraction, in minutes rounded up: with maximum 10 and 7.5
	/// energy, 600 * 10 / 60 * 0.25 = 25.
	/// </summary>
	public int MinutesToFill(){
		float seconds = RefillTime*MaxEnergy/60;
		seconds*=(1-(CurrentEnergy/MaxEnergy));
		return Mathf.CeilToInt(seconds);
	}
	/// <summary>
	/// Same formula in seconds: 6000 * 0.25 = 1500 for the example above.
	/// </summary>
	public int SecondsToFill(){
		float seconds = RefillTime*MaxEnergy;
		seconds*=(1-(CurrentEnergy/MaxEnergy));
		return Mathf.CeilToInt(seconds);
	}
}
