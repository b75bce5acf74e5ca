/*
 * A reusable ground blast. Start caches its dust particles, meshes and animation offsetters and
 * puts it to sleep; Reset then wakes it at a position, and Update puts it back to sleep half a
 * second later. It can hit only during the first 0.1 seconds after Reset. It hits only visible
 * objects on the "Enemy" layer other than its source, applying damage and a knockback chosen by
 * distance. Reset needs Start to have run first, because it uses the cached particle system and
 * offsetters.
 */
using UnityEngine;

public class EarthProjectile : MonoBehaviour
{
	public float speed = 30;
	private Vector3 speedVector = Vector3.zero;
	private const float lifetime = 0.5f;
	/// <summary>
	/// Time of the last Reset; both the lifetime and the hit window are measured from it.
	/// </summary>
	private float spawnTime = 0;
	public float hitPoints = 1;
	public float screenShakeAmount = 0;
	[HideInInspector]
	public int direction = 1;
	public UnityEngine.Vector2 knockback;
	public EKnockbackEffect knockbackEffect;
	
	[HideInInspector]
	public Collider source;
	private ParticleSystem smokeDust;
	
	private Transform plane;
	private GameObject movement;
	public GameObject particleSystem;
	
	private Quaternion INIT_rotation;
	
	private bool isBeingDestroyed;
	
	private MeshRenderer[] meshes;
	private AnimationOffsetter[] animOffsetters;
	
	void Start()
	{
		smokeDust = transform.FindChild("shockwave dust").gameObject.GetComponent<ParticleSystem>();
		meshes = GetComponentsInChildren<MeshRenderer>();
		animOffsetters = GetComponentsInChildren<AnimationOffsetter>();
		Sleep();
	}
	
	
	public void Reset(Vector3 position)
	{
		spawnTime = Time.time;
		
		if (screenShakeAmount > 0)
		{
			LevelController.Instance.ShakeScreen(screenShakeAmount);
		}
		
		transform.position = position;
		
		smokeDust.Emit(10);
		
		
		collider.enabled = true;
		enabled = true;
		foreach (AnimationOffsetter ao in animOffsetters)
		{
			ao.Do();
		}
	}
	
	
	/// <summary>
	/// Disabling the collider stops trigger events, and disabling the component stops Update until
	/// Reset turns both back on.
	/// </summary>
	private void Sleep()
	{
		collider.enabled = false;
		enabled = false;
	}
	
	void Update()
	{
		if (!isBeingDestroyed)
		{
			if (Time.time > spawnTime + lifetime)
			{
				destroy();
			}
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		checkCollision(collider);
	}
	
	void OnTriggerStay(Collider collider)
	{
		checkCollision(collider);
	}
	
	void checkCollision(Collider collider)
	{
		// Rejects the source's own collider and any contact made more than 0.1 seconds after
		// Reset. OnTriggerStay also routes here, so enemies already inside the blast when it wakes
		// are still hit within that window.
		if (collider == source || isBeingDestroyed || Time.time > spawnTime + 0.1f) return;
		switch (LayerMask.LayerToName(collider.gameObject.layer))
		{
		case "Enemy":
			if (collider.GetComponentInChildren<Renderer>().isVisible)
				hitCharacter(collider.GetComponentInChildren<Character>());
			break;
		}
	}
	
	private void hitCharacter(Character character)
	{
		Vector3 hitVelocity = Vector3.zero;

		if (Vector3.Distance(transform.position, character.transform.position) < 3)
		{
			// Random.Range with ints excludes 4. Cases 0 and 1 together give a 50% chance of (0,
			// 8, -20), and case 2 gives (0, 10, 10). Case 3 sends the random-direction signal with
			// speed 20 that Cloner.getBodyPartClone recognises.
			switch(Random.Range(0,4))
			{
				case 0:
				case 1:
					hitVelocity = new Vector3(0, 8, -20);
					break;
				case 2:
					hitVelocity = new Vector3(0, 10, 10);
					break;
				case 3:
					hitVelocity = new Vector3(ProjectileKnockbackType.RANDOM_DIRECTION, 20);
					break;
			}
		}
		else
		{
			// Targets 3 or more units away are pushed straight away from the blast at speed 20.
			// For example, an enemy 5 units to the right gets (20, 0, 0).
			hitVelocity = (character.transform.position - transform.position).normalized * 20;
		}
		
		character.hit(hitPoints, hitVelocity);
		// Lets other components on this object react to the hit; there is no error if none handles
		// CharacterHit.
		this.SendMessage("CharacterHit", SendMessageOptions.DontRequireReceiver);
	}
	
	private void destroy()
	{
		Sleep();
	}
	
	public enum EKnockbackEffect
	{
		NONE,
		BLAST,
		ZERO_GRAVITY
	}
}
