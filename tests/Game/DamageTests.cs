using UnityEngine;
using Xunit;
using static Tests.Game.Play;
using EState = CharacterStateMachine.EState;

namespace Tests.Game
{
	public class DamageTests
	{
		public DamageTests()
		{
			Host.Reset();
		}

		[Fact]
		public void HitsFlashShakeAndSlowDeathBreaksIntoPiecesAndAFallCostsALifeThenRespawns()
		{
			LevelController level = Level(3);
			// The enemy's art has a flashable shader.
			ResourceLoader.GetPrefabRef("Characters/Character_FOOT_SOLDIER").GetComponentInChildren<MeshRenderer>().sharedMaterial.SetFloat("_Blend", 0);
			Character player = Player();
			player.hitPoints = 5;
			CharacterSpawner spawner = level.transform.Find("EnemySpawner4").GetComponent<CharacterSpawner>();
			spawner.spawn(ResourceLoader.GetPrefabRef("Characters/Character_FOOT_SOLDIER"), 0.1f, "");
			Host.Frames(80);
			Character enemy = spawner.lastObjectSpawned.GetComponent<Character>();
			enemy.hitPoints = 2;
			Material skin = enemy.GetComponentInChildren<MeshRenderer>().material;

			enemy.hit(1);
			Host.Frame();
			Assert.Equal(1, enemy.hitPoints);
			Assert.True(skin.GetFloat("_Blend") > 0.5f);
			Host.Frames(20);
			Assert.Equal(0, skin.GetFloat("_Blend"));
			// Held white, then let go with no flash running: the skin goes back to its colours.
			Flasher flasher = enemy.GetComponent<Flasher>();
			flasher.whiteOverride = true;
			Host.Frame();
			Assert.Equal(1, skin.GetFloat("_Blend"));
			flasher.whiteOverride = false;
			Host.Frame();
			Assert.Equal(0, skin.GetFloat("_Blend"));
			enemy.hit(1, new Vector3(0, 10, 10));
			Assert.True(enemy.died);
			GameObject piece = GameObject.Find("Cloned piece: body");
			Assert.Equal(LayerMask.NameToLayer("Collateral"), piece.layer);
			Assert.True(piece.rigidbody.velocity.z > 4);
			Host.Frame();
			Assert.Null(GameObject.Find("Enemy"));
			Host.Frames(250);
			Assert.Null(GameObject.Find("Cloned piece: body"));

			// A hit on the player shakes the screen (the level's emitters burst) and slows time for a second of real time;
			// the player keeps facing the way it was going.
			ParticleSystem drips = GameObject.Find("Drips").GetComponent<ParticleSystem>();
			Hold(KeyCode.LeftArrow, 2);
			player.hit(1);
			Assert.Equal(4, player.hitPoints);
			Assert.Equal(5, drips.particleCount);
			Assert.Equal(0.1f, Time.timeScale);
			Host.Frames(51);
			Assert.Equal(1f, Time.timeScale);
			Host.Frames(10);
			Assert.Equal(-1, player.facing);

			// Off the level: a life lost, then a new turtle of the same type at the respawn point.
			Object.Destroy(GameObject.Find("Ground"));
			Host.Frames(60);
			Assert.Equal(EState.FALL_OFF_LEVEL, State(player));
			Assert.Equal(3, player.hitPoints);
			Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 10));
			Host.Frames(160);
			Character respawned = LevelController.Instance.player;
			Assert.NotSame(player, respawned);
			Assert.Equal(EElement.TURTLE, respawned.type);
			Assert.Equal(3, respawned.hitPoints);
			Assert.Equal(0, respawned.container.position.x, 1);
		}
	}
}
