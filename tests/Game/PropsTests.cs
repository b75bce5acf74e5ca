/*
 * Checks level props against the running game: a manhole cover set into a metal floor in level 3,
 * and small standalone behaviours on bare game objects. The manhole test rebuilds the ground with
 * a gap, lets Play.Player land the character, then uses WalkTo and the Sounds count to check
 * footstep audio, a particle burst, and the cover's freeze, drop and removal. The second test runs
 * its props one after another, each checked after a counted number of frames, and sets the time
 * scale back to 1 once its part is done.
 */
using System;
using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class PropsTests
	{
		public PropsTests()
		{
			Host.Reset();
		}

		/// <summary>
		/// Counts live OneShotAudio objects whose name starts with "Sound " followed by the given
		/// prefix.
		/// </summary>
		static int Sounds(string prefix)
		{
			return Array.FindAll((OneShotAudio[])UnityEngine.Object.FindSceneObjectsOfType(typeof(OneShotAudio)), s => s.name.StartsWith("Sound " + prefix)).Length;
		}

		static void WalkTo(Character player, float x)
		{
			// The direction is chosen once, so a walk that passes x is not turned back; the loop
			// stops within 0.2 units of x or after 300 frames.
			KeyCode key = x > player.container.position.x ? KeyCode.RightArrow : KeyCode.LeftArrow;
			Input.SetKey(key, true);
			for (int i = 0; i < 300 && Mathf.Abs(player.container.position.x - x) > 0.2f; i++)
			{
				Host.Frame();
			}
			Input.SetKey(key, false);
		}

		[Fact]
		public void AManholeFallsWhenSteppedOnSurfacesSoundStepsAndEmittersBurst()
		{
			LevelController level = Level(3);
			// A hole from x 3.2 to 4.8 under a cover flush with the ground.
			UnityEngine.Object.DestroyImmediate(GameObject.Find("Ground"));
			// The left box spans x -20 to 3.2 and carries a METAL surface, the right one 4.8 to
			// 20; the cover, 1.5 wide at x 4, spans 3.25 to 4.75.
			Box("Ground", new Vector3(-8.4f, -0.5f, 0), new Vector3(23.2f, 1, 10)).AddComponent<Surface>().type = ESurfaceType.METAL;
			Box("Ground", new Vector3(12.4f, -0.5f, 0), new Vector3(15.2f, 1, 10));
			GameObject cover = Box("Manhole", new Vector3(4, -0.05f, 0), new Vector3(1.5f, 0.1f, 2));
			cover.AddComponent<Rigidbody>();
			Manhole manhole = cover.AddComponent<Manhole>();
			Character player = Player();

			player.FootStep();
			// A footstep on the metal floor must leave exactly one sound with the metal footstep
			// prefix.
			Assert.Equal(1, Sounds("pl_fs_metal_0"));

			ParticleSystem drips = GameObject.Find("Drips").GetComponent<ParticleSystem>();
			WalkTo(player, -4);
			// By the time the player reaches x -4 the emitter named Drips must hold five
			// particles.
			Assert.Equal(5, drips.particleCount);

			Host.Frames(5);
			// Before anyone steps on it, the cover's rigidbody is frozen in position and rotation.
			Assert.Equal(RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation, cover.rigidbody.constraints);
			Input.SetKey(KeyCode.RightArrow, true);
			// While the cover stays on the Level layer it must not move from y -0.05; the loop
			// ends once it leaves that layer or after 200 frames.
			for (int i = 0; i < 200 && cover.layer == LayerMask.NameToLayer("Level"); i++)
			{
				Host.Frame();
				Assert.Equal(-0.05f, cover.transform.position.y, 3);
			}
			Input.SetKey(KeyCode.RightArrow, false);
			Assert.Equal(LayerMask.NameToLayer("Manhole"), cover.layer);
			Assert.Equal(RigidbodyConstraints.None, cover.rigidbody.constraints);
			Host.Frames(10);
			// Released, the cover drops below y -0.5 within ten frames; 150 frames later its
			// Manhole component is destroyed, which Unity's object truth test reports as false.
			Assert.True(cover.transform.position.y < -0.5f);
			Host.Frames(150);
			Assert.False(manhole);
		}

		[Fact]
		public void SmallBehavioursOfTheLevelsProps()
		{
			GameObject prop = new GameObject("Prop");
			prop.transform.position = new Vector3(1, 2, 3);
			prop.AddComponent<PositionLocker>();
			RandomRotator rotator = prop.AddComponent<RandomRotator>();
			rotator.amount = 10;
			Host.Frame();
			Vector3 angles = prop.transform.eulerAngles;
			Assert.NotEqual(Vector3.zero, angles);
			// Forward must stay within 0.35 of its unrotated direction, a chord that allows a turn
			// of about 20 degrees (2 sin(θ/2) = 0.35).
			Assert.True(Vector3.Distance(Quaternion.Euler(angles) * Vector3.forward, Vector3.forward) < 0.35f);
			prop.transform.position = Vector3.zero;
			Host.Frame();
			// After the object is moved to the origin, one frame with PositionLocker must return
			// it to (1, 2, 3).
			Assert.Equal(new Vector3(1, 2, 3), prop.transform.position);

			GameObject spinner = new GameObject("Spinner");
			TimeScaleIndependantTransformer mover = spinner.AddComponent<TimeScaleIndependantTransformer>();
			mover.position = Vector3.right;
			Time.timeScale = 0.1f;
			Host.Frames(50);
			// At time scale 0.1, 50 frames still carry the object 1 unit along x, so its motion
			// ignores the scale; the scale is reset because it is shared state.
			Assert.Equal(1, spinner.transform.position.x, 3);
			Time.timeScale = 1;

			GameObject animated = new GameObject("Animated");
			Animation animation = animated.AddComponent<Animation>();
			animation.clip = (AnimationClip)Resources.Load("Animations/idle", typeof(AnimationClip));
			AnimationOffsetter offsetter = animated.AddComponent<AnimationOffsetter>();
			offsetter.delay = 0.5f;
			offsetter.timescale = 2;
			// The 0.5 s delay must end between frame 20 and frame 35; ten frames later the clip
			// plays at the timescale of 2 and its time is 0.7 to 0.85.
			Host.Frames(20);
			Assert.False(animation["idle"].enabled);
			Host.Frames(15);
			Assert.True(animation["idle"].enabled);
			Host.Frames(10);
			Assert.Equal(2, animation["idle"].speed);
			Assert.InRange(animation["idle"].time, 0.7f, 0.85f);
			// With an offset, playback begins there.
			offsetter.offset = 0.5f;
			offsetter.delay = 0;
			// Do restarts playback with the new offset and no delay, so one frame later the
			// normalized time sits just past 0.5.
			offsetter.Do();
			Host.Frame();
			Assert.InRange(animation["idle"].normalizedTime, 0.5f, 0.6f);

			GameObject smoke = new GameObject("Smoke");
			smoke.AddComponent<AnimDestroyer>();
			// DestroyGO, reached by SendMessage, must remove the object by the next frame.
			smoke.SendMessage("DestroyGO");
			Host.Frame();
			Assert.False(smoke);
		}
	}
}
