/*
 * Plays level 3 from a full boot through Play.Booted and checks what kills add to the kill count,
 * the HUD score label, the player's xp and its level points. Dispose calls Play.End, which
 * restores console output and the player prefs file that Booted redirected, so a test here boots
 * before anything else. After the player lands, the test spawns each enemy from one spawner, lets
 * it settle for 30 frames and kills it, checking the tallies in the same order each time.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class ScoringTests : IDisposable
	{
		public ScoringTests()
		{
			Host.Reset();
		}

		public void Dispose()
		{
			End();
		}

		[Fact]
		public void EachKillAddsKillPointsXpAndTheHudScoreAndALevelUpEarnsAPoint()
		{
			LevelController level = Booted(3);
			// As a restart starts it: no intro, tutorial already shown.
			level.doSkipIntro = true;
			PlayerPrefs.SetString("hasShownTutorial", "true");
			// showInstructions is static, so its value carries over to any level started later in
			// the same run.
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			level.maxEnemySpawnInterval = level.minEnemySpawnInterval = 1e6f;
			level.transform.Find("ElementSpawner").gameObject.SetActive(false);
			PlayerDataFacade data = Facades<PlayerDataFacade>.Instance;
			Player();
			CharacterSpawner spawner = level.transform.Find("EnemySpawner4").GetComponent<CharacterSpawner>();
			for (int i = 0; i < 10; i++)
			{
				spawner.spawn(ResourceLoader.GetPrefabRef("Characters/Character_FOOT_SOLDIER"), 0.1f, "");
				Host.Frames(30);
				spawner.lastObjectSpawned.GetComponent<Character>().kill();
				Host.Frame();
				Assert.Equal(i + 1, level.numEnemiesKilled);
				Assert.Equal((i + 1).ToString(), GUIObject.Find("TopBar/scoreLbl", "Game").guiText);
				Assert.Equal(10 * (i + 1), data.totalxp);
				// Each soldier adds 10 xp; the tenth brings totalxp to 100, the first level-up,
				// which earns one level point.
				Assert.Equal(i < 9 ? 0 : 1, level.levelPointsEarned);
			}
			Assert.Equal(2, data.level);

			// A boss counts its own kill points; falling off is no kill.
			spawner.spawn(ResourceLoader.GetPrefabRef("Characters/Character_SHREDDER"), 0.1f, "");
			Host.Frames(30);
			spawner.lastObjectSpawned.GetComponent<Character>().kill();
			// The boss raises the count from 10 to 15, so it is worth five kills.
			Assert.Equal(15, level.numEnemiesKilled);
			spawner.spawn(ResourceLoader.GetPrefabRef("Characters/Character_FOOT_SOLDIER"), 0.1f, "");
			Host.Frames(30);
			spawner.lastObjectSpawned.GetComponent<Character>().die(Character.DeathType.FELL);
			Assert.Equal(15, level.numEnemiesKilled);
			// A fall adds nothing, so the boss alone took xp from 100 to 200.
			Assert.Equal(200, data.totalxp);
			Assert.Equal("15", GUIObject.Find("TopBar/scoreLbl", "Game").guiText);
			// The log holds everything written to the console since Booted.
			Assert.DoesNotContain("[error]", log.ToString());
		}
	}
}
