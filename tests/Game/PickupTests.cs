/*
 * Tests pickups on level 3. Five kills drop a pizza slice that adds a life when walked over. A
 * bandana from the element spawner changes the player's type, keeps its hit points and counts as
 * collected.
 */
using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class PickupTests
	{
		public PickupTests()
		{
			Host.Reset();
		}

		/// <summary>
		/// Holds the arrow key toward x for up to 300 frames, until the player is within 0.2 of it.
		/// </summary>
		static void WalkTo(Character player, float x)
		{
			KeyCode key = x > player.container.position.x ? KeyCode.RightArrow : KeyCode.LeftArrow;
			Input.SetKey(key, true);
			for (int i = 0; i < 300 && Mathf.Abs(player.container.position.x - x) > 0.2f; i++)
			{
				Host.Frame();
			}
			Input.SetKey(key, false);
		}

		[Fact]
		public void FiveKillsDropAPizzaSliceThatGivesALifeAndABandanaTransformsThePlayer()
		{
			LevelController level = Level(3);
			Character player = Player();
			player.hitPoints = 3;
			CharacterSpawner spawner = level.transform.Find("EnemySpawner3").GetComponent<CharacterSpawner>();
			for (int i = 0; i < 5; i++)
			{
				// Checked before each spawn, so no slice exists until the fifth kill.
				Assert.Null(GameObject.Find("PizzaSlice(Clone)"));
				spawner.spawn(ResourceLoader.GetPrefabRef("Characters/Character_FOOT_SOLDIER"), 0.1f, "");
				Host.Frames(90);
				spawner.lastObjectSpawned.GetComponent<Character>().kill();
			}
			GameObject slice = GameObject.Find("PizzaSlice(Clone)");
			WalkTo(player, slice.transform.position.x);
			Host.Frames(30);
			Assert.False(slice);
			// Picking up the slice raises hit points from 3 to 4.
			Assert.Equal(4, player.hitPoints);

			ElementSpawner bandanas = level.transform.Find("ElementSpawner").GetComponent<ElementSpawner>();
			// Auto-spawn is off, so the one pickup spawned by hand is the only one.
			bandanas.autoSpawn = false;
			bandanas.gameObject.SetActive(true);
			ElementPickup pickup = bandanas.spawn().GetComponent<ElementPickup>();
			// The pickup's type differs from the player's TURTLE, so the change can be seen.
			Assert.NotEqual(EElement.TURTLE, pickup.type);
			WalkTo(player, pickup.transform.position.x);
			Host.Frames(5);
			Assert.False(pickup);
			Assert.Equal(pickup.type, level.player.type);
			// The changed player keeps the 4 hit points it had.
			Assert.Equal(4, level.player.hitPoints);
			Assert.Equal(1, level.numElementsCollected);
		}
	}
}
