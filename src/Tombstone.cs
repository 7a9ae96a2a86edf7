/*
 * Reusable marker that waits hidden at the tile generator's pool position; Activate places it
 * facing the player, and it goes back after 3.5 seconds or, when touched while visible, after a
 * sound and particle burst. myRenderer's visibility is the active flag.
 */
using System.Collections;
using UnityEngine;

public class Tombstone : MonoBehaviour
{
	public ParticleSystem particles;

	public Renderer myRenderer;

	public Renderer bestRunText;

	private TileGenerator tileGen;

	private PlayerController player;

	public AudioClip mySound;

	private void Start()
	{
		player = PlayerController.GetInstance;
		tileGen = TileGenerator.GetInstance;
		base.transform.position = tileGen.poolPosition;
		myRenderer.enabled = false;
	}

	public bool IsActive()
	{
		bool flag = true;
		return myRenderer.enabled == flag;
	}

	public void Activate(string friendName, Vector3 position)
	{
		myRenderer.enabled = true;
		base.transform.position = position;
		// The extra text shows for any name except the two run markers.
		if (friendName != "Best Run" && friendName != "Last Run")
		{
			bestRunText.enabled = true;
		}
		else
		{
			bestRunText.enabled = false;
		}
		base.transform.LookAt(player.transform);
		// Cancels a pending Cleanup or BackToPool so a reused marker isn't reset early by its
		// previous activation.
		StopAllCoroutines();
		StartCoroutine("Cleanup");
	}

	private void OnTriggerEnter(Collider col)
	{
		if (IsActive())
		{
			SoundManager.GetInstance.PlaySoundNoSource(mySound, SoundManager.GetInstance.GetSoundVol(), SoundManager.SoundType.GameSounds);
			myRenderer.enabled = false;
			particles.Play();
			StartCoroutine(BackToPool());
		}
	}

	public IEnumerator Cleanup()
	{
		yield return new WaitForSeconds(3.5f);
		Reset();
	}

	public IEnumerator BackToPool()
	{
		yield return new WaitForSeconds(particles.duration);
		Reset();
	}

	public void Reset()
	{
		base.transform.position = tileGen.poolPosition;
		particles.Stop();
		myRenderer.enabled = false;
	}
}
