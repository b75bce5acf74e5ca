/*
 * Walks the player left, then waits for the first change of time scale. This comes 31 to 32.5
 * seconds in: time slows to 0.3, the camera targets BossSpawnerLeft, and the player is locked and
 * invincible. After the boss spawns, speed, camera and control return, and killing it adds about
 * 30 seconds.
 */
using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class BossTests
	{
		public BossTests()
		{
			Host.Reset();
		}

		[Fact]
		public void EveryThirtySecondsABossComesFromTheNearestSpawnerInSlowMotionAndItsDeathAddsTime()
		{
			LevelController level = Level(3);
			Character player = Player();
			Hold(KeyCode.LeftArrow, 100);
			Transform left = level.transform.Find("BossSpawnerLeft");
			// The loop stops at the first change of time scale, or at 40 s of game time.
			while (Time.timeScale == 1 && Time.time < 40)
			{
				Host.Frame();
			}
			Assert.InRange(Time.time, 31, 32.5f);
			Assert.Equal(0.3f, Time.timeScale);
			Assert.Same(left, level.camera.target);
			Assert.True(player.controller.isLocked);
			Assert.True(player.isInvincible);
			Host.Frames(51);
			// The boss is taken from the left spawner, the one nearest the player after the walk.
			Character boss = left.GetComponent<Spawner>().lastObjectSpawned.GetComponent<Character>();
			Assert.True(boss.isBoss);
			Host.Frames(100);
			Assert.Equal(1, Time.timeScale);
			Assert.Same(player.transform, level.camera.target);
			Assert.False(player.controller.isLocked);

			float remaining = level.timeRemaining;
			float start = Time.time;
			// The boss is on the player's right; the player still faces left from the walk.
			Hold(KeyCode.RightArrow, 2);
			Assert.Equal(1, player.facing);
			// Up to 40 rounds of firing, each followed by 30 frames.
			for (int i = 0; i < 40 && !boss.died; i++)
			{
				Hold(KeyCode.Space, 2);
				Host.Frames(30);
			}
			Assert.True(boss.died);
			float played = Time.time - start;
			Host.Frames(150);
			played = Time.time - start;
			// The remaining-time change plus the time played is about 30. For example, if the
			// timer fell by 6 while 6 s passed and 30 was added, the sum is 24 + 6 = 30.
			Assert.InRange(level.timeRemaining - remaining + played, 29.5f, 31);
		}
	}
}
