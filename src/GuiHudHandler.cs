/*
 * Drives the in-race HUD: callers push distance, opponent distance, time, speed and course length
 * through the Set methods, which store each value and refresh only the widgets it affects.
 * Distances become marker positions on the course meter through TransformPlayerPosition, which
 * scales by the shared curTotalDistance. SetSpeed only computes a normalized needle target, and
 * each Update steps the needle toward it and poses the needle animation there. A coroutine slides
 * the checkpoint banner in and out, and the static Format helpers turn seconds, meters and speeds
 * into label text.
 */
using UnityEngine;

public class GuiHudHandler : UIPanelHelper
{	
	public float courseBorder;
	public float courseXOffset;
	public float needleLag = 5.0f;
	public UISprite courseMeter;
	public UISprite playerPos;
	public UISprite opponentPos;
	public UILabel distanceLabel;
	
	public UILabel timeLabel;
	public Transform checkPointGroup;
	public AudioClip topSpeedSound;
	
	public ParticleSystem speedFireParticles;
	
	public UITweener[] speedEffectTweens;
	public Animation animNeedle;
	/// <summary>
	/// Speeds at or below speedoMinSpeed put the needle at 0 and speeds at or above speedoMaxSpeed
	/// put it at 1, in the units SetSpeed receives before any conversion.
	/// </summary>
	public float speedoMinSpeed = 12.0f;
	public float speedoMaxSpeed = 15.0f;
	
	public UILabel speedlabel;
	
	public UILabel metriclabel;
	/// <summary>
	/// Static, so every instance shares it, and the static FormatSpeed reads it as well as
	/// SetSpeed.
	/// </summary>
	private static bool isMetric = false;

	float curDistance;
	
	float curOpponentDistance;
	
	float curTime;
	
	float curSplit;
	/// <summary>
	/// Starts at 1 so the division in TransformPlayerPosition has a nonzero divisor until
	/// SetTotalDistance supplies the course length.
	/// </summary>
	float curTotalDistance = 1.0f;
	
	private PauseHandler pauseHandler;
	
	/// <summary>
	/// needleSpeed is the needle's current normalized position and targetNeedleSpeed is the value
	/// SetSpeed last asked for.
	/// </summary>
	private float needleSpeed;
	private float targetNeedleSpeed;
	private float lastUpdate;
	
	void Start()
	{
		pauseHandler = PauseHandler.GetInstance;
		lastUpdate = Time.time;
		// Parks the checkpoint banner at y -200, the same y MoveCheckpointBanner returns it to.
		checkPointGroup.localPosition = new Vector3(checkPointGroup.localPosition.x, -200, checkPointGroup.localPosition.z);
		if(animNeedle)
		{
			animNeedle.Play();
		}
	}
	
	void Update()
	{
		RefreshSpeedOMeter();
		// Set after the refresh, so RefreshSpeedOMeter sees the time since the previous frame.
		lastUpdate = Time.time;
	}
	
	public static string FormatDistance(float newDistance)
	{
		string distanceFormatted = string.Format("{0:0} m", newDistance);
		return distanceFormatted;
	}
	
	public static string FormatSpeed(float newValue)
	{
		string distanceFormatted;
		if(isMetric)
		{
			// Input is treated as meters per second: times 3.6 gives km/h and times 2.237 gives
			// mph, so 10 becomes 36.00KPH or 22.37MPH.
			distanceFormatted = (newValue * 3.6f).ToString("0.00") + "KPH";
		}
		else
		{
			distanceFormatted = (newValue * 2.237f).ToString("0.00") + "MPH";
		}
		return distanceFormatted;
	}
	
	public static string FormatTime(float newTime)
	{
		string timeFormatted;		
		
		// Hundredths are truncated, not rounded, and minutes are not capped. 75.456 gives 1, 15
		// and 45, so "1:15.45"; 9.5 gives "9.50".
		long milliseconds = ((long)(newTime * 100)) % 100;
		long seconds = ((long)newTime) % 60;
		long minutes = ((long)newTime) / 60;
		
		if(minutes > 0) {
	        timeFormatted = string.Format("{0}:{1:00}.{2:00}", minutes, seconds, milliseconds);
		}
		else
		{
			timeFormatted = string.Format("{0}.{1:00}", seconds, milliseconds);
		}
		return timeFormatted;
	}
	
