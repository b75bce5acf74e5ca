/*
 * Game-level attack tests driven through the Play helpers: Level and Player set up a level and its
 * player, Host.Frame advances time, and Input.SetKey presses and releases keys. They cover the
 * player's shot and the sensei aura killing foot soldiers, and a blast and a shockwave throwing an
 * enemy's pieces away from their centre. They also cover a pooled lightning shot woken again
 * before it is done, and a shot fired just as the player dies.
 */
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

		/// <summary>
		/// Spawns a foot soldier at EnemySpawner3, gives it 10 frames to appear, and returns its
		/// Character.
		/// </summary>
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
			// Waits until the enemy is no more than 4 units to the right of the player.
			while (enemy.container.position.x - player.container.position.x > 4)
			{
				Host.Frame();
			}
			// Holding Space for three frames fires the shot.
			Input.SetKey(KeyCode.Space, true);
			Host.Frames(3);
			Input.SetKey(KeyCode.Space, false);
			GameObject shot = GameObject.Find("Projectile_Player(Clone)");
			// Within those three frames the trail material's texture offset has moved off 0.
			Assert.NotEqual(0, shot.GetComponent<TrailRenderer>().material.mainTextureOffset.x);
			Host.Frames(10);
			Assert.True(enemy.died);
			Assert.Equal(1, level.numEnemiesKilled);
			Host.Frames(100);
			// Assert.False on a GameObject uses Unity's bool conversion, so it passes once the
			// shot has been destroyed.
			Assert.False(shot);

			// The 300 frames let the change finish before the Follower is checked, one unit above
			// the sensei.
			Character sensei = player.TransformToType(EElement.SENSEI);
			Host.Frames(300);
			Assert.Equal(sensei.container.position + Vector3.up, Object.FindObjectOfType<Follower>().transform.position);
			enemy = SpawnEnemy(level);
			for (int i = 0; i < 300 && !enemy.died; i++)
			{
				Host.Frame();
			}
			Assert.True(enemy.died);
			// The enemy dies more than a unit to the right of the sensei, so the aura hits before
			// contact.
			Assert.True(enemy.container.position.x - sensei.container.position.x > 1);
			Assert.Equal(2, level.numEnemiesKilled);
		}

		// The enemy's flying pieces (legs left standing aside): each flies off down and to the right, then they are cleared away.
		static void AssertPiecesFlyDownRight()
		{
			int pieces = 0;
			foreach (Rigidbody piece in (Rigidbody[])Object.FindSceneObjectsOfType(typeof(Rigidbody)))
			{
				if (piece.gameObject.layer == LayerMask.NameToLayer("Collateral"))
				{
					Assert.True(piece.velocity.x > 9 && piece.velocity.y < -7);
					// Each piece is destroyed at once, so the second call only sees pieces from
					// the second kill.
					Object.DestroyImmediate(piece.gameObject);
					pieces++;
				}
			}
			Assert.True(pieces > 0);
		}

		[Fact]
		public void ABlastOrAShockwaveCentredUpAndLeftOfAnEnemyBlowsItAwayFromThatCentre()
		{
			LevelController level = Level(3);
			Player();
			Character enemy = SpawnEnemy(level);
			Host.Frames(50);
			GameObject blast = new GameObject("Blast");
			// The centre is 3 left and 3 up of the enemy, so away from it is right and down,
			// matching velocity x > 9 and y < -7.
			blast.transform.position = enemy.container.position + new Vector3(-3, 3, 0);
			SphereCollider reach = blast.AddComponent<SphereCollider>();
			reach.isTrigger = true;
			reach.radius = 5;
			Projectile shot = blast.AddComponent<Projectile>();
			shot.effects = new GameObject[0];
			shot.knockbackEffect = Projectile.EKnockbackEffect.BLAST;
			shot.doDestroyOnHitLevel = false;
			shot.speed = 0;
			for (int i = 0; i < 5 && !enemy.died; i++)
			{
				Host.Frame();
			}
			Assert.True(enemy.died);
			AssertPiecesFlyDownRight();

			Host.Frames(100);
			enemy = SpawnEnemy(level);
			Host.Frames(50);
			GameObject quake = new GameObject("Quake");
			// The shockwave gets a child named "shockwave dust" with a ParticleSystem, and a frame
			// passes before Reset places it.
			new GameObject("shockwave dust").AddComponent<ParticleSystem>().transform.parent = quake.transform;
			reach = quake.AddComponent<SphereCollider>();
			reach.isTrigger = true;
			reach.radius = 5;
			EarthProjectile shockwave = quake.AddComponent<EarthProjectile>();
			shockwave.hitPoints = 10;
			Host.Frame();
			// Placed at the same offset from the enemy as the blast, so the pieces fly the same
			// way.
			shockwave.Reset(enemy.container.position + new Vector3(-3, 3, 0));
			for (int i = 0; i < 5 && !enemy.died; i++)
			{
				Host.Frame();
			}
			Assert.True(enemy.died);
			AssertPiecesFlyDownRight();
		}

		[Fact]
		public void APooledLightningShotSentAgainWithinASecondOfItsEndFliesOn()
		{
			GameObject bolt = new GameObject("Lightning");
			bolt.AddComponent<Rigidbody>();
			bolt.AddComponent<TrailRenderer>().material = (Material)Resources.Load("Materials/Trail", typeof(Material));
			GameObject plane = new GameObject("Plane");
			plane.AddComponent<MeshRenderer>();
			plane.transform.parent = bolt.transform;
			LightningProjectile lightning = bolt.AddComponent<LightningProjectile>();
			Host.Frame();
			Character.ProjectileLaunchInfo launch = new Character.ProjectileLaunchInfo();
			launch.direction = 1;
			// Woken with 0.5 as the last argument, the shot's plane is hidden 35 frames later.
			// Woken again with 5, it is shown, still enabled and moving right faster than 20.
			lightning.WakeUp(launch, Vector3.zero, 0, 0.5f);
			Host.Frames(35);
			Assert.False(plane.renderer.enabled);
			lightning.WakeUp(launch, Vector3.zero, 0, 5);
			Host.Frames(60);
			Assert.True(plane.renderer.enabled);
			Assert.True(lightning.enabled);
			Assert.True(bolt.rigidbody.velocity.x > 20);
		}

		[Fact]
		public void AShotFiredAsThePlayerIsKilledStillKillsAnEnemyWithoutAnError()
		{
			// Sets the private static field showInstructions to false through reflection before
			// booting.
			typeof(LevelController).GetField("showInstructions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			LevelController level = Booted(1);
			PlayerPrefs.SetString("hasShownTutorial", "true");
			// Waits up to 1000 frames for the level to reach GAME.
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
			// The player is killed right after the shot leaves, with 1 hit point and a hit of 1.
			player.hit(1);
			Host.Frames(100);
			End();
			Assert.True(enemy.died);
			// log comes from the Play helpers and holds what was logged during the test.
			Assert.DoesNotContain("[error]", log.ToString());
		}
	}
}
