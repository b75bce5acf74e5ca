/*
 * Tests whole sessions started with Booted. One session runs from intro, instructions and tutorial
 * to play, a timed sensei cheat, death, saved stats and the Results screen. A restart from the
 * pause menu skips the intro, and the timer runs out at 120 s. Losing the last life to a fall ends
 * the level and disables the element spawner. The constructor turns instructions on, two tests
 * turn them off again, and Dispose calls End.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.Game.Play;
using EState = LevelController.EState;

namespace Tests.Game
{
	// The level as the booted program plays it: LevelSelect, Loading, the Game screen's HUD, then Results.
	public class LevelSessionTests : IDisposable
	{
		public LevelSessionTests()
		{
			Host.Reset();
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		}

		public void Dispose()
		{
			End();
		}

		[Fact]
		public void IntroInstructionsTutorialWavesThenDeathRecordsStatsAndShowsResults()
		{
			LevelController level = Booted(3);
			Host.Frame();
			Assert.Equal("Game", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal(EState.INTRO, level.state);
			Vector3 introStart = GameObject.Find("CamIntroStartPos").transform.position;
			Assert.Equal(introStart.x, level.camera.transform.position.x, 1);
			// Holding Space for 45 frames does not skip the intro.
			Hold(KeyCode.Space, 45);
			Assert.Equal(EState.INTRO, level.state);
			Host.Frames(55);
			Click("instructions/okBtn", "Game");
			Assert.Equal(EState.INSTRUCTIONS, level.state);
			Host.Frames(100);
			// While instructions are shown, the time scale is 0.
			Assert.Equal(0, Time.timeScale);

			Click("instructions/okBtn", "Game");
			Player();
			Assert.Equal(EState.TUTORIAL, level.state);
			// Walking right and jumping brings up help3. Space then ends the tutorial, starts the
			// game with 120 s and saves hasShownTutorial as "true".
			Hold(KeyCode.RightArrow, 5);
			Hold(KeyCode.UpArrow, 2);
			Host.Frames(60);
			Assert.True(GUIObject.Find("help/help3", "Game").active);
			Assert.Equal(EState.TUTORIAL, level.state);
			Hold(KeyCode.Space, 2);
			Assert.Equal(CharacterStateMachine.EState.IDLE, State(level.player));
			Assert.Equal(EState.GAME, level.state);
			Assert.Equal(120, level.timeRemaining, 0);
			Assert.Equal("true", PlayerPrefs.GetString("hasShownTutorial"));

			// The sensei by cheat: 20 s later it ends and its aura goes with it.
			Input.SetKey(KeyCode.Alpha4, true);
			Input.SetKey(KeyCode.Alpha2, true);
			Hold(KeyCode.S, 1);
			Input.SetKey(KeyCode.Alpha4, false);
			Input.SetKey(KeyCode.Alpha2, false);
			Host.Frames(5);
			Assert.NotNull(GameObject.Find("Sensei Aura(Clone)"));
			// Waits up to 2000 frames for the sensei character to go.
			for (int i = 0; i < 2000 && GameObject.Find("Character_SENSEI(Clone)"); i++)
			{
				Host.Frame();
			}
			Host.Frames(100);
			Assert.Null(GameObject.Find("Sensei Aura(Clone)"));

			// Waits up to 6000 frames for the unprotected player to die and end the level.
			for (int i = 0; i < 6000 && level.state != EState.ENDED; i++)
			{
				Host.Frame();
			}
			Assert.Equal(EState.ENDED, level.state);
			Assert.True(level.player.died);
			Assert.True(level.timeRemaining > 0);
			// Play time for world 3 is recorded when the level ends.
			Assert.True(Facades<PlayerDataFacade>.Instance.GetCumulativeTimeForWorld(3) > 1);
			Host.Frames(140);
			// Results does not show 140 frames after the end, and does show 20 frames later.
			Assert.Equal("Game", Facades<FlowFacade>.Instance.CurrentLocation);
			Host.Frames(20);
			Assert.Equal("Results", Facades<FlowFacade>.Instance.CurrentLocation);
			ElementSpawner bandanas = level.GetComponentInChildren<ElementSpawner>();
			GameObject bandana = bandanas.lastObjectSpawned;
			Host.Frames(1700);
			// No new bandana is spawned during the 1700 frames on Results.
			Assert.Same(bandana, bandanas.lastObjectSpawned);
			Assert.DoesNotContain("[error]", log.ToString());
		}

		[Fact]
		public void ARestartSkipsTheIntroAndTheTimeRunningOutEndsTheLevel()
		{
			// Overrides the constructor's true for this test.
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			Booted(1);
			PlayerPrefs.SetString("hasShownTutorial", "true");
			Host.Frame();
			Click("TopBar/pauseBtn", "Game");
			Click("restartBtn", "Pause");
			Click("yesBtn", "popup");
			LevelController level = LevelController.Instance;
			Host.Frame();
			Assert.Equal("Game", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal(EState.GAME, level.state);
			// With huge spawn intervals, no element spawner and an invincible player, only the
			// timer can end the level.
			level.maxEnemySpawnInterval = level.minEnemySpawnInterval = 1e6f;
			level.transform.Find("ElementSpawner").gameObject.SetActive(false);
			Player().isAlwaysInvincible = true;
			for (int i = 0; i < 7000 && level.state != EState.ENDED; i++)
			{
				Host.Frame();
			}
			Assert.Equal(EState.ENDED, level.state);
			Assert.Equal(0, level.timeRemaining);
			// The timer starts at 120 s, so the end falls between 120 and 125 s of game time.
			Assert.InRange(Time.time, 120, 125);
			Host.Frames(160);
			Assert.Equal("Results", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.DoesNotContain("[error]", log.ToString());
		}

		[Fact]
		public void TheLastLifeLostToAFallEndsTheLevelAndNoElementSpawnsAfter()
		{
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			LevelController level = Booted(1);
			PlayerPrefs.SetString("hasShownTutorial", "true");
			for (int i = 0; i < 1000 && level.state != EState.GAME; i++)
			{
				Host.Frame();
			}
			Player().hitPoints = 1;
			// With 1 hit point and no ground, the fall costs the last life.
			UnityEngine.Object.Destroy(GameObject.Find("Ground"));
			for (int i = 0; i < 500 && level.state != EState.ENDED; i++)
			{
				Host.Frame();
			}
			Assert.Equal(EState.ENDED, level.state);
			Assert.False(level.GetComponentInChildren<ElementSpawner>().enabled);
			Assert.DoesNotContain("[error]", log.ToString());
		}
	}
}
