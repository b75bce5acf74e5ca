/*
 * Breaks a character into loose physics pieces. clone walks every skinned and plain mesh under the
 * target, and getBodyPartClone builds a small copy of each with a box collider and rigidbody that
 * flies off and is destroyed a few seconds later. The velocity argument doubles as a signal: an x
 * equal to a ProjectileKnockbackType constant switches to random-direction or zero-gravity
 * behaviour.
 */
using UnityEngine;

public class Cloner
{

	/// <summary>
	/// Probability, per clone call, that pieces whose names contain "leg" stay put. A value of 0.2
	/// gives one call in five.
	/// </summary>
	private static float chanceOfLegsStill = .2f;
	
	
	public static void clone(GameObject target, Vector3 velocity)
	{
		// Rolled once per call, so every leg piece of one target shares the same outcome.
		bool areLegsStill = Random.value < chanceOfLegsStill;
		
		foreach (SkinnedMeshRenderer smr in target.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			getBodyPartClone(smr.gameObject, velocity, areLegsStill);
		}
		
		foreach (MeshFilter mf in target.GetComponentsInChildren<MeshFilter>())
		{
			getBodyPartClone(mf.gameObject, velocity, areLegsStill);
		}
	}
	
	
	private static void getBodyPartClone(GameObject original, Vector3 velocity, bool areLegsStill)
	{
		// In random-direction mode, y carries the speed. For example, (RANDOM_DIRECTION, 20)
		// becomes a random unit vector times 20, with its y forced non-negative so pieces never
		// start moving downward.
		if (velocity.x == ProjectileKnockbackType.RANDOM_DIRECTION)
		{
			velocity = Random.onUnitSphere * velocity.y;
			velocity.y = Mathf.Abs(velocity.y);
		}
		
		GameObject clone = new GameObject("Cloned piece: "  + original.name);
		clone.layer = LayerMask.NameToLayer("Collateral");
		// The piece is placed at the original's world position and rotation under its root object.
		// Its scale is a fixed 0.01 on every axis.
		clone.transform.parent = original.transform.root;
		clone.transform.position = original.transform.position;
		clone.transform.localScale = Vector3.one * .01f;
		clone.transform.rotation = original.transform.rotation;
		
		MeshFilter mf = clone.AddComponent<MeshFilter>();
		if (original.GetComponent<SkinnedMeshRenderer>())
		{
			mf.sharedMesh = original.GetComponent<SkinnedMeshRenderer>().sharedMesh;
		}
		else
		{
			mf.sharedMesh = original.GetComponent<MeshFilter>().sharedMesh;
		}
		
		MeshRenderer mr = clone.AddComponent<MeshRenderer>();
		if (original.GetComponent<SkinnedMeshRenderer>())
		{
			mr.material = original.GetComponent<SkinnedMeshRenderer>().material;
			mr.useLightProbes = original.GetComponent<SkinnedMeshRenderer>().useLightProbes;
		}
		else
		{
			mr.material = original.GetComponent<MeshRenderer>().material;
			mr.useLightProbes = original.GetComponent<MeshRenderer>().useLightProbes;
		}
		
		if (mr.material.HasProperty("_Blend"))
		{
			mr.material.SetFloat("_Blend", 0f);
		}
		
		clone.AddComponent<BoxCollider>();
		Rigidbody rigidbody = clone.AddComponent<Rigidbody>();
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		
		// The name test is case-sensitive and matches the original's name embedded in the clone's
		// name. Still legs move to the "Level Only" layer and get no starting velocity. Every
		// other piece gets a random push of length 5 added to velocity.
		if (areLegsStill && clone.name.Contains("leg"))
		{
			clone.layer = LayerMask.NameToLayer("Level Only");
		}
		else
		{
			rigidbody.velocity = Random.onUnitSphere * 5 + velocity;
		}
		
		if (velocity.x == ProjectileKnockbackType.ZERO_GRAVITY)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.useGravity = false;
		}
		
		// Lifetime is 3 plus Random.value, so each piece lasts between 3 and 4 seconds.
		clone.AddComponent<TimedDestroyer>().StartTimer(3.0f + Random.value, true);
	}
}