	public static string FormatTimeThousandths(float newTime)
	{
		string timeFormatted;		
		
		// Same scheme with three digits: 61.25 gives 1, 1 and 250, so "1:01.250".
		long milliseconds = ((long)(newTime * 1000)) % 1000;
		long seconds = ((long)newTime) % 60;
		long minutes = ((long)newTime) / 60;
		
		if(minutes > 0) {
	        timeFormatted = string.Format("{0}:{1:00}.{2:000}", minutes, seconds, milliseconds);
		}
		else
		{
			timeFormatted = string.Format("{0}.{1:000}", seconds, milliseconds);
		}
		return timeFormatted;
	}
	
	public static string FormatScoreIntFromFloat(float floatScore)
	{
	    int intScore = (int)floatScore;
		return intScore.ToString();
	}



	public void SetDistance(float newDistance)
	{
		if(newDistance != curDistance)
		{
			curDistance = newDistance;
			RefreshDistOMeter();
			RefreshDistanceLabel();
		}
	}
	
	public void SetOpponentDistance(float newDistance)
	{
		// Zero or negative hides the opponent marker. Otherwise only a value larger than the
		// stored one is applied, so the marker never moves backward.
		if(newDistance <= 0)
		{
			ShowWidget(opponentPos.gameObject, false);
		}
		else if(newDistance > curOpponentDistance)
		{
			ShowWidget(opponentPos.gameObject, true);
			curOpponentDistance = newDistance;
			RefreshDistOMeter();
			RefreshDistanceLabel();
		}
	}

	public void SetSplit(float newSplit)
	{
		curSplit = newSplit;
		RefreshSplitLabel();
	}
	
	
	public void SetSpeed(float newValue)
	{
		// The label shows the converted speed before the clamping below, so it can read beyond the
		// needle's range.
		if(speedlabel)
		{
			if(isMetric)
			{
				speedlabel.text = (newValue * 3.6f).ToString("0.00");
			}
			else
			{
				speedlabel.text = (newValue * 2.237f).ToString("0.00");
			}
		}
		
		// Clamping keeps the target in 0..1. With the defaults 12 and 15, a speed of 13.5 gives
		// (13.5 - 12) / 3 = 0.5, 20 gives 1 and 5 gives 0.
		if(newValue > speedoMaxSpeed)
		{
			newValue = speedoMaxSpeed;
			StartSpeedEffect();
		}
		else
		{
			StopSpeedEffect();
		}

		if(newValue < speedoMinSpeed)
		{
			newValue = speedoMinSpeed;
		}
		
		targetNeedleSpeed = (newValue-speedoMinSpeed)/(speedoMaxSpeed-speedoMinSpeed);
		
	}
	
	void StartSpeedEffect()
	{
	}
	
	void StopSpeedEffect()
	{
	}

	
	public void SetTime(float newTime)
	{
		if(newTime != curTime)
		{
			curTime = newTime;
			RefreshTimeLabel();
		}
	}
	
	public void SetTotalDistance(float newTotalDistance)
	{
		if(newTotalDistance != curTotalDistance)
		{
			curTotalDistance = newTotalDistance;

			//this happens if you roll around the end during the last split
			if(curDistance > curTotalDistance)
			{
				curDistance = curTotalDistance;
			}
				
			RefreshDistOMeter();
		}
	}
	
	public void ShowCheckpointText()
	{
		StartCoroutine("MoveCheckpointBanner");
	}
	
	public void UpdateMetric(bool metric)
	{
		metriclabel.text = string.Empty;
	}

	void RefreshDistanceLabel()
	{
		if(distanceLabel)
		{
			distanceLabel.text = FormatDistance(curTotalDistance - curDistance - 60.0f);
		}
		
	}
	
