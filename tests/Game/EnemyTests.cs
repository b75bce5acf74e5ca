using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class EnemyTests
	{
		public EnemyTests()
		{
			Host.Reset();
		}

		static Character SpawnEnemy(LevelController level, string spawner)
		{
			CharacterSpawner s = level.transform.Find(spawner).GetComponent<CharacterSpawner>();
			s.spawn(ResourceLoader.GetPrefabRef("Characters/Character_FOOT_SOLDIER"), 1, "");
			Host.Frames(52);
			return s.lastObjectSpawned.GetComponent<Character>();
		}

		[Fact]
		public void EnemiesWalkTurnAtWallsHurtOnContactAndDieWhenStomped()
		{
			LevelController level = Level(3);
			Character player = Player();
			player.hitPoints = 5;

			// One walks left into the standing player and hurts it once, on into the wall at x -20, turns back and is stomped.
			Character enemy = SpawnEnemy(level, "EnemySpawner3");
			Assert.Equal(-1, enemy.facing);
			while (player.hitPoints == 5 && enemy.container.position.x > -5)
			{
				Host.Frame();
			}
			Assert.Equal(4, player.hitPoints);
			Assert.Equal(0.1f, Time.timeScale);
			Host.Frames(60);
			Assert.Equal(1, Time.timeScale);
			for (int i = 0; i < 800 && enemy.facing == -1; i++)
			{
				Host.Frame();
			}
			Assert.Equal(1, enemy.facing);
			Assert.InRange(enemy.container.position.x, -19.7f, -19f);
			Assert.Equal(4, player.hitPoints);
			// The jump is timed so the player comes down on it: about 0.72 s from the press to the height of its head.
			while (player.container.position.x - enemy.container.position.x > 0.35f + 0.74f * enemy.runSpeed)
			{
				Host.Frame();
			}
			Hold(KeyCode.UpArrow, 2);
			Host.Frames(40);
			Assert.True(enemy.died);
			Assert.Equal(4, player.hitPoints);
			Assert.Equal(1, level.numEnemiesKilled);
		}
	}
}
