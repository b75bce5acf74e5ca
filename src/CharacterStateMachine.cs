/*
 * Drives one character's movement through states, each registered with start, update and end
 * callbacks and an animation name. Each update reads the character's input and collider flags,
 * moves it and switches state; setState runs the old state's end before the new state's start.
 * Shared fields remember the wall just climbed, the facing at a wall jump, and the ladder and
 * directions that ladder climbs and depth moves need, which outside code sets before entering
 * those states.
 */
using UnityEngine;

public class CharacterStateMachine : StateMachine
{
	public enum EState
	{
		INACTIVE,
		IDLE,
		RUN,
		JUMP,
		FALL,
		WALLCLIMB,
		WALLSLIDE,
		TRANSFORM,
		FALL_OFF_LEVEL,
		LADDER_CLIMB,
		Z_TRANSITION,
	}
	
	
	private Character target;
	
	/// <summary>
	/// True only from a jump off a wall climb until that jump ends, since jumpEnd clears the
	/// recorded facing.
	/// </summary>
	private bool jumpedWhileWallClimbing { get { return directionFacingWhenWallClimbJumped != 0; } }
	private int directionFacingWhenWallClimbJumped;
	/// <summary>
	/// Climb time and the double jump are refreshed only on a different wall, so grabbing the same
	/// wall again keeps the time already spent.
	/// </summary>
	private Transform lastWallClimbed;

	/// <summary>
	/// +1 climbs up and -1 climbs down; ladderClimbStart reads it, so set it before entering
	/// LADDER_CLIMB.
	/// </summary>
	public int ladderClimbDirection = 0;
	/// <summary>
	/// +1 moves toward the background plane and -1 moves toward the ladder's depth.
	/// </summary>
	public int zTransitionDirection = 0;

	/// <summary>
	/// Must be set before a ladder climb or a -1 depth move; it is cleared when those moves leave
	/// the ladder.
	/// </summary>
	public Ladder ladder = null;
	
	public CharacterStateMachine(Character target)
	{
		this.target = target;
		
		addState(EState.IDLE, idleStart, idleUpdate, idleEnd, "idle");
		
		addState(EState.RUN, runStart, runUpdate, runEnd, "run");
		
		addState(EState.JUMP, jumpStart, jumpUpdate, jumpEnd, "jump_up");
		
		addState(EState.FALL, fallStart, fallUpdate, fallEnd, "jump_down");
		
		addState(EState.WALLCLIMB, wallclimbStart, wallclimbUpdate, wallclimbEnd, "run");
		
		addState(EState.WALLSLIDE, wallslideStart, wallslideUpdate, wallslideEnd, "wall_cling");
		
		addState(EState.TRANSFORM, transformStart, transformUpdate, transformEnd, "spin");
		
		addState(EState.FALL_OFF_LEVEL, fallOffLevelStart, fallOffLevelUpdate, fallOffLevelEnd, "jump_down");

		addState(EState.LADDER_CLIMB, ladderClimbStart, ladderClimbUpdate, ladderClimbEnd, "run");
		
		addState(EState.Z_TRANSITION, zTransitionStart, zTransitionUpdate, zTransitionEnd, "run");
	}
	
	private void idleStart()
	{
		target.animator.setAnim("idle", 0.2f, true);
		target.controller.isLocked = false;
	}
	
	private void idleUpdate()
	{
		if(target.controller.isLeftPressed || target.controller.isRightPressed)
		{

			// Pressing into a wall without canWallClimb falls through, so the character stays idle
			// instead of running into the wall.
			if( ( target.colliders.isTouchingLeftWall && target.controller.isLeftPressed ) || 
				( target.colliders.isTouchingRightWall && target.controller.isRightPressed ) )
			{
				if(target.canWallClimb)
				{
					setState(EState.WALLCLIMB);
					return;
				}
			}
			else
			{			
				setState(EState.RUN);
				return;
			}
		}
		
		if(target.colliders.isGrounded && target.controller.isJumpPressed)
		{
			setState(EState.JUMP);
			return;
		}
		
		if(target.controller.isAttackPressed)
		{
			target.attack();
			return;
		}
	}
	
	private void idleEnd()
	{
		
	}
	
	private void runStart()
	{
		// A roll is left to finish, with run queued after it.
		if(target.animator.currentAnim.name != "roll")
			target.animator.setAnim("run", 0.2f, true);
		else
			target.animator.queueAnim("run", 0.2f);
	}
	
