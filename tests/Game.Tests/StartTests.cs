using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadGameBootsIntoGameNewAndHidesTheLoadingScreen()
	{
		TestSetup.FreshEngine();
		EngineHost.LoadScene("LoadGame");
		Assert.NotNull(InitialLoadScene.instance);
		Assert.True(InitialLoadScene.instance.gameObject.activeSelf);
		EngineHost.Frames(120);
		Assert.Equal("LoadingScreenCamera", InitialLoadScene.instance.gameObject.name);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuManager)));
		Assert.False(InitialLoadScene.instance.gameObject.activeSelf);
	}
}

public class KeychainPrefsTests
{
	static void Restart()
	{
		typeof(KeychainPrefs).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		TestSetup.FreshEngine();
	}

	[Fact]
	public void ValuesSurviveARestartThroughTheSerializedPayload()
	{
		TestSetup.FreshEngine();
		KeychainPrefs.DeleteAll();
		KeychainPrefs.SetInt("coins", 1234);
		KeychainPrefs.SetString("name", "Ada");
		KeychainPrefs.SetFloat("volume", 0.5f);
		KeychainPrefs.Save();
		// The individual keys go; only the base64 BSON payload under "DATA" brings them back.
		PlayerPrefs.DeleteKey("coins");
		PlayerPrefs.DeleteKey("name");
		PlayerPrefs.Save();
		Restart();
		Assert.True(PlayerPrefs.HasKey("DATA"));
		Assert.Equal(1234, KeychainPrefs.GetInt("coins"));
		Assert.Equal("Ada", KeychainPrefs.GetString("name"));
		Assert.True(KeychainPrefs.HasKey("volume"));
		Assert.Equal(7, KeychainPrefs.GetInt("missing", 7));
	}
}
