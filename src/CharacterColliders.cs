/*
 * Builds four probe objects, each with a CharacterCollider, around a character's collider and
 * reports whether each one currently touches something. The constructor needs a transform that has
 * a collider, because every probe is sized and placed from its bounds. All probes sit under one
 * "Colliders" child on the layer named "Level Only". AiController reads the wall flags to turn
 * around. The sound methods pick one touched object and ask its Surface component to play the
 * matching sound.
 */
using UnityEngine;

public class CharacterColliders
{
	public CharacterCollider floorCollider;
	public CharacterCollider ceilingCollider;
	public CharacterCollider leftWallCollider;
	public CharacterCollider rightWallCollider;
	
	
	/// <summary>
	/// Positions are measured from the transform's origin: the floor sits at the origin, the
	/// ceiling at the full collider height, and the walls at half height. The layout therefore fits
	/// a collider whose bottom is at that origin.
	/// </summary>
	public CharacterColliders(Transform transform)
	{
		GameObject newGameObject;
		
		GameObject colliderParent = new GameObject("Colliders");
		colliderParent.transform.parent = transform;
		colliderParent.transform.localPosition = Vector3.zero;
		
		// Floor
		newGameObject = new GameObject("floorCollider");
		floorCollider = newGameObject.AddComponent<CharacterCollider>();
		newGameObject.layer = LayerMask.NameToLayer("Level Only");
		newGameObject.transform.parent = colliderParent.transform;
		newGameObject.transform.localPosition = Vector3.zero;
		// The floor probe is half the collider width by 0.5 high and is centred on the origin, so
		// it reaches below the character's base.
		newGameObject.transform.localScale = new Vector3(transform.collider.bounds.size.x / 2, 0.5f, transform.collider.bounds.size.z);
		
		// Ceiling
		newGameObject = new GameObject("ceilingCollider");
		ceilingCollider = newGameObject.AddComponent<CharacterCollider>();
		newGameObject.layer = LayerMask.NameToLayer("Level Only");
		newGameObject.transform.parent = colliderParent.transform;
		newGameObject.transform.localPosition = Vector3.up * transform.collider.bounds.size.y;
		newGameObject.transform.localScale = new Vector3(transform.collider.bounds.size.x / 2, 0.2f, transform.collider.bounds.size.z);
		
		// Left wall
		newGameObject = new GameObject("leftWallCollider");
		leftWallCollider = newGameObject.AddComponent<CharacterCollider>();
		newGameObject.layer = LayerMask.NameToLayer("Level Only");
		newGameObject.transform.parent = colliderParent.transform;
		// For example, with a collider 1 wide and 2 high, the left probe sits at (-0.5, 1, 0) and
		// the right at (0.5, 1, 0), each 0.1 wide and 1 high.
		newGameObject.transform.localPosition = new Vector3(-transform.collider.bounds.extents.x, transform.collider.bounds.size.y / 2, 0);
		newGameObject.transform.localScale = new Vector3(.1f, transform.collider.bounds.size.y / 2, transform.collider.bounds.size.z);
		
		// Right wall
		newGameObject = new GameObject("rightWallCollider");
		rightWallCollider = newGameObject.AddComponent<CharacterCollider>();
		newGameObject.layer = LayerMask.NameToLayer("Level Only");
		newGameObject.transform.parent = colliderParent.transform;
		newGameObject.transform.localPosition = new Vector3(transform.collider.bounds.extents.x, transform.collider.bounds.size.y / 2, 0);
		newGameObject.transform.localScale = new Vector3(.1f, transform.collider.bounds.size.y / 2, transform.collider.bounds.size.z);
	}
	
	
	public bool isGrounded
	{
		get
		{
			return floorCollider.isColliding;
		}
	}
	
	
	public bool isTouchingLeftWall
	{
		get
		{
			return leftWallCollider.isColliding;
		}
	}
	
	
	public bool isTouchingRightWall
	{
		get
		{
			return rightWallCollider.isColliding;
		}
	}
	
	
	public bool isTouchingCeiling
	{
		get
		{
			return ceilingCollider.isColliding;
		}
	}
	
	
	/// <summary>
	/// Picks one touched object in a fixed priority: floor, then left wall, then right wall, then
	/// ceiling. It is null when nothing touches. A character standing against a wall therefore gets
	/// the floor's surface.
	/// </summary>
	private Transform collidingWith
	{
		get
		{
			return floorCollider.collidingWith ?? (leftWallCollider.collidingWith ?? (rightWallCollider.collidingWith
				?? ceilingCollider.collidingWith));
		}
	}
	
	
	/// <summary>
	/// Does nothing when no probe touches anything or when the touched object has no Surface
	/// component. LandSound and RollSound follow the same rule.
	/// </summary>
	public void FootStepSound()
	{
		if (collidingWith)
		{
			Surface surface = collidingWith.GetComponent<Surface>();
			
			if (surface)
			{
				surface.FootStep();
			}
		}
	}
	
	
	public void LandSound()
	{
		if (collidingWith)
		{
			Surface surface = collidingWith.GetComponent<Surface>();
			
			if (surface)
			{
				surface.Land();
			}
		}
	}
	
	
	public void RollSound()
	{
		if (collidingWith)
		{
			Surface surface = collidingWith.GetComponent<Surface>();
			
			if (surface)
			{
				surface.Roll();
			}
		}
	}
}
