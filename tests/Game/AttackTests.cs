using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class AttackTests
	{
		public AttackTests()
		{
			Host.Reset();
		}

		static Character SpawnEnemy(LevelController level)
		{
			CharacterSpawner spawner = level.transform.Find("EnemySpawner3").GetComponent<CharacterSpawner>();
			spawner.spawn(ResourceLoader.GetPrefabRef("Characters/Character_FOOT_SOLDIER"), 0.1f, "");
			Host.Frames(10);
			return spawner.lastObjectSpawned.GetComponent<Character>();
		}

		[Fact]
		public void ThePlayersShotKillsAnEnemyAndTheSenseiAuraHitsWhatComesNear()
		{
			LevelController level = Level(3);
			Character player = Player();
			Character enemy = SpawnEnemy(level);
			while (enemy.container.position.x - player.container.position.x > 4)
			{
				Host.Frame();
			}
			Input.SetKey(KeyCode.Space, true);
			Host.Frames(3);
			Input.SetKey(KeyCode.Space, false);
			GameObject shot = GameObject.Find("Projectile_Player(Clone)");
			Assert.NotEqual(0, shot.GetComponent<TrailRenderer>().material.mainTextureOffset.x);
			Host.Frames(10);
			Assert.True(enemy.died);
			Assert.Equal(1, level.numEnemiesKilled);
			Host.Frames(100);
			Assert.False(shot);

			Character sensei = player.TransformToType(EElement.SENSEI);
			Host.Frames(300);
			Assert.Equal(sensei.container.position + Vector3.up, Object.FindObjectOfType<Follower>().transform.position);
			enemy = SpawnEnemy(level);
			for (int i = 0; i < 300 && !enemy.died; i++)
			{
				Host.Frame();
			}
			Assert.True(enemy.died);
			Assert.True(enemy.container.position.x - sensei.container.position.x > 1);
			Assert.Equal(2, level.numEnemiesKilled);
		}

		[Fact]
		public void AShotFiredAsThePlayerIsKilledStillKillsAnEnemyWithoutAnError()
		{
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			LevelController level = Booted(1);
			PlayerPrefs.SetString("hasShownTutorial", "true");
			for (int i = 0; i < 1000 && level.state != LevelController.EState.GAME; i++)
			{
				Host.Frame();
			}
			Character player = Player();
			Character enemy = SpawnEnemy(level);
			while (enemy.container.position.x - player.container.position.x > 4)
			{
				Host.Frame();
			}
			Hold(KeyCode.Space, 3);
			player.hitPoints = 1;
			player.hit(1);
			Host.Frames(100);
			End();
			Assert.True(enemy.died);
			Assert.DoesNotContain("[error]", log.ToString());
		}
	}
}