	private void runUpdate()
	{

		bool isRunning = target.move();

		// This uses facing, not input, so a character running into a wall either climbs it or
		// stops.
		if( ( target.colliders.isTouchingLeftWall && target.facing < 0 ) || ( target.colliders.isTouchingRightWall && target.facing > 0 ) )		
		{
			if(target.canWallClimb)
				setState(EState.WALLCLIMB);
			else
				setState(EState.IDLE);
			
			return;
		}

		if(target.colliders.isGrounded && target.controller.isJumpPressed)
		{
			setState(EState.JUMP);
			return;
		}
		
		// A false result from move ends the run.
		if(!isRunning)
		{
			setState(EState.IDLE);
			return;
		}
		
		if(!target.colliders.isGrounded)
		{
			setState(EState.FALL);
			return;
		}

		if(target.controller.isAttackPressed)
		{
			target.attack();
			return;
		}
	}
	
	private void runEnd()
	{

	}
	
	private void jumpStart()
	{
		if(Facades<AudioFacade>.Instance != null)
			Facades<AudioFacade>.Instance.PlaySound("pl_jump", target.transform, true, 1, false);
		
		target.animator.setAnim("jump_up", 0.2f, true);
		
        // Only the vertical velocity is replaced, so horizontal momentum is kept; double jumps
        // from other states enter here too.
        target.container.rigidbody.velocity = new Vector3( target.container.rigidbody.velocity.x, Character.PLAYER_JUMP_HEIGHT, target.container.rigidbody.velocity.z );
	}
	
	private void jumpUpdate()
	{
		// Movement is skipped only while holding back into the wall just jumped from; for example,
		// after a jump facing -1, holding left against the left wall does not move the character.
		if((!target.controller.isLeftPressed || directionFacingWhenWallClimbJumped != -1 || !target.colliders.isTouchingLeftWall) &&
		  (!target.controller.isRightPressed || directionFacingWhenWallClimbJumped != 1 || !target.colliders.isTouchingRightWall))
		{
			target.move();
		}
		
		// Velocity turning downward marks the apex.
		if(target.container.rigidbody.velocity.y < 0)
		{
			setState(EState.FALL);
			return;
		}
		
		if(!jumpedWhileWallClimbing && ((target.controller.isLeftPressed && target.colliders.isTouchingLeftWall) || 
		    (target.controller.isRightPressed && target.colliders.isTouchingRightWall)) && 
		    target.canWallClimb && target.wallClimbTime < target.maxWallClimbTime)		
		{
			setState(EState.WALLCLIMB);
			return;
		}
		
		if(target.controller.isAttackPressed)
		{
			target.attack();
			return;
		}
	}
	
	private void jumpEnd()
	{
		directionFacingWhenWallClimbJumped = 0;
	}
	
	
	private void fallStart()
	{
		target.lastJumpApex = target.container.transform.position.y;
		target.animator.setAnim("jump_down", 0.3f, true);
	}
	
	private void fallUpdate()
	{
		target.move();
		
		// No setState here; moving on from the fall is left to land.
		if(target.colliders.isGrounded)
		{
			target.land();
			return;
		}

		if(target.controller.isJumpPressed && !target.hasDoubleJumped)
		{
			if(Facades<AudioFacade>.Instance != null)
				Facades<AudioFacade>.Instance.PlaySound("pl_double_jump", target.transform, true, 1, false);
			
			target.hasDoubleJumped = true;
			target.lastDoubleJumpTime = Time.time;
			
			// setState runs jumpStart, which sets jump_up; the two lines after it replace that
			// with the launch animation, so they must follow the state change.
			setState(EState.JUMP);
			
			target.animator.setAnim("jump_launch", 0.1f, true);
			target.animator.queueAnim("jump_down", 0.2f);
			return;
		}
		
		// Facing must match the wall; a spent climb timer turns the grab into a slide.
		if( (target.colliders.isTouchingLeftWall && target.controller.isLeftPressed && target.facing == -1) || 
		    (target.colliders.isTouchingRightWall && target.controller.isRightPressed && target.facing == 1))
		{
			if(target.canWallClimb && target.wallClimbTime < target.maxWallClimbTime)
				setState(EState.WALLCLIMB);
			else
				setState(EState.WALLSLIDE);

			return;
		}
		
		if(target.controller.isAttackPressed)
		{
			target.attack();
			return;
		}

	}
	
	private void fallEnd()
	{

	}
	
