/*
 * Spawns prefabs on a repeating timer or on request, at a random point along a horizontal span.
 * Update counts the time since the last spawn and calls spawn, which asks the subclass preSpawn
 * for an object, falls back to a random entry of the list, instantiates it beside the spawner and
 * hands it to postSpawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * General spawner system used to spawn all characters into the level when it starts
 * and used for spawning other things later on in the game such as bananas and bandanas.
 */
public class Spawner : MonoBehaviour 
{
	public List<GameObject> objectsToSpawn;
	
	public float delay;
	
	// This the time that has to elapse before we spawn another item.
	public float timeBetweenSpawns = 2;
	
	// If this is set to true the spawner will not spawn another item until the last spawned item has been destroyed.
	public bool waitForPrevObjectDestroyed;
	
	// This is the amount which we allow the object to pass to one side of its position. This is measured by a single unit.
	public float xRange = 0;
	
	// Spawns automatically on a timer.
	public bool autoSpawn = true;
	
	[HideInInspector]
	public GameObject lastObjectSpawned;
	
	private float lastSpawnTime;
	
	private bool hasSpawned;
	
	private float timeVariation;
	
	protected virtual void Start()
	{
		// Backdating by one interval makes the first timed spawn come delay seconds after start.
		lastSpawnTime = Time.time - timeBetweenSpawns + delay;
	}

	void Update()
	{
		if(!autoSpawn)
			return;
		
		if(waitForPrevObjectDestroyed && lastObjectSpawned)
		{
			// While the last object lives the clock keeps restarting, so the next spawn comes a
			// full interval after that object is destroyed.
			lastSpawnTime = Time.time;
			return;	
		}
		
		if(!enabled)
		{
			// This property, not the component flag, is what pauses spawning; while it is paused
			// the clock is held back, so spawning resumes delay seconds after it is turned on
			// again.
			lastSpawnTime = Time.time - timeBetweenSpawns + delay;
			return;
		}

        if(Time.time > lastSpawnTime + timeBetweenSpawns + timeVariation)
		{
			lastSpawnTime = Time.time;
			spawn();
		}
	}
	
    /*
        Creates and spawns an object at this Spawner's location, unless we are still waiting
        for the last spawned object to be destroyed.
    */
	public GameObject spawn(GameObject objectToSpawn = null)
	{
		//If we're supposed to wait until the last object we spawned is destroyed, we
        //can return if the object still exists
		if(waitForPrevObjectDestroyed && lastObjectSpawned)
			return null;
		
		preSpawn(ref objectToSpawn);
		
		// The random offset set below lies between -2 and 2, so with the default interval of 2 the
		// next timed spawn comes 0 to 4 seconds later.
		hasSpawned = true;

        //varies the interval until the next periodic spawn
        timeVariation 	= UnityEngine.Random.Range(-2F, 2F);
	
		// When preSpawn supplies nothing, the list must hold at least one prefab.
		if(!objectToSpawn)
			objectToSpawn = objectsToSpawn[UnityEngine.Random.Range(0, objectsToSpawn.Count)];
		
		lastObjectSpawned = (GameObject)GameObject.Instantiate(objectToSpawn, pos, this.transform.rotation);
        // The spawned object is parented to the spawner's parent, so it is a sibling of the
        // spawner rather than a child.
        lastObjectSpawned.transform.parent = this.gameObject.transform.parent;
        
		postSpawn(lastObjectSpawned);

		return lastObjectSpawned;
	}
	
	/**
	 * Called just before the object is spawned
	 */
	protected virtual void preSpawn(ref GameObject objectToSpawn)
	{}
	
	/**
	 * Called just after the object has been spawned, the object is passed in for optional parameters
	 */
	protected virtual void postSpawn(GameObject objectSpawned)
	{}
	
	public Vector3 pos
	{
		get { return transform.position + Vector3.left * (xRange / 2) + (UnityEngine.Random.value * (Vector3.right * xRange)); }
	}
	
	
	
	
	[HideInInspector]
	private bool _enabled = true;
	public bool enabled
	{
		get { return _enabled; }
		set 
		{
			_enabled = value;
			
			if(!value)
			{
				Destroy(lastObjectSpawned);
			}
		}
	}
	
	protected virtual void OnDrawGizmos()
	{
		if(xRange == 0)
			return;
		
		Vector3 start 	= transform.position + Vector3.left * (xRange / 2);
		Vector3 end 	= transform.position + Vector3.right * (xRange / 2);
		
		Gizmos.color = GetComponent<SphereGizmo>().colour;

		Gizmos.DrawLine(start, end);
		
		Gizmos.DrawSphere(start, 0.15F);
		Gizmos.DrawSphere(end, 0.15F);

	}
}
