/*
 * Spawns a random pickup roughly every thirty seconds, choosing among four elements, from the
 * classic set when level 0 is loaded, and never the player's current type.
 */
using System;
using System.Linq;
using UnityEngine;


/**
 * Specialised spawner used to spawn the bandanas
 */
public class ElementSpawner : Spawner
{
	EElement[] possibleElements = 			new EElement[]
    {
        EElement.TURTLE_D, 
        EElement.TURTLE_L, 
        EElement.TURTLE_M, 
        EElement.TURTLE_R 
    };

    /*
        On the classic level the pickups are spawned from the classic turtles.
    */
    EElement[] possibleElements_Classic =   new EElement[]
    {
        EElement.TURTLE_D_CLASSIC, 
        EElement.TURTLE_L_CLASSIC, 
        EElement.TURTLE_M_CLASSIC, 
        EElement.TURTLE_R_CLASSIC 
    };
	
	void Awake()
	{
		timeBetweenSpawns = 30;
		// Awake runs before the base Start, so these values place the first spawn at a random
		// point within the first thirty seconds.
		delay = UnityEngine.Random.value * timeBetweenSpawns;	
	}
	
	protected override void preSpawn (ref GameObject objectToSpawn)
	{
		EElement element = EElement.FIRE;

        do
        {
            var elements = (LevelLoader.Instance._level == ELevel.CLASSIC) ? possibleElements_Classic : possibleElements;

            // The pick is repeated while it matches the player's type; with four different
            // choices, at least three always pass.
            element = elements[ UnityEngine.Random.Range( 0, elements.Length ) ];
        }
		while(LevelController.Instance.player && element == LevelController.Instance.player.type);
			
	    objectToSpawn = ResourceLoader.GetPrefabRef( "Elements/Pickup_" + element );
	}

	protected override void postSpawn (GameObject objectSpawned)
	{
		if(Facades<AudioFacade>.Instance != null)
			Facades<AudioFacade>.Instance.PlaySound("hud_bandana_spawn", objectSpawned.transform, true, 0.3f, false);
	}
}
