using UnityEngine;
using Xunit;

public class RunnerTests : System.IDisposable
{
	public void Dispose() { CollectionTests.Clean(); }

	static GameObject Player()
	{
		TestSetup.FreshEngine();
		GameObject player = null;
		// As the host's "add PlayerController InputHandler" puts them in.
		EngineHost.Build(() =>
		{
			player = new GameObject("PlayerController");
			player.AddComponent<PlayerController>();
			player.AddComponent<InputHandler>();
		});
		return player;
	}

	[Fact]
	public void SwipesReachThePlayerOneAtATimeAndAreDroppedWhileSlowed()
	{
		GameObject player = Player();
		InputHandler input = InputHandler.instance;
		player.SendMessage("onAndroidSwipe", "left");
		Assert.Equal(InputHandler.InputEvent.SwipeLeft, input.GetInputEvent());
		Assert.Equal(InputHandler.InputEvent.None, input.GetInputEvent());
		// Only the latest unconsumed swipe counts; an unknown word is used up as None.
		player.SendMessage("onAndroidSwipe", "up");
		player.SendMessage("onAndroidSwipe", "down");
		Assert.Equal(InputHandler.InputEvent.SwipeDown, input.GetInputEvent());
		player.SendMessage("onAndroidSwipe", "sideways");
		Assert.Equal(InputHandler.InputEvent.None, input.GetInputEvent());
		// A swipe during the slowed intro is thrown away.
		player.SendMessage("onAndroidSwipe", "right");
		Time.timeScale = 0.15f;
		Assert.Equal(InputHandler.InputEvent.None, input.GetInputEvent());
		Time.timeScale = 1f;
		Assert.Equal(InputHandler.InputEvent.None, input.GetInputEvent());
	}

	[Fact]
	public void SpeedGrowsLessAsItRisesAndCreepsPastTheCap()
	{
		PlayerController runner = Player().GetComponent<PlayerController>();
		runner.startSpeed = 12.8f;
		runner.runSpeed = 12.8f;
		runner.IncreaseSpeed();
		Assert.Equal(13.0f, runner.runSpeed, 3);
		Assert.Equal(13.0f, runner.GetTopSpeed(), 3);
		runner.runSpeed = 25.6f;
		runner.IncreaseSpeed();
		Assert.Equal(25.65f, runner.runSpeed, 3);
		runner.runSpeed = 31f;
		runner.IncreaseSpeed();
		Assert.Equal(31.005f, runner.runSpeed, 3);
	}

	// The pass-and-play tap of a fresh install's menu starts a run; the rider runs once the intro is over.
	static PlayerController Run(int bestDistance)
	{
		ProgressionTests.Boot();
		KeychainPrefs.SetInt("bestDistance", bestDistance);
		GameObject.Find("chooseGameTypeMenuView").SendMessage("OnPlayClicked");
		Until(() => TileGenerator.GetInstance.startGame, 400);
		return PlayerController.GetInstance;
	}

	static void Until(System.Func<bool> done, int frames)
	{
		for (int i = 0; i < frames && !done(); i++) EngineHost.Frame();
		Assert.True(done());
	}

	[Fact]
	public void ARunFromThePlayTapEndsOnTheVersusScreenAndKeepsItsDistance()
	{
		PlayerController rider = Run(0);
		EngineHost.Frames(30);
		Assert.True(rider.Distance > 5f);
		rider.SendMessage("onAndroidSwipe", "left");
		EngineHost.Frames(30);
		Assert.Equal(-2f, rider.transform.position.x, 1);
		rider.SendMessage("onAndroidSwipe", "right");
		EngineHost.Frames(30);
		Assert.Equal(0f, rider.transform.position.x, 1);
		// The phone's pause stops the run until the pause menu's resume has counted down (on the real clock).
		EngineHost.Pause(true);
		EngineHost.Pause(false);
		float at = rider.Distance;
		EngineHost.Frames(30);
		Assert.Equal(at, rider.Distance);
		PauseHandler.GetInstance.UnPause();
		for (int i = 0; i < 500 && PauseHandler.GetInstance.IsPaused; i++)
		{
			System.Threading.Thread.Sleep(10);
			EngineHost.Frame();
		}
		EngineHost.Frames(30);
		Assert.True(rider.Distance > at);
		// The chaser catches the rider, or the finish line ends the run.
		Until(() => rider.dead, 4000);
		Assert.True(RingCollect.GetInstance.currRings > 0, rider.Distance + " " + rider.currentDeathType + " " + rider.GetTopSpeed() + " " + RingCollect.GetInstance.EarnedRings + " " + Time.timeScale);
		Assert.True(rider.GetTopSpeed() > rider.startSpeed);
		// The game over screen hands the local game on to the versus screen.
		Assert.Same(MenuManager.Instance.versusMenu, MenuManager.Instance.currentMenu);
		int distance = (int)rider.Distance;
		Assert.Equal(distance, KeychainPrefs.GetInt("lastrundistance"));
		Assert.Equal(distance, KeychainPrefs.GetInt("bestDistance"));
		// The next start reads the record back.
		EngineHost.Pause(true);
		KeychainPrefsTests.Restart();
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(150);
		Assert.Equal(distance, PlayerController.GetInstance.bestDist);
	}

