/*
 * Drives a level's player through key and on-screen input and checks positions and state-machine
 * states after counted frames; a bare StateMachine subclass that logs its enter and exit callbacks
 * is tested as well. Each test starts from Host.Reset in the constructor. The movement test builds
 * level 3 through Play.Level, waits in Play.Player for a landed player, then reads State after
 * each stretch of frames, so the order of the steps carries position and state from one check to
 * the next.
 */
using UnityEngine;
using Xunit;
using static Tests.Game.Play;
using EState = CharacterStateMachine.EState;

namespace Tests.Game
{
	public class PlayerControlTests
	{
		public PlayerControlTests()
		{
			Host.Reset();
		}

		enum Lamp { INACTIVE, ON }

		class LampMachine : StateMachine
		{
			public string log = "";

			public LampMachine()
			{
				// The first callback runs on entering the state and the third on leaving it, as
				// the expected log shows; ON has only an enter callback.
				addState(Lamp.INACTIVE, () => log += "dark,", null, () => log += "/dark,");
				addState(Lamp.ON, () => log += "on,", null, null);
			}
		}

		[Fact]
		public void AFreshMachineEntersARegisteredStateNamedInactive()
		{
			LampMachine lamp = new LampMachine();

			// The expected log traces these calls: the first enters INACTIVE even on a fresh
			// machine, the repeat adds nothing, and the move to ON runs INACTIVE's exit before
			// ON's enter.
			lamp.setState(Lamp.INACTIVE);
			lamp.setState(Lamp.INACTIVE);
			lamp.setState(Lamp.ON);

			Assert.Equal("dark,/dark,on,", lamp.log);
			Assert.Equal(Lamp.ON, lamp.currentStateId);
		}

		[Fact]
		public void PlayerRunsJumpsDoubleJumpsClimbsWallsAndLadders()
		{
			Level(3);
			Character player = Player();
			Assert.Equal("Character_TURTLE(Clone)", player.name);
			Transform body = player.container;
			Vector3 start = body.position;
			Assert.True(player.colliders.isGrounded);

			Hold(KeyCode.RightArrow, 25);
			// Twenty-five frames of the right arrow must carry the body 3.5 to 4.1 units with its
			// height unchanged to one decimal.
			Assert.InRange(body.position.x - start.x, 3.5f, 4.1f);
			Assert.Equal(start.y, body.position.y, 1);
			// The on-screen control runs the same way as the key.
			PlayerController touch = (PlayerController)player.controller;
			float x = body.position.x;
			touch.onscreen_Left = true;
			Host.Frames(25);
			touch.onscreen_Left = false;
			Assert.InRange(x - body.position.x, 3f, 4.1f);
			Host.Frames(10);

			// Jump, then a second jump in the fall.
			Input.SetKey(KeyCode.UpArrow, true);
			Host.Frames(2);
			Assert.Equal(EState.JUMP, State(player));
			Input.SetKey(KeyCode.UpArrow, false);
			float apex = 0;
			// The apex is sampled each frame while the jump lasts; the loop ends on the first
			// other state, which must be FALL.
			while (State(player) == EState.JUMP)
			{
				Host.Frame();
				apex = Mathf.Max(apex, body.position.y);
			}
			Assert.InRange(apex, 3f, 4.2f);
			Assert.Equal(EState.FALL, State(player));
			// Two frames of the key while falling start the double jump; one more press and 80
			// frames follow before the player must be IDLE.
			Hold(KeyCode.UpArrow, 2);
			Assert.True(player.hasDoubleJumped);
			Assert.Equal(EState.JUMP, State(player));
			Hold(KeyCode.UpArrow, 1);
			Host.Frames(80);
			Assert.Equal(EState.IDLE, State(player));

			// Into the left wall: climb while held, slide once the climb time is used, fall when let go.
			Input.SetKey(KeyCode.LeftArrow, true);
			// The x bound ends the loop if no wall climb has started before x -25.
			while (State(player) != EState.WALLCLIMB && body.position.x > -25)
			{
				Host.Frame();
			}
			// The left wall's inner face is at x -20 (centre -20.5, width 1), so the body stops
			// 0.3 to 0.4 short of it.
			Assert.InRange(body.position.x, -19.7f, -19.6f);
			Host.Frames(50);
			Assert.Equal(EState.WALLCLIMB, State(player));
			Assert.True(body.position.y > 4);
			Host.Frames(60);
			Assert.Equal(EState.WALLSLIDE, State(player));
			Input.SetKey(KeyCode.LeftArrow, false);
			Host.Frames(100);
			Assert.Equal(EState.IDLE, State(player));
			// Height 0 is the top of the ground box.
			Assert.Equal(0, body.position.y, 1);

			// A ladder takes the player up and into the background plane.
			GameObject ladder = Box("Ladder", new Vector3(-15, 2.5f, 0), new Vector3(1, 5, 1), "Default");
			ladder.collider.isTrigger = true;
			ladder.AddComponent<Ladder>().top = 5;
			Input.SetKey(KeyCode.RightArrow, true);
			while (State(player) != EState.LADDER_CLIMB && body.position.x < -10)
			{
				Host.Frame();
			}
			Input.SetKey(KeyCode.RightArrow, false);
			Assert.Equal(EState.LADDER_CLIMB, State(player));
			Host.Frames(100);
			// The climb must end on the plane at z 4 with the player idle.
			Assert.Equal(4, body.position.z);
			Assert.Equal(EState.IDLE, State(player));
		}
	}
}
