/*
 * Tests cheat keys and the pause key. The constructor installs an inactive HUD instance and turns
 * instructions off through reflection before any level starts.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class KeysTests
	{
		public KeysTests()
		{
			Host.Reset();
			HUD.Instance = new GameObject("HUD").AddComponent<HUD>();
			HUD.Instance.gameObject.SetActive(false);
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		/// <summary>
		/// Holds 4 and 2 while the given key is pressed for one frame, then releases them and waits
		/// 5 frames.
		/// </summary>
		static void Cheat(KeyCode key)
		{
			Input.SetKey(KeyCode.Alpha4, true);
			Input.SetKey(KeyCode.Alpha2, true);
			Hold(key, 1);
			Input.SetKey(KeyCode.Alpha4, false);
			Input.SetKey(KeyCode.Alpha2, false);
			Host.Frames(5);
		}

		[Fact]
		public void CheatsGiveGoldSenseiAndABossAndThePauseKeyFollowsPause()
		{
			PlayerPrefs.SetString("hasShownTutorial", "true");
			LevelController level = Level(3, flow: true);
			Hold(KeyCode.Space, 100);
			Character player = Player();
			Assert.Equal(LevelController.EState.GAME, level.state);

			// G on its own is not a cheat: the player object is unchanged.
			Hold(KeyCode.G, 1);
			Assert.Same(player, level.player);
			Cheat(KeyCode.G);
			Assert.Equal(EElement.TURTLE_GOLD, level.player.type);
			Host.Frames(20);
			Cheat(KeyCode.S);
			Assert.Equal(EElement.SENSEI, level.player.type);
			Host.Frames(300);
			Cheat(KeyCode.B);
			// The boss cheat brings on the 0.3 slow motion of a boss arrival.
			Assert.Equal(0.3f, Time.timeScale);
			Host.Frames(150);

			Hold(KeyCode.Escape, 1);
			// Escape during play moves the flow to the Pause screen.
			Assert.Equal("Pause", Facades<FlowFacade>.Instance.CurrentLocation);
		}
	}
}