	[Fact]
	public void ABarricadeSlowsTheRiderByItsSpeedAndBringsTheChaserCloserOncePerTile()
	{
		PlayerController rider = Run(0);
		Chaser chaser = Chaser.instance;
		chaser.stumbleEnabled = true;
		chaser.targetStep = 5;
		rider.runSpeed = 2f * rider.startSpeed;
		GameObject barricade = new GameObject("Barricade");
		barricade.tag = "Barricade";
		barricade.AddComponent<BoxCollider>();
		barricade.transform.position = rider.transform.position + new Vector3(0f, 1.4f, 0f);
		EngineHost.Frame();
		// A large stumble takes half the start speed times (speed / start speed)^4: 25.6 - 0.5 * 16.
		Assert.InRange(rider.runSpeed, rider.startSpeed * 2f - 8f, rider.startSpeed * 2f - 7.5f);
		// A big trip takes the chaser three steps closer, to two at most; a small one a step; another on the same tile counts not.
		Assert.Equal(2f, chaser.targetStep);
		rider.lastTripTile = null;
		chaser.Trip(false);
		Assert.Equal(1f, chaser.targetStep);
		chaser.Trip(true);
		Assert.Equal(1f, chaser.targetStep);
	}

	[Fact]
	public void AMegaCoinBoostsTheRiderForItsTimeOnly()
	{
		ProgressionTests.Boot();
		PlayerController rider = PlayerController.GetInstance;
		float speed = rider.runSpeed;
		GameObject coin = new GameObject("MegaCoinGround");
		coin.tag = "MegaCoin";
		coin.AddComponent<MeshRenderer>();
		coin.AddComponent<BoxCollider>().isTrigger = true;
		coin.transform.position = rider.transform.position + new Vector3(0f, 1.4f, 0f);
		EngineHost.Frame();
		Assert.False(coin.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(speed + 2.5f, rider.runSpeed, 3);
		EngineHost.Frames(60);
		Assert.Equal(speed + 2.5f, rider.runSpeed, 3);
		EngineHost.Frames(120);
		Assert.Equal(speed, rider.runSpeed, 3);
	}

	[Fact]
	public void TheChaserCatchesAfterThreeBigTripsAndAnUnbeatenRecordStays()
	{
		PlayerController rider = Run(100000);
		Chaser chaser = Chaser.instance;
		chaser.stumbleEnabled = true;
		chaser.targetStep = 5;
		for (int trips = 0; trips < 3; trips++)
		{
			Until(() => rider.lastTripTile == null, 60);
			chaser.Trip(true);
		}
		Assert.Equal(-4f, chaser.targetStep);
		Until(() => rider.dead, 300);
		Assert.Equal(GameOverScript.DeathType.Caught, rider.currentDeathType);
		Assert.False(TileGenerator.GetInstance.startGame);
		Assert.Equal(100000, KeychainPrefs.GetInt("bestDistance"));
		Assert.Equal((int)rider.Distance, KeychainPrefs.GetInt("lastrundistance"));
	}

	// With the gnome herd for chaser, its catch ends the run too, as a gnome invasion.
	[Fact]
	public void TheGnomeHerdsCatchEndsTheRun()
	{
		PlayerController rider = Run(100000);
		Chaser chaser = Chaser.instance;
		chaser.funType = "gnomeHerd";
		chaser.gnomeHerd = true;
		chaser.stumbleEnabled = true;
		chaser.targetStep = 5;
		for (int trips = 0; trips < 3; trips++)
		{
			Until(() => rider.lastTripTile == null, 60);
			chaser.Trip(true);
		}
		Until(() => rider.dead, 300);
		Assert.Equal(GameOverScript.DeathType.GnomeInvasion, rider.currentDeathType);
		Assert.Equal((int)rider.Distance, KeychainPrefs.GetInt("lastrundistance"));
	}

	[Fact]
	public void ARunFromTheVersusScreenEndsAfterARunLeftWithoutInputAndTheRecordsCountBoth()
	{
		// Tiles (by the seed) on which the rider left alone is caught before the finish line: the catch leaves the chaser tackling.
		Random.InitState(1);
		PlayerController rider = Run(0);
		Until(() => rider.dead, 6000);
		Assert.Equal(GameOverScript.DeathType.Caught, rider.currentDeathType);
		int first = (int)rider.Distance;
		GameObject.Find("versusMenuView").SendMessage("OnNextClicked");
		GameObject.Find("powerUpsMenuView").SendMessage("OnPlayClicked");
		Until(() => !rider.dead && TileGenerator.GetInstance.startGame, 400);
		// Swipes into the edge trip the rider until the chaser catches him.
		for (int i = 0; i < 40 && !rider.dead; i++)
		{
			rider.SendMessage("onAndroidSwipe", "left");
			EngineHost.Frames(45);
		}
		Until(() => rider.dead, 2000);
		int second = (int)rider.Distance;
		Assert.Equal(second, KeychainPrefs.GetInt("lastrundistance"));
		Assert.Equal(Mathf.Max(first, second), KeychainPrefs.GetInt("bestDistance"));
		Assert.Equal(first + second, KeychainPrefs.GetInt("totalDistance"));
		TestSetup.NoExceptions();
	}
}
