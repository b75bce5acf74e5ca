/*
 * Human input source: each button reads true when its key in Keys or its onscreen flag is set, and
 * false while locked. The onscreen flags are public so touch controls such as PlayerControls_Move
 * can set them.
 */
using UnityEngine;

// Requires character component
// Controlled by input

public class PlayerController : CharacterController
{
	public bool onscreen_Left;
	public bool onscreen_Right;
	public bool onscreen_Jump;
	public bool onscreen_Attack;
	
	public override bool isLeftPressed
	{
		get
		{
			if (isLocked)
				return false;

			return Keys.left || onscreen_Left;
		}
	}
	public override bool isRightPressed
	{
		get
		{
			if (isLocked)
				return false;

			return Keys.right || onscreen_Right;
		}
		
	}
	public override bool isJumpPressed
	{
		get
		{
			if (isLocked)
				return false;
			
			return Keys.jump || onscreen_Jump;
		}
	}
	public override bool isAttackPressed
	{
		get
		{
			if (isLocked)
				return false;
			
			return Keys.attack || onscreen_Attack;
		}
	}
}
