using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSetup;

public class SoundTests : IDisposable
{
	public void Dispose()
	{
		AdsTests.Clean();
	}

	static SoundTests()
	{
		Servers.Start();
	}

	[Fact]
	public void OptionsSlidersSetTheMusicAndSoundVolumesAndARestartKeepsThem()
	{
		// A returning player: no first practice match takes the music over while the test runs.
		AdsTests.Clean();
		KeychainPrefs.SetInt("FrstPlayed", 1);
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(120);
		SoundManager sound = SoundManager.GetInstance;
		AudioSource music = sound.currentMusicSource;
		Assert.True(music.isPlaying && music.loop);
		Assert.Equal("SndGame_MenuMusic", music.clip.name);
		Tap("NewOptionsPanel", "OnMusicScrollBarChange", 0.25f);
		Tap("NewOptionsPanel", "OnSoundScrollBarChange", 0.5f);
		Assert.Equal(0.25f, music.volume);
		// A one-shot plays at the sound volume on a source of the pool.
		sound.PlaySoundFromResources(ResourceKeys.Sound_Card, SoundManager.SoundType.GameSounds);
		AudioSource shot = sound.GetComponents<AudioSource>().Single(s => s.clip != null && s.clip.name == "card");
		Assert.False(shot.loop);
		Assert.Equal(0.5f, shot.volume);
		// Stopped for a video, the menu music starts again when forced.
		sound.StopMusic();
		Assert.False(music.isPlaying);
		sound.PlayMenuMusic(true);
		Assert.True(music.isPlaying);
		// The game saves on pause; after a restart the volumes are the player's.
		EngineHost.Pause(true);
		EngineHost.Frames(5);
		TestSetup.FreshEngine();
		string saves = Path.Combine(Application.persistentDataPath, "SavedGames");
		if (Directory.Exists(saves)) Directory.Delete(saves, true);
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(120);
		sound = SoundManager.GetInstance;
		Assert.Equal(0.25f, sound.GetMusicVol());
		Assert.Equal(0.5f, sound.GetSoundVol());
		Assert.Equal(0.25f, sound.currentMusicSource.volume);
	}
}
