/*
 * Backs a truck up along its local axis for a fixed time after each Reset, spinning its wheels,
 * and plays an engine sound that pauses and resumes with the game. Reset puts the truck back at
 * the local position recorded in Awake and faces the wheels from the parent tile's yaw.
 */
using UnityEngine;
using System.Collections.Generic;

public class TruckBackUp : MonoBehaviour
{
	Transform myTransform;
	float startTime;
    bool soundCanPlay;
	bool checkForPause;
	Renderer wheelRenderer;
	Vector3 startPosition;
	Transform tileTransform;
	bool paused = false;

	/// <summary>
	/// Used as a time, not a distance. The truck moves for distanceToMove/2 seconds at 2 units per
	/// second, so 3.5 gives 1.75 seconds and 3.5 units.
	/// </summary>
	public float distanceToMove = 3.5f;
	
	public List<Transform> wheels;
	
	// Use this for initialization
	void Awake ()
	{
		tileTransform = transform.parent;
		myTransform = transform;
		startPosition = myTransform.localPosition;
		// Runs before soundCanPlay is set, so the first Reset in Awake plays no sound.
		Reset();
		soundCanPlay = true;
		wheelRenderer = wheels[0].GetComponent<Renderer>();
	}
	
	void FixedUpdate ()
	{
		if(Time.time - startTime < distanceToMove/2.0f)
		{
			for(int i = 0; i < wheels.Count; i++)
			{
				wheels[i].Rotate(1.0f, 0.0f, 0.0f);
			}
			myTransform.Translate(0.0f, 0.0f, -2.0f * Time.deltaTime);
		}
	}
	
	public void Reset()
	{
		if(GetComponent<AudioSource>() != null && soundCanPlay)
		{
            GetComponent<AudioSource>().volume = SoundManager.GetInstance.GetSoundVol() * SoundManager.GetInstance.GetVolumeByType(SoundManager.SoundType.Environment) * 3.0f;
			GetComponent<AudioSource>().Play();
			checkForPause = true;
		}
		startTime = Time.time;
		myTransform.localPosition = startPosition;
		
		foreach(Transform wheel in wheels)
		{
			Quaternion rot = wheel.rotation;
			// Wheel yaw is the tile yaw plus 270 when the tile yaw is a multiple of 180, and minus
			// 270 otherwise.
			if(tileTransform.rotation.eulerAngles.y % 180 == 0)
			{
				rot.eulerAngles = new Vector3(0.0f,
					(tileTransform.rotation.eulerAngles.y + 270), 0.0f);
			}
			else
			{
				rot.eulerAngles = new Vector3(0.0f,
					(tileTransform.rotation.eulerAngles.y - 270), 0.0f);
			}

			wheel.rotation = rot;
		}
	}
	
	void Update()
	{
		// Polling starts only after a Reset has played the sound, since only then is checkForPause
		// set.
		if(!checkForPause) return;

		if(PauseHandler.GetInstance.IsPaused)
		{
			paused = true;
			GetComponent<AudioSource>().Pause();
		}
		else if(paused)
		{
			paused = false;
			GetComponent<AudioSource>().UnPause();
		}
	}
}
