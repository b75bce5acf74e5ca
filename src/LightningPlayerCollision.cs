/*
 * The hit sensor of a LightningProjectile (on a child object the projectile makes): while enabled,
 * the first character other than the shooter that enters its trigger is hit with the projectile's
 * hit points and knockback, and the shot ends.
 */
using UnityEngine;

public class LightningPlayerCollision : MonoBehaviour
{
	public LightningProjectile lp;
	public Collider source;

	void Awake()
	{
		SphereCollider sensor = gameObject.AddComponent<SphereCollider>();
		sensor.isTrigger = true;
		sensor.radius = 0.3f;
	}

	void OnTriggerEnter(Collider collider)
	{
		if (!enabled || collider == source)
		{
			return;
		}
		Character character = collider.GetComponentInChildren<Character>();
		if (!character)
		{
			return;
		}

		Vector3 knockback = new Vector3(Mathf.Sign(lp.rigidbody.velocity.x) * lp.knockback.x, lp.knockback.y);
		if (lp.knockbackEffect == LightningProjectile.EKnockbackEffect.BLAST)
		{
			knockback = new Vector3(ProjectileKnockbackType.RANDOM_DIRECTION, 20);
		}
		else if (lp.knockbackEffect == LightningProjectile.EKnockbackEffect.ZERO_GRAVITY)
		{
			knockback = new Vector3(ProjectileKnockbackType.ZERO_GRAVITY, 0);
		}

		character.hit(lp.hitPoints, knockback);
		enabled = false;
		lp.Destroy();
	}
}
