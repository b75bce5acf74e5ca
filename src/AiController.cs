/*
 * Drives a non-player character by reading its Character each frame. Start caches the Character
 * and builds a kill box and a swipe box under the character's turn transform; the input properties
 * and Update both depend on these. Update turns the character at walls and settles contact with
 * another character as either a stomp on this one or a hit on the other. The character walks in
 * its facing direction, and it attacks whenever the swipe box touches a character that is not
 * invincible. All output stops while isLocked is set.
 */
using UnityEngine;

// Requires Character component
// Controlled by other scripts

public class AiController : CharacterController
{
	private Character character;
	private CharacterCollider killCollider;
	private CharacterCollider swipeCollider;
	
	
	/// <summary>
	/// Both boxes are sized from the container collider's world bounds. For example, with 1×2×1
	/// bounds the kill box sits at (0.5, 1) and is 0.5 wide. The swipe box sits at (0.5, 1, 0) and
	/// is 2 wide, so it reaches well past the kill box.
	/// </summary>
	void Start()
	{
		character = GetComponent<Character>();
		
		// Create kill box
		GameObject newGameObject = new GameObject("Kill Collider");
		killCollider = newGameObject.AddComponent<CharacterCollider>();
		newGameObject.layer = LayerMask.NameToLayer("Player Only");
		newGameObject.transform.parent = character.turn.transform;
		newGameObject.transform.localPosition = new Vector3(character.container.collider.bounds.size.x / 2, character.container.collider.bounds.size.y / 2);
		newGameObject.transform.localScale = new Vector3(character.container.collider.bounds.size.x * .5f, character.container.collider.bounds.size.y, character.container.collider.bounds.size.z);
		
		
		newGameObject = new GameObject("Swipe Collider");
		swipeCollider = newGameObject.AddComponent<CharacterCollider>();
		newGameObject.layer = LayerMask.NameToLayer("Player Only");
		newGameObject.transform.parent = character.turn.transform;
		newGameObject.transform.localPosition = new Vector3(character.container.collider.bounds.size.x * .5f, character.container.collider.bounds.size.y / 2, 0);
		newGameObject.transform.localScale = new Vector3(character.container.collider.bounds.size.x * 2, character.container.collider.bounds.size.y, character.container.collider.bounds.size.z);
	}
	
	
	void Update()
	{
		if (isLocked)
		{
			return;
		}
		
		// Hit walls
		if (character.colliders.isTouchingRightWall)
		{
			character.facing = -1;
		}
		if (character.colliders.isTouchingLeftWall)
		{
			character.facing = 1;
		}
		
		// Hit other character
		if (killCollider.collidingWith)
		{
			Character otherCharacter = killCollider.collidingWith.GetComponentInChildren<Character>();
			
			// Jumped on top
			if (killCollider.collidingWith.position.y > this.transform.position.y + 0.1f && otherCharacter.container.rigidbody.velocity.y < 0)
			{
				character.hit(1, Vector3.zero);
				otherCharacter.lastBounceTime = Time.time;
				otherCharacter.ForceJump();
			}
			// Collided with
			else
			{
				// One collision hit every half second
				if (Time.time - otherCharacter.lastBounceTime > 0.5f)
				{
					// Knockback is 5 units horizontally, away from this character. For example,
					// the other at x=3 and this one at x=1 gives +5.
					otherCharacter.hit(1, Vector3.right * Mathf.Sign(killCollider.collidingWith.position.x - this.transform.position.x) * 5);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Facing doubles as the movement input, so this character walks continuously in its facing
	/// direction. A facing of 0 presses neither direction.
	/// </summary>
	public override bool isLeftPressed { get { return (!isLocked && character.facing < 0); }}
	
	
	public override bool isRightPressed { get { return (!isLocked && character.facing > 0); }}
	
	
	public override bool isJumpPressed { get { return false; }}
	
	
	/// <summary>
	/// True only while the swipe box touches something whose child Character is not invincible.
	/// </summary>
	public override bool isAttackPressed { get { return (!isLocked && swipeCollider.collidingWith && !swipeCollider.collidingWith.GetComponentInChildren<Character>().isInvincible); }}
}