	private void wallclimbStart()
	{
		target.animator.setAnimSpeed("run", 2);
		target.animator.setAnim("run", 0.2f, true);
		
		if(target.colliders.leftWallCollider.isColliding && target.colliders.leftWallCollider.collidingWith != lastWallClimbed)
        {
            lastWallClimbed = target.colliders.leftWallCollider.collidingWith;
			
			target.wallClimbTime = 0;
			target.hasDoubleJumped = false;
		}
		else if(target.colliders.rightWallCollider.isColliding && target.colliders.rightWallCollider.collidingWith != lastWallClimbed)
		{
            lastWallClimbed = target.colliders.rightWallCollider.collidingWith;
			
			target.wallClimbTime = 0;
			target.hasDoubleJumped = false;
		}
		
		target.facing = target.colliders.isTouchingLeftWall ? -1 : 1;
		target.desiredTilt = 50;

	}
	
	private void wallclimbUpdate()
	{
		// Velocity is zeroed each frame and the position is moved directly, so gravity never
		// builds up during the climb.
		target.container.rigidbody.velocity = Vector3.zero;
		
		
		target.wallClimbTime += Time.deltaTime;
		
		if(target.colliders.isTouchingCeiling ||target.wallClimbTime >= target.maxWallClimbTime)
		{
			// The timer is pinned at its limit, so later grabs of this wall slide instead of
			// climbing.
			target.wallClimbTime = target.maxWallClimbTime;
			setState(EState.WALLSLIDE);
			return;
		}
		
		if(target.controller.isJumpPressed && !target.hasDoubleJumped)
		{
			// Recording the facing keeps jumpUpdate from pushing back into or grabbing this wall
			// again.
			directionFacingWhenWallClimbJumped = target.facing;
			
			if(Facades<AudioFacade>.Instance != null)
				Facades<AudioFacade>.Instance.PlaySound("pl_double_jump", target.transform, true, 1, false);
			
			target.hasDoubleJumped = true;
			target.lastDoubleJumpTime = Time.time;
			
			setState(EState.JUMP);
			
			target.animator.setAnim("jump_launch", 0.1f, true);
			target.animator.queueAnim("jump_down", 0.2f);
			return;
		}
		
		// Climb speed falls linearly with the time used: with a limit of 1 second, at 0.25 seconds
		// it is 75% of wallClimbSpeed.
		if((target.colliders.isTouchingRightWall && target.controller.isRightPressed) || (target.colliders.isTouchingLeftWall && target.controller.isLeftPressed))
			target.container.transform.position += 
            target.wallClimbSpeed * Vector3.up * ( target.maxWallClimbTime - target.wallClimbTime ) / target.maxWallClimbTime * Time.deltaTime;

		else
		{
			setState(EState.FALL);
			// Letting go turns the character away from the wall as it falls.
			target.facing = -target.facing;
		}
	}
	
	private void wallclimbEnd()
	{
		target.animator.setAnimSpeed("run", target.runAnimSpeed);
		target.desiredTilt = 0;
	}
	
	private void wallslideStart()
	{
		target.animator.setAnim("wall_cling", 0.2f, true);
		// Clinging faces away from the wall, which is the opposite of climbing.
		target.facing = target.colliders.isTouchingLeftWall ? 1 : -1;
	}
	
	private void wallslideUpdate()
	{
		target.container.rigidbody.velocity = Vector3.zero;
		
		if(target.controller.isJumpPressed && !target.hasDoubleJumped)
		{
			if(Facades<AudioFacade>.Instance != null)
				Facades<AudioFacade>.Instance.PlaySound("pl_double_jump", target.transform, true, 1, false);
			
			target.hasDoubleJumped = true;
			target.lastDoubleJumpTime = Time.time;
			
			setState(EState.JUMP);
			
			target.animator.setAnim("jump_launch", 0.1f, true);
			target.animator.queueAnim("jump_down", 0.2f);
			return;
		}
		
		// The two ifs nest, so falling happens only when neither side has its wall touched with
		// its direction held.
		if(!target.colliders.isTouchingRightWall || !target.controller.isRightPressed)
		if(!target.colliders.isTouchingLeftWall || !target.controller.isLeftPressed)
		{
			setState(EState.FALL);
			return;
		}
		
		if(target.colliders.isGrounded)
		{
			target.land();
			return;
		}
		
		if(target.controller.isAttackPressed)
		{
			target.attack();
			return;
		}
	}
	
	private void wallslideEnd()
	{

	}
	
	private void transformStart()
	{	
		// start of the animation	
		target.animator.setAnim("spin", 0, true);
		// once finished jump down
		target.animator.queueAnim("jump_down", 0.3f);
				
        // Three quarters of the jump velocity, which is 14.25.
        target.container.rigidbody.velocity = new Vector3( target.container.rigidbody.velocity.x, Character.PLAYER_JUMP_HEIGHT * 0.75f, target.container.rigidbody.velocity.z );
        
		// transformEnd clears this flag, so every way out of the spin ends bullet time.
		if(target.doBulletTimeOnTransform)
			LevelController.Instance.isTransformCam = true;
	}
	
