/*
 * A single persistent audio manager plays one-shot, looping and music clips on AudioSource
 * components and moves those sources between four lists. soundPool holds idle sources for reuse.
 * playingSoundsPool and musicPool track sources that are playing a one-shot or music. loopingPool
 * holds looping effects. One-shots are taken from soundPool, played, and put back by a coroutine
 * after the clip's length; the final volume is a saved music or sound level times a per-category
 * inspector factor chosen by SoundType.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class SoundManager : MonoBehaviour
{
	public enum SoundType
	{
		Music,
		VO,
		Environment,
		GameSounds,
		GUISounds
	}

	public AudioClip buySound;

	public AudioClip activateSound;

	public AudioSource[] ringAudioSources;

	/// <summary>
	/// Counter that only grows; PlayRingSound takes it modulo the ring array length to rotate
	/// through the sources.
	/// </summary>
	private int ringSourceToPlay;

	private static SoundManager myInstance;

	private bool musicOn = true;

	private bool soundsOn = true;

	/// <summary>
	/// Mirrors the saved sound level; MuteGameSound leaves it untouched so UnmuteGameSound can
	/// restore soundVolume from it.
	/// </summary>
	private float guiSoundVolume = 1f;

	private float soundVolume = 1f;

	private float musicVolume = 0.3f;

	public AudioSource currentMusicSource;

	private AudioClip currentMusicClip;

	/// <summary>
	/// KeychainPrefs keys under which SetMusicVol and SetSoundVol save the levels, read back in
	/// Awake.
	/// </summary>
	public static string MUSIC_PARAM = "MusicVolume";

	public static string SOUND_PARAM = "SoundVolume";

	private Transform myTransform;

	/// <summary>
	/// Idle sources that GetAvailableAudioSource hands out; ReturnToPool adds finished ones back.
	/// </summary>
	private List<AudioSource> soundPool;

	/// <summary>
	/// Sources playing a non-music one-shot from PlaySoundNoSource; IsPlaying and AlreadyPlayingVO
	/// search this list.
	/// </summary>
	private List<AudioSource> playingSoundsPool;

	private List<AudioSource> musicPool;

	/// <summary>
	/// Looping non-music sources, removed only by RemoveAndDestroyLoopingSound or CleanAllSources.
	/// </summary>
	private List<AudioSource> loopingPool;

	/// <summary>
	/// Per-category factors returned by GetVolumeByType and multiplied into the base level of each
	/// played sound.
	/// </summary>
	public float voVolume;

	public float environmentVolume;

	public float gameVolume;

	public float guiVolume;

	public float musicSoundVolume;

	/// <summary>
	/// Used only in Awake to derive the starting levels before saved values replace them.
	/// </summary>
	public float volumeScalingFactor;

    /// <summary>
    /// Loop clip from the latest StartMusic, started by SkipToMusicLoop.
    /// </summary>
    private AudioClip musicLoopClip;

	/// <summary>
	/// Returns the instance whose Awake ran last; with none, it makes an empty GameObject and adds
	/// the component, whose Awake registers it and keeps it across scene loads.
	/// </summary>
	public static SoundManager GetInstance
	{
		get
		{
			if (myInstance == null)
			{
				GameObject gameObject = new GameObject(string.Empty);
				myInstance = gameObject.AddComponent<SoundManager>();
			}
			return myInstance;
		}
	}

	/// <summary>
	/// Derives starting levels from the inspector factors, then replaces them with saved values
	/// when present. When a key is absent it saves 1 but keeps the derived level for this session,
	/// e.g. musicSoundVolume 0.5 and volumeScalingFactor 0.6 give musicVolume 0.3 until SetMusicVol
	/// saves a value.
	/// </summary>
	private void Awake()
	{
		myInstance = this;
		base.name = myInstance.GetType().ToString();
		guiSoundVolume = volumeScalingFactor;
		soundVolume = gameVolume * volumeScalingFactor;
		musicVolume = musicSoundVolume * volumeScalingFactor;
		if (KeychainPrefs.HasKey(MUSIC_PARAM))
		{
			musicVolume = KeychainPrefs.GetFloat(MUSIC_PARAM);
		}
		else
		{
			KeychainPrefs.SetFloat(MUSIC_PARAM, 1f);
		}
		if (KeychainPrefs.HasKey(SOUND_PARAM))
		{
			soundVolume = KeychainPrefs.GetFloat(SOUND_PARAM);
			guiSoundVolume = KeychainPrefs.GetFloat(SOUND_PARAM);
		}
		else
		{
			KeychainPrefs.SetFloat(SOUND_PARAM, 1f);
		}
		// The lists must exist before any play call; every pool method assumes they are non-null.
		soundPool = new List<AudioSource>();
		musicPool = new List<AudioSource>();
		loopingPool = new List<AudioSource>();
		playingSoundsPool = new List<AudioSource>();
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		myTransform = base.transform;
		base.name = base.GetType().ToString();
	}

	/// <summary>
	/// Forgets the current music so the next menu or in-game music call creates a new looping
	/// source and IsPlaying stops matching the old clip.
	/// </summary>
	public void ClearCache()
	{
		currentMusicSource = null;
		currentMusicClip = null;
	}

	/// <summary>
	/// Adds an idle source to the manager's object and registers it in soundPool, so
	/// GetAvailableAudioSource can hand it out later.
	/// </summary>
	public AudioSource CreateNewAudioSource()
	{
		AudioSource audioSource = GetInstance.gameObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		soundPool.Add(audioSource);
		audioSource.volume = soundVolume;
		return audioSource;
	}

	/// <summary>
	/// Same, but on the given object; returns null and adds nothing when it is null.
	/// </summary>
	public AudioSource CreateNewAudioSource(GameObject source)
	{
		if (source != null)
		{
			AudioSource audioSource = source.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			soundPool.Add(audioSource);
			audioSource.volume = soundVolume;
			return audioSource;
		}
		return null;
	}

	public float GetMusicVol()
	{
		return musicVolume;
	}

	public float GetSoundVol()
	{
		return soundVolume;
	}

	public float GetGuiSoundVol()
	{
		return guiSoundVolume;
	}

	/// <summary>
	/// Saves the level and applies it at once to every source in musicPool; a source not in that
	/// list keeps its volume.
	/// </summary>
	public void SetMusicVol(float newVal)
	{
		musicVolume = newVal;
		KeychainPrefs.SetFloat(MUSIC_PARAM, musicVolume);
		for (int i = 0; i < musicPool.Count; i++)
		{
			musicPool[i].volume = musicVolume;
		}
	}

	/// <summary>
	/// Silences existing non-GUI one-shots, idle and looping sources, and new calls reading
	/// soundVolume play at 0.
	/// </summary>
	public void MuteGameSound()
	{
		soundVolume = 0f;
		UpdateExistingSounds(0f);
	}

	public void UnmuteGameSound()
	{
		soundVolume = guiSoundVolume;
		UpdateExistingSounds(soundVolume);
	}

	/// <summary>
	/// Sets and saves both levels. Existing sources are re-leveled only while Time.timeScale is 0;
	/// otherwise only sounds started afterwards use it.
	/// </summary>
	public void SetSoundVol(float newVal)
	{
		guiSoundVolume = newVal;
		soundVolume = newVal;
		KeychainPrefs.SetFloat(SOUND_PARAM, soundVolume);
		if (Time.timeScale == 0f)
		{
			soundVolume = newVal;
			UpdateExistingSounds(soundVolume);
		}
	}

	/// <summary>
	/// Writes the soundVolume field to every listed source except playing ones whose clip name
	/// contains GUI; each caller assigns soundVolume first, so the field equals the argument.
	/// </summary>
	private void UpdateExistingSounds(float vol)
	{
		for (int i = 0; i < playingSoundsPool.Count; i++)
		{
			if (!playingSoundsPool[i].clip.name.Contains("GUI"))
			{
				playingSoundsPool[i].volume = soundVolume;
			}
		}
		for (int j = 0; j < soundPool.Count; j++)
		{
			soundPool[j].volume = soundVolume;
		}
		for (int k = 0; k < loopingPool.Count; k++)
		{
			loopingPool[k].volume = soundVolume;
		}
	}

	public void CleanAllSources()
	{
		// Stopping coroutines first keeps a pending ReturnToPool from adding a destroyed source to
		// the fresh soundPool.
		StopAllCoroutines();
		for (int i = 0; i < soundPool.Count; i++)
		{
			UnityEngine.Object.Destroy(soundPool[i]);
		}
		for (int j = 0; j < playingSoundsPool.Count; j++)
		{
			UnityEngine.Object.Destroy(playingSoundsPool[j]);
		}
		for (int k = 0; k < musicPool.Count; k++)
		{
			UnityEngine.Object.Destroy(musicPool[k]);
		}
		for (int l = 0; l < loopingPool.Count; l++)
		{
			UnityEngine.Object.Destroy(loopingPool[l]);
		}
		soundPool = new List<AudioSource>();
		musicPool = new List<AudioSource>();
		playingSoundsPool = new List<AudioSource>();
		loopingPool = new List<AudioSource>();
	}

	public void RemoveAndDestroyLoopingSound(AudioSource toDestroy)
	{
		loopingPool.Remove(toDestroy);
		UnityEngine.Object.Destroy(toDestroy);
	}

	/// <summary>
	/// Only records the flag: playing music continues, and the PlayMusic overloads check it before
	/// starting.
	/// </summary>
	public void SetMusicOn(bool on)
	{
		musicOn = on;
	}

	/// <summary>
	/// Sets the global listener volume, so turning sounds off also silences music; PlaySound
	/// additionally skips playback.
	/// </summary>
	public void SetSoundOn(bool on)
	{
		soundsOn = on;
		if (on)
		{
			AudioListener.volume = 1f;
		}
		else
		{
			AudioListener.volume = 0f;
		}
	}

	public bool GetMusicOn()
	{
		return musicOn;
	}

	public bool GetSoundOn()
	{
		return soundsOn;
	}

	/// <summary>
	/// Takes the first idle source and removes it from soundPool so it can't be handed out twice
	/// while playing. With an empty pool it adds a new component, which joins soundPool only when
	/// ReturnToPool finishes.
	/// </summary>
	private AudioSource GetAvailableAudioSource()
	{
		if (soundPool.Count > 0)
		{
			AudioSource audioSource = soundPool[0];
			soundPool.Remove(audioSource);
			return audioSource;
		}
		AudioSource audioSource2 = GetInstance.gameObject.AddComponent<AudioSource>();
		audioSource2.playOnAwake = false;
		return audioSource2;
	}

	/// <summary>
	/// Nothing stops the source here, so the wait is what keeps a still playing clip from being
	/// handed out again.
	/// </summary>
	private IEnumerator ReturnToPool(AudioSource source, float wait)
	{
		yield return new WaitForSeconds(wait);
		playingSoundsPool.Remove(source);
		musicPool.Remove(source);
		soundPool.Add(source);
	}

	private void AddSoundToPool(AudioSource toAdd, SoundType type)
	{
		if (type == SoundType.Music)
		{
			musicPool.Add(toAdd);
		}
		else
		{
			playingSoundsPool.Add(toAdd);
		}
	}

	/// <summary>
	/// Returns null for a null clip or for a VO clip while a long VO plays. The return delay is
	/// clip length times timeScale in scaled seconds, matching real length: a 2 second clip at
	/// timeScale 0.5 waits 1 scaled second, which is 2 real seconds.
	/// </summary>
	public AudioSource PlaySoundNoSource(AudioClip sound, float volume, SoundType soundType = SoundType.GameSounds, float pitch = 1f, float pan = 0f)
	{
		if (soundType == SoundType.VO && AlreadyPlayingVO())
		{
			return null;
		}
		if (sound == null)
		{
			UnityEngine.Debug.LogError("Oh oh, some sound was null!");
			return null;
		}
		AudioSource availableAudioSource = GetAvailableAudioSource();
		availableAudioSource.pitch = pitch;
		availableAudioSource.volume = volume * GetVolumeByType(soundType);
		availableAudioSource.loop = false;
		availableAudioSource.clip = sound;
		availableAudioSource.panStereo = pan;
		availableAudioSource.Play();
		availableAudioSource.transform.parent = myTransform;
		AddSoundToPool(availableAudioSource, soundType);
		GetInstance.StartCoroutine(ReturnToPool(availableAudioSource, sound.length * Time.timeScale));
		return availableAudioSource;
	}

	/// <summary>
	/// Rotates sources so consecutive calls overlap rather than restart one: with three sources the
	/// indexes go 0, 1, 2, 0. Volume is sound level times game factor, e.g. 0.8 × 0.5 = 0.4.
	/// </summary>
	public void PlayRingSound(float pitch)
	{
		AudioSource audioSource = ringAudioSources[ringSourceToPlay++ % ringAudioSources.Length];
		audioSource.volume = GetSoundVol() * GetVolumeByType(SoundType.GameSounds);
		audioSource.pitch = pitch;
		audioSource.Play();
	}

	/// <summary>
	/// Passes the current soundVolume as base level; music ignores it and uses musicVolume.
	/// </summary>
	public AudioSource PlaySoundLoopingNoSource(AudioClip sound, SoundType soundType, bool music = false)
	{
		return PlaySoundLoopingNoSource(sound, soundVolume, soundType, music);
	}

	/// <summary>
	/// Always adds a new looping component rather than reusing soundPool. Music gets musicVolume
	/// and joins musicPool so SetMusicVol reaches it; others get the given volume and join
	/// loopingPool. Either is then scaled by the category factor, e.g. 0.3 × musicSoundVolume 0.5 =
	/// 0.15.
	/// </summary>
	public AudioSource PlaySoundLoopingNoSource(AudioClip sound, float volume, SoundType soundType, bool music)
	{
		AudioSource audioSource = GetInstance.gameObject.AddComponent<AudioSource>();
		audioSource.loop = true;
		audioSource.clip = sound;
		audioSource.Play();
		if (music)
		{
			soundPool.Remove(audioSource);
			musicPool.Add(audioSource);
			audioSource.volume = musicVolume;
		}
		else
		{
			loopingPool.Add(audioSource);
			audioSource.volume = volume;
		}
		audioSource.volume *= GetVolumeByType(soundType);
		return audioSource;
	}

	/// <summary>
	/// Plays on the caller's source only if idle, at the sound level, ignoring soundsOn and
	/// tracking it in no list.
	/// </summary>
	public void PlaySoundNoPool(AudioSource audioSource, AudioClip clip)
	{
		if (!audioSource.isPlaying)
		{
			audioSource.clip = clip;
			audioSource.volume = soundVolume;
			audioSource.Play();
		}
	}

	public void PlaySound(AudioSource audioSource, AudioClip clip)
	{
		PlaySound(audioSource, clip, soundVolume);
	}

	/// <summary>
	/// A missing or busy source hands the clip to a temporary pooled source so the caller's current
	/// clip isn't cut off; a disabled source gets clip and volume but isn't played.
	/// </summary>
	public void PlaySound(AudioSource audioSource, AudioClip clip, float volume)
	{
		if (!soundsOn)
		{
			return;
		}
		if (audioSource == null || audioSource.isPlaying)
		{
			PlayWithTmpAudioSource(clip, volume);
		}
		else
		{
			audioSource.volume = volume;
			audioSource.clip = clip;
			if (audioSource.enabled)
			{
				audioSource.Play();
			}
		}
	}

	/// <summary>
	/// Not added to playingSoundsPool, so IsPlaying and AlreadyPlayingVO don't see it; it returns
	/// to soundPool after the unscaled clip length.
	/// </summary>
	private void PlayWithTmpAudioSource(AudioClip clip, float volume)
	{
		AudioSource availableAudioSource = GetAvailableAudioSource();
		availableAudioSource.volume = volume;
		availableAudioSource.clip = clip;
		availableAudioSource.Play();
		GetInstance.StartCoroutine(ReturnToPool(availableAudioSource, availableAudioSource.clip.length));
	}

	/// <summary>
	/// Records source and clip as current even with music off, so IsPlaying matches this clip
	/// afterwards.
	/// </summary>
	public void PlayMusic(AudioSource audioSource, AudioClip clip, bool loop)
	{
		currentMusicSource = audioSource;
		currentMusicClip = clip;
		if (musicOn)
		{
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.volume = musicVolume;
			audioSource.Play();
		}
	}

	/// <summary>
	/// When the current source is the non-looping intro, stops all music sources, destroys the
	/// looping ones, empties musicPool and starts musicLoopClip unless already playing; intro
	/// sources are left to their pending ReturnToPool. A looping current source is only resumed if
	/// stopped.
	/// </summary>
	public void SkipToMusicLoop()
	{
		if (currentMusicSource == null)
		{
			return;
		}
		if (!currentMusicSource.loop)
		{
			foreach (AudioSource item in musicPool)
			{
				item.Stop();
				if (item.loop)
				{
					UnityEngine.Object.Destroy(item);
				}
			}
			musicPool.Clear();
			musicPool = new List<AudioSource>();
			if (!IsPlaying(musicLoopClip))
			{
				currentMusicSource = PlaySoundLoopingNoSource(musicLoopClip, SoundType.Music, true);
			}
		}
		else if (!currentMusicSource.isPlaying)
		{
			currentMusicSource.Play();
		}
	}

	/// <summary>
	/// Plays the intro unless intro or loop already plays, then waits 98% of its length scaled by
	/// timeScale, e.g. 9.8 seconds for a 10 second intro, starting the loop just before the intro
	/// ends, but not while the player is dead or dying.
	/// </summary>
	public IEnumerator StartMusic(AudioClip intro, AudioClip loop)
	{
		AudioSource returnedSourced = null;
		if (!IsPlaying(intro) && !IsPlaying(loop))
		{
			returnedSourced = (currentMusicSource = PlaySoundNoSource(intro, musicVolume, SoundType.Music));
		}
		// PlaySoundNoSource already lists music sources in musicPool; the Contains check prevents
		// a second entry.
		if (returnedSourced != null && !musicPool.Contains(returnedSourced))
		{
			musicPool.Add(returnedSourced);
		}
		musicLoopClip = loop;
		yield return new WaitForSeconds(intro.length * Time.timeScale * 0.98f);
		if (!PlayerController.GetInstance.dead && !PlayerController.GetInstance.isPlayingDeath && !PlayerController.GetInstance.dying && !IsPlaying(musicLoopClip))
		{
			currentMusicSource = PlaySoundLoopingNoSource(loop, SoundType.Music, true);
		}
	}

	/// <summary>
	/// Stops current music first so the intro starts cleanly.
	/// </summary>
	public void PlayMusic(AudioClip intro, AudioClip loop)
	{
		if (GetMusicOn())
		{
			StopMusic();
			GetInstance.StartCoroutine(StartMusic(intro, loop));
		}
	}

	public void StopMusic()
	{
		if (currentMusicSource != null)
		{
			currentMusicSource.Stop();
		}
	}

	public void PauseMusic()
	{
		if (currentMusicSource != null)
		{
			currentMusicSource.Pause();
		}
	}

	/// <summary>
	/// Reuses the current source with the new clip, keeping its loop setting.
	/// </summary>
	public void PlayMusicLoop(AudioClip loop)
	{
		if (currentMusicSource != null)
		{
			currentMusicSource.clip = loop;
			currentMusicSource.volume = GetMusicVol();
			currentMusicSource.Play();
		}
		else
		{
			currentMusicSource = PlaySoundLoopingNoSource(loop, SoundType.Music, true);
		}
	}

	/// <summary>
	/// An existing source restarts only when it holds another clip or forceStart is set, so
	/// repeated calls don't restart the track.
	/// </summary>
	public void PlayMenuMusic(bool forceStart = false)
	{
		string path = "Sounds/Music/SndGame_MenuMusic";
		AudioClip menuMusicClip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if (currentMusicSource != null)
		{
			if (currentMusicSource.clip != menuMusicClip || forceStart)
			{
				currentMusicSource.clip = menuMusicClip;
				currentMusicSource.volume = GetMusicVol();
				currentMusicSource.Play();
			}
		}
		else
		{
			currentMusicSource = PlaySoundLoopingNoSource(menuMusicClip, SoundType.Music, true);
		}
	}

	/// <summary>
	/// Unlike PlayMenuMusic, always restarts the current source with the chosen track.
	/// </summary>
	public void PlayInGameMusic(bool bossMusic = false)
	{
		string path = string.Empty;
		if (bossMusic)
		{
			path = "Sounds/Music/SndGame_BGMusic2";
		}
		else
		{
			path = "Sounds/Music/SndGame_BGMusic1";
		}
		AudioClip clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if (currentMusicSource != null)
		{
			currentMusicSource.clip = clip;
			currentMusicSource.volume = GetMusicVol();
			currentMusicSource.Play();
		}
		else
		{
			currentMusicSource = PlaySoundLoopingNoSource(clip, SoundType.Music, true);
		}
	}

	public void RestartMusic()
	{
		if (currentMusicSource != null)
		{
			currentMusicSource.Play();
		}
	}

	/// <summary>
	/// Matches by clip name, not reference. One-shots stay listed until ReturnToPool runs, so they
	/// count as playing for their whole length even if stopped early.
	/// </summary>
	public bool IsPlaying(AudioClip target)
	{
		foreach (AudioSource item in playingSoundsPool)
		{
			if (item != null && item.clip.name == target.name)
			{
				return true;
			}
		}
		foreach (AudioSource item2 in musicPool)
		{
			if (item2 != null && item2.clip.name == target.name)
			{
				return true;
			}
		}
		if ((bool)currentMusicClip && currentMusicClip.name == target.name)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The final return covers values outside the enum.
	/// </summary>
	public float GetVolumeByType(SoundType soundType)
	{
		if (soundType == SoundType.VO)
		{
			return voVolume;
		}
		if (soundType == SoundType.Environment)
		{
			return environmentVolume;
		}
		if (soundType == SoundType.GameSounds)
		{
			return gameVolume;
		}
		if (soundType == SoundType.GUISounds)
		{
			return guiVolume;
		}
		if (soundType == SoundType.Music)
		{
			return musicSoundVolume;
		}
		return 1f;
	}

	/// <summary>
	/// Only tracked one-shots whose name contains SndVO and that last over one second count, so
	/// short VO clips never block new ones.
	/// </summary>
	private bool AlreadyPlayingVO()
	{
		foreach (AudioSource item in playingSoundsPool)
		{
			if (item != null && item.clip.name.Contains("SndVO") && item.clip.length > 1f)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the clip length in seconds, or 0 when nothing loads; GUI sounds start from the GUI
	/// level. The length is returned even when a VO clip is declined.
	/// </summary>
	public float PlaySoundFromResources(string path, SoundType type)
	{
		AudioClip audioClip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if (audioClip == null)
		{
			UnityEngine.Debug.LogError("Could not find sound at path " + path);
			return 0f;
		}
		if (type == SoundType.GUISounds)
		{
			PlaySoundNoSource(audioClip, GetGuiSoundVol(), type);
		}
		else
		{
			PlaySoundNoSource(audioClip, GetSoundVol(), type);
		}
		if ((bool)audioClip)
		{
			return audioClip.length;
		}
		return 0f;
	}

	/// <summary>
	/// Both categories take the current sound level through the three-argument overload and go into
	/// loopingPool.
	/// </summary>
	public AudioSource PlayLoopingSoundFromResources(string path, SoundType type)
	{
		AudioClip sound = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if (type == SoundType.GUISounds)
		{
			return PlaySoundLoopingNoSource(sound, type, false);
		}
		return PlaySoundLoopingNoSource(sound, type, false);
	}
}
