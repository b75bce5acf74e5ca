/*
 * Base for input sources. Each button property reports false unless a subclass overrides it, and
 * isLocked starts true, so a controller gives no input until something clears it.
 */
using UnityEngine;

public abstract class CharacterController : MonoBehaviour
{
	public bool isLocked = true;
	
	
	public virtual bool isLeftPressed { get { return false; }}
	
	
	public virtual bool isRightPressed { get { return false;}}
	
	
	public virtual bool isJumpPressed { get { return false; }}
	
	
	public virtual bool isAttackPressed { get { return false; }}
}