	private void transformUpdate()
	{
		// once the spin has finished, fall
		if(target.animator.animation["spin"].normalizedTime >= 1)
			setState(EState.FALL);

		// The spin-end check above does not return, so this check, the attack check and move still
		// run in the same frame and can change state again.
		if((target.colliders.isTouchingLeftWall && target.facing < 0) || 
		   (target.colliders.isTouchingRightWall && target.facing > 0))
		{			
			if(target.canWallClimb)
				setState(EState.WALLCLIMB);
			else
				setState(EState.FALL);
				
			return;
		}
		
		// Attacking cuts the spin short, except for TURTLE_GOLD and SENSEI.
		if(target.controller.isAttackPressed && target.type != EElement.TURTLE_GOLD && target.type != EElement.SENSEI)
		{
			setState(EState.FALL);
			return;
		}
		
		target.move();
	}
	
	private void transformEnd()
	{
		if(target.doBulletTimeOnTransform)
			LevelController.Instance.isTransformCam = false;
	}
	
	private void fallOffLevelStart()
	{
		if(target.isHuman)
			LevelController.Instance.camera.target = null;
		
		// fellOffLevel runs by name on the character 0.3 seconds later.
		target.Invoke("fellOffLevel", 0.3f);		
	}
	
	private void fallOffLevelUpdate()
	{
		
	}
	
	private void fallOffLevelEnd()
	{
		
	}

	private void ladderClimbStart()
	{
		// A speed of 2 times the direction plays the run animation backwards when climbing down;
		// gravity is off for the climb.
		target.animator.setAnimSpeed("run", 2 * ladderClimbDirection);
		target.animator.setAnim("run", 0.2f, true);
		
		target.container.rigidbody.useGravity = false;

	}
	
	private void ladderClimbUpdate()
	{
		target.container.rigidbody.velocity = Vector3.zero;
		target.container.transform.position += ladderClimbDirection*target.ladderClimbSpeed*Vector3.up*Time.deltaTime;

		// The turn transform is set to -90 degrees about y every frame.
		target.turn.localEulerAngles = 90 * Vector3.down;

		if (ladderClimbDirection > 0) {
			// At the top the height snaps to ladder.top and the character moves into the
			// background.
			if (target.container.transform.position.y >= ladder.top) {
				target.container.transform.position = new Vector3(target.container.transform.position.x, ladder.top, target.container.transform.position.z);
				zTransitionDirection = 1;
				setState(EState.Z_TRANSITION);
			}
		} else {
			if (target.container.transform.position.y < ladder.bottom) {
				// Below the bottom only z changes, to the foreground plane, and then a downward
				// push of 5 starts the fall; ladderClimbEnd turns gravity back on.
				target.container.transform.position = new Vector3(target.container.transform.position.x, target.container.transform.position.y, LevelController.Instance.foregroundPlaneZ);
				target.container.rigidbody.velocity = Vector3.down * 5;
				setState(EState.FALL);
				ladder = null;
			}
		}
	}
	
	private void ladderClimbEnd()
	{
		target.animator.setAnimSpeed("run", target.runAnimSpeed);

		target.container.rigidbody.useGravity = true;
	}

	private void zTransitionStart()
	{
		target.animator.setAnim("run", 0.2f, true);
	}
	
	private void zTransitionUpdate()
	{
		// ladderClimbEnd has turned gravity back on, so velocity is zeroed each frame while depth
		// changes directly.
		target.container.rigidbody.velocity = Vector3.zero;
		target.container.transform.position += zTransitionDirection*target.zTransitionSpeed*Vector3.forward*Time.deltaTime;

		target.turn.localEulerAngles = 90 * (zTransitionDirection == 1 ? Vector3.down : Vector3.up);

		if (zTransitionDirection > 0) {
			// Moving toward the background ends at its plane in idle; moving back ends at the
			// ladder's depth and starts a downward climb.
			if (target.container.transform.position.z >= LevelController.Instance.backgroundPlaneZ) {
				target.container.transform.position = new Vector3(target.container.transform.position.x, target.container.transform.position.y, LevelController.Instance.backgroundPlaneZ);
				setState(EState.IDLE);
				ladder = null;
			}
		} else {
			if (target.container.transform.position.z <= ladder.transform.position.z) {
				target.container.transform.position = new Vector3(target.container.transform.position.x, target.container.transform.position.y, ladder.transform.position.z);
				ladderClimbDirection = -1;
				setState(EState.LADDER_CLIMB);
			}
		}
	}
	
	private void zTransitionEnd()
	{

	}
}
