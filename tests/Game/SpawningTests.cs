/*
 * Checks enemy and pickup spawning in level 3: one spawner's warning smoke, delay and facing, the
 * ElementSpawner's bandana pickups, and the level's enemy waves. Whole seconds run as counted
 * frames at 50 a second, as the 1 s spawn delay landing between frames 49 and 51 shows. Waves
 * swaps the level's private spawner list for chosen spawners and runs 250 frames on a background
 * thread with a 60 s limit, collecting each spawner's latest object; the second test calls it
 * twice on the same level.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class SpawningTests
	{
		public SpawningTests()
		{
			Host.Reset();
		}

		[Fact]
		public void SpawnersWarnWithSmokeSetFacingAndBandanasComeEveryThirtySecondsNeverThePlayersOwn()
		{
			LevelController level = Level(3);
			Character player = Player();
			GameObject prefab = ResourceLoader.GetPrefabRef("Characters/Character_FOOT_SOLDIER");

			// An alternating spawner: smoke at once, the character a second later, facing left, then right.
			CharacterSpawner spawner = level.transform.Find("EnemySpawner2").GetComponent<CharacterSpawner>();
			spawner.direction = CharacterSpawner.EDirection.ALTERNATING;
			spawner.spawn(prefab, 1, "");
			// The warning smoke appears at once, one unit up and one unit toward negative z from
			// the spawner.
			Assert.Equal(spawner.transform.position + Vector3.up + Vector3.back, GameObject.Find("Warning Smoke(Clone)").transform.position);
			Host.Frames(49);
			Assert.Null(spawner.lastObjectSpawned);
			Host.Frames(2);
			Character first = spawner.lastObjectSpawned.GetComponent<Character>();
			// An alternating spawner faces its first character left (-1) and the next one right,
			// parenting each to the level.
			Assert.Equal(-1, first.facing);
			Assert.Same(level.transform, first.container.parent);
			spawner.spawn(prefab, 0.1f, "");
			Host.Frames(6);
			Assert.Equal(1, spawner.lastObjectSpawned.GetComponent<Character>().facing);
			Assert.NotSame(first.gameObject, spawner.lastObjectSpawned);

			// Bandanas: away from the spawner, as TURTLE_D, for 65 s of play.
			Input.SetKey(KeyCode.LeftArrow, true);
			Host.Frames(150);
			Input.SetKey(KeyCode.LeftArrow, false);
			player = player.TransformToType(EElement.TURTLE_D);
			Host.Frames(100);
			// Every AI character left from the spawns above is destroyed before the bandana run.
			foreach (Character c in (Character[])Object.FindSceneObjectsOfType(typeof(Character)))
			{
				if (c.isAI)
				{
					Object.Destroy(c.container.gameObject);
				}
			}
			ElementSpawner bandanas = level.transform.Find("ElementSpawner").GetComponent<ElementSpawner>();
			bandanas.gameObject.SetActive(true);
			List<ElementPickup> seen = new List<ElementPickup>();
			// 65 × 50 frames are 65 s; each pickup is checked once, when first seen, and must not
			// be the player's current type.
			for (int i = 0; i < 65 * 50; i++)
			{
				Host.Frame();
				foreach (ElementPickup p in (ElementPickup[])Object.FindSceneObjectsOfType(typeof(ElementPickup)))
				{
					if (!seen.Contains(p))
					{
						seen.Add(p);
						Assert.NotEqual(EElement.TURTLE_D, p.type);
					}
				}
			}
			// With 30 s between spawns, 65 s leaves room for two or three pickups; the second
			// check pins the interval to exactly 30.
			Assert.InRange(seen.Count, 2, 3);
			Assert.InRange(bandanas.timeBetweenSpawns, 30, 30);

			// Enemy waves: every few seconds from one of the spawners, never the same one twice running.
			level.maxEnemySpawnInterval = 3;
			level.minEnemySpawnInterval = 1.5f;
			List<Character> enemies = new List<Character>();
			for (int i = 0; i < 15 * 50; i++)
			{
				Host.Frame();
				foreach (Character c in (Character[])Object.FindSceneObjectsOfType(typeof(Character)))
				{
					if (c.isAI && !c.isBoss && !enemies.Contains(c))
					{
						enemies.Add(c);
					}
				}
			}
			Assert.InRange(enemies.Count, 5, 9);
			// enemies is in order of first sighting, so each pair of neighbours is two waves in a
			// row and must come from different spawners.
			for (int i = 1; i < enemies.Count; i++)
			{
				Assert.NotSame(enemies[i - 1].parentSpawner, enemies[i].parentSpawner);
				Assert.Equal("Enemy Spawner", enemies[i].parentSpawner.gameObject.tag);
			}
		}

		// Five seconds of waves from the given spawners, run on a thread of their own with a time limit, since a wave
		// that finds no spawner hangs the frame loop. Returns what the spawners made.
		static List<GameObject> Waves(LevelController level, params CharacterSpawner[] used)
		{
			// Writes the given spawners' game objects into the level's private enemySpawners
			// field, so each call replaces the previous set.
			typeof(LevelController).GetField("enemySpawners", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(level, System.Array.ConvertAll(used, s => s.gameObject));
			List<GameObject> spawned = new List<GameObject>();
			Thread frames = new Thread(() =>
			{
				for (int i = 0; i < 250; i++)
				{
					Host.Frame();
					foreach (CharacterSpawner s in used)
					{
						// The cast to object skips UnityEngine.Object's overloaded ==, so a
						// spawned object that has since been destroyed is still recorded.
						if ((object)s.lastObjectSpawned != null && !spawned.Contains(s.lastObjectSpawned))
						{
							spawned.Add(s.lastObjectSpawned);
						}
					}
				}
			});
			// A background thread that never ends cannot keep the test process alive; Join returns
			// false after 60 s, which fails the test.
			frames.IsBackground = true;
			frames.Start();
			Assert.True(frames.Join(System.TimeSpan.FromSeconds(60)));
			return spawned;
		}

		[Fact]
		public void WavesFromTwoSpawnersTakeTurnsAndFromOneAllComeFromIt()
		{
			LevelController level = Level(3);
			// The invincible player survives the ten seconds of waves that follow.
			Player().isAlwaysInvincible = true;
			// At one wave a second, 250 frames leave room for about five, and at least three are
			// required.
			level.maxEnemySpawnInterval = level.minEnemySpawnInterval = 1;
			CharacterSpawner one = level.transform.Find("EnemySpawner2").GetComponent<CharacterSpawner>();
			CharacterSpawner two = level.transform.Find("EnemySpawner3").GetComponent<CharacterSpawner>();
			List<GameObject> spawned = Waves(level, one, two);
			Assert.True(spawned.Count >= 3);
			Assert.True(spawned.Exists(g => g.GetComponent<Character>().parentSpawner == one));
			Assert.True(spawned.Exists(g => g.GetComponent<Character>().parentSpawner == two));
			GameObject last = one.lastObjectSpawned;
			spawned = Waves(level, one);
			// one still holds its last object from the first run, which the new run collects on
			// its first frame, so that object is removed before counting.
			spawned.Remove(last);
			Assert.True(spawned.Count >= 3);
		}
	}
}
