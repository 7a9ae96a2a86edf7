using UnityEngine;
using Xunit;

public class RunnerTests
{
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
}