	void RefreshDistOMeter()
	{
		if(playerPos && courseMeter)
		{
			playerPos.transform.localPosition = TransformPlayerPosition(curDistance);
		}
		
		if(opponentPos && courseMeter)
		{
			opponentPos.transform.localPosition = TransformPlayerPosition(curOpponentDistance);
		}
	}
	
	void ShowWidget(GameObject obj, bool show)
	{
		if(obj)
		{
			UIWidgetHelper widget = obj.GetComponent<UIWidgetHelper>();
			if(widget)
			{
				if(!widget.ControlVisible && show)
				{
					widget.ControlVisible = true;
				}
				else if(widget.ControlVisible && !show)
				{
					widget.ControlVisible = false;
				}
			}
		}
	}
	
	
	private Vector3 TransformPlayerPosition(float newDistance)
	{
		// posRange is the meter's y scale minus a border at each end, and the course fraction,
		// capped at 1, is scaled into it. With scale 400, border 10 and meter y 0, posRange is
		// 380: halfway gives -380 + 190 - 10 = -200, the start gives -390 and the finish gives
		// -10.
		float posRange = courseMeter.transform.localScale.y - (courseBorder*2);
		float fractional = newDistance/curTotalDistance;
		if(newDistance > curTotalDistance)
		{
			fractional = 1;
		}
		fractional *= posRange;
		float newOffset = courseMeter.transform.localPosition.y - posRange + fractional-courseBorder;
		return new Vector3(courseMeter.transform.localPosition.x+courseXOffset, newOffset, courseMeter.transform.localPosition.z);
	}
	
	void RefreshSplitLabel()
	{
	}
	
	void RefreshSpeedOMeter()
	{
		if(targetNeedleSpeed != needleSpeed)
		{
			// The step is elapsed seconds times needleLag over 10000, so needleLag 5 and a 0.02 s
			// frame give 0.00001. The step stops on the target instead of overshooting it.
			float delta = (Time.time - lastUpdate)*needleLag/10000;
			if(targetNeedleSpeed > needleSpeed)
			{
				needleSpeed += delta;
				if(needleSpeed > targetNeedleSpeed)
				{
					needleSpeed = targetNeedleSpeed;
				}
			}
			else
			{
				needleSpeed -= delta;
				if(needleSpeed < targetNeedleSpeed)
				{
					needleSpeed = targetNeedleSpeed;
				}
			}
			
			if(animNeedle)
			{
				// Uses the needle value as the NeedleRange clip time and enables the clip just
				// long enough for Sample to pose it, so the clip never plays on its own.
				animNeedle["NeedleRange"].time = needleSpeed;
				animNeedle["NeedleRange"].enabled = true;
				animNeedle.Sample();
				animNeedle["NeedleRange"].enabled = false;
			}
		}
	}
	
	void RefreshTimeLabel()
	{
		string timeFormatted = FormatTime(curTime);
		
		if(timeLabel)
		{
			timeLabel.text = timeFormatted;
		}
	}
	
	System.Collections.IEnumerator MoveCheckpointBanner()
	{
		float startTime = Time.time;
		Vector3 temp = Vector3.zero;
		while(Time.time < startTime + 2f)
		{
			temp = checkPointGroup.localPosition;
			// t runs from 0 to 1 over 2 seconds, but each frame lerps from the banner's current y,
			// so the slide eases in. It holds 1.5 seconds, slides back the same way and then snaps
			// to exactly -200.
			temp.y = Mathf.Lerp(temp.y, 225, (Time.time-startTime)/2);
			checkPointGroup.localPosition = temp;
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(1.5f);
		startTime = Time.time;
		while(Time.time < startTime + 2f)
		{
			temp = checkPointGroup.localPosition;
			temp.y = Mathf.Lerp(temp.y, -200, (Time.time-startTime)/2);
			checkPointGroup.localPosition = temp;
			yield return new WaitForEndOfFrame();
		}
		checkPointGroup.localPosition = new Vector3(checkPointGroup.localPosition.x, -200, checkPointGroup.localPosition.z);
	}

	public void OnPauseClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		
		Debug.Log("Pressing Pause button: " + pauseHandler);
		// Relies on the PauseHandler cached in Start.
		pauseHandler.Pause();
	}
}
