/*
 * Tests player progress in a facade tree with a probe, audio, tracking, level data and player
 * data. The player data holds an onLevelUp synapse aimed at the probe, and a Level object carries
 * LevelLoader and LevelController, because earning a level point also shows up in
 * LevelController.Instance. The tests cover xp levels and upgrade points, world totals and medals,
 * and the audio toggles.
 */
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Facades
{
	public class PlayerDataTests
	{
		DeepThoughtRoot root;
		PlayerDataFacade player;

		public PlayerDataTests()
		{
			Host.Reset();
			// Inserts the synapse inside PlayerDataFacade, so level-ups are sent to /probe.
			root = FacadeTree.Build("<probe name=\"probe\"/><AudioFacade name=\"AudioFacade\"/>" + FacadeTree.Tracking + FacadeTree.LevelData
				+ FacadeTree.PlayerData.Replace("</PlayerDataFacade>", "<synapse name=\"onLevelUp\" target=\"/probe\"/></PlayerDataFacade>"));
			player = Facades<PlayerDataFacade>.Instance;
			GameObject level = new GameObject("Level");
			level.AddComponent<LevelLoader>();
			level.AddComponent<LevelController>();
		}

		[Fact]
		public void XpLevelsUpAndEachLevelGivesOnePointToSpend()
		{
			// Level 2 needs 100 xp, so 120 leaves 20; level 3 needs 100 + 50 = 150, which the
			// later 20 + 130 reaches exactly.
			player.AddXp(120);

			Assert.Equal(2, player.level);
			Assert.Equal(20, player.xp);
			Assert.Contains("onLevelUp", ((Probe)root.getNeuron("probe")).heard);
			Assert.Equal(1, LevelController.Instance.levelPointsEarned);
			Assert.Equal(1, player.levelPointsToSpend);

			// This upgrade call spends the one point earned.
			player.SetUpgradeStat(player.damage, 0, 1);
			Assert.Equal(0, player.levelPointsToSpend);
			player.AddXp(130);
			Assert.Equal(3, player.level);
			Assert.Equal(1, player.levelPointsToSpend);
		}

		[Fact]
		public void NoPointsBeyondWhatIsLeftToSpend()
		{
			player.AddXp(100000);
			// A very large amount of xp gives 45 points to spend, and the speed call below takes
			// 15 of them.
			Assert.Equal(45, player.levelPointsToSpend);
			player.SetUpgradeStat(player.speed, 3, 0);
			Assert.Equal(30, player.levelPointsToSpend);
		}

		[Fact]
		public void WorldTotalsMedalsAndUnlocks()
		{
			player.RecordLevelStats(1, 12, 3, 40.5f);
			player.RecordLevelStats(1, 9, 2, 20f);

			// Kills add up (12 + 9 = 21), pickups add up (3 + 2 = 5), and the streak keeps the
			// best run, 12.
			Assert.Equal(21, player.GetCumulativeKillsForWorld(1));
			Assert.Equal(5, player.GetCumulativePickupsForAll());
			Assert.Equal(12, player.GetStreakForWorld(1));
			// 40.5 + 20 = 60.5 seconds, shown as whole minutes and seconds.
			Assert.Equal("1 minute and 0 seconds", player.GetCumulativeTimeReadable());
			// 21 kills reaches level 1's Silver (20) but not Gold (30), so the next medal needs
			// 30.
			Assert.Equal(LevelDataFacade.Medal.Silver, player.GetMedal(1));
			Assert.Equal(30, player.GetKillsRequiredByNextMedal(1));
			Assert.True(player.IsLevelUnlocked(2));
			Assert.False(player.IsLevelUnlocked(3));
			// 19 kills is below level 3's Bronze of 20.
			Assert.Equal(LevelDataFacade.Medal.Locked, Facades<LevelDataFacade>.Instance.GetHighestMedalForKills(3, 19));
		}

		[Fact]
		public void ToggleMessagesSwitchTheAudio()
		{
			AudioFacade audio = Facades<AudioFacade>.Instance;

			// Music and sfx start true from localSettings, and each toggle turns off both the
			// player setting and the audio facade flag.
			root.getNeuron("PlayerDataFacade").message(Extensions.CreateMessage("toggleMusic"));
			root.getNeuron("PlayerDataFacade").message(Extensions.CreateMessage("toggleSfx"));

			Assert.False(player.MusicOn);
			Assert.False(audio.musicEnabled);
			Assert.False(player.SfxOn);
			Assert.False(audio.sfxEnabled);
		}
	}
}
