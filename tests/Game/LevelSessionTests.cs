using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.Game.Play;
using EState = LevelController.EState;

namespace Tests.Game
{
	public class LevelSessionTests
	{
		public LevelSessionTests()
		{
			Host.Reset();
			// The HUD's screen is another part: here it is only the object the level talks to.
			HUD.Instance = new GameObject("HUD").AddComponent<HUD>();
			HUD.Instance.gameObject.SetActive(false);
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		}

		[Fact]
		public void IntroInstructionsTutorialWavesThenDeathRecordsStatsAndShowsResults()
		{
			LevelController level = Level(3, flow: true, quiet: false, data: true);
			Host.Frame();
			Assert.Equal(EState.INTRO, level.state);
			Vector3 introStart = GameObject.Find("CamIntroStartPos").transform.position;
			Assert.Equal(introStart.x, level.camera.transform.position.x, 1);
			Hold(KeyCode.Space, 45);
			Assert.Equal(EState.INTRO, level.state);
			Host.Frames(55);
			Assert.Equal(EState.INSTRUCTIONS, level.state);
			Host.Frames(100);
			Assert.Equal(0, Time.timeScale);

			level.HideInstructions();
			Character player = Player();
			Assert.Equal(EState.TUTORIAL, level.state);
			Hold(KeyCode.RightArrow, 5);
			Assert.Equal(EState.TUTORIAL, level.state);
			Hold(KeyCode.Space, 2);
			Assert.Equal(EState.GAME, level.state);
			Assert.Equal(120, level.timeRemaining, 0);
			Assert.Equal("true", PlayerPrefs.GetString("hasShownTutorial"));

			for (int i = 0; i < 6000 && level.state != EState.ENDED; i++)
			{
				Host.Frame();
			}
			Assert.Equal(EState.ENDED, level.state);
			Assert.True(player.died);
			Assert.True(level.timeRemaining > 0);
			Assert.True(Facades<PlayerDataFacade>.Instance.GetCumulativeTimeForWorld(3) > 1);
			Host.Frames(140);
			Assert.Equal("Game", Facades<FlowFacade>.Instance.CurrentLocation);
			Host.Frames(20);
			Assert.Equal("Results", Facades<FlowFacade>.Instance.CurrentLocation);
		}

		[Fact]
		public void ARestartSkipsTheIntroAndTheTimeRunningOutEndsTheLevel()
		{
			Level(3, flow: true, data: true);
			PlayerPrefs.SetString("hasShownTutorial", "true");
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			LevelLoader.Instance.Restart();
			LevelController level = LevelController.Instance;
			Host.Frame();
			Assert.Equal(EState.GAME, level.state);
			level.maxEnemySpawnInterval = level.minEnemySpawnInterval = 1e6f;
			level.transform.Find("ElementSpawner").gameObject.SetActive(false);
			Character player = Player();
			player.isAlwaysInvincible = true;
			for (int i = 0; i < 7000 && level.state != EState.ENDED; i++)
			{
				Host.Frame();
			}
			Assert.Equal(EState.ENDED, level.state);
			Assert.Equal(0, level.timeRemaining);
			Assert.InRange(Time.time, 120, 125);
		}
	}
}
