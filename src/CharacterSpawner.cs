/*
 * Spawns characters and sets which way each one faces, following the chosen direction mode. Its
 * delayed spawn picks a position, shows warning smoke and an optional sound there, then after the
 * delay runs the base spawn with the stored object; postSpawn then moves the new character onto
 * that stored position.
 */
using UnityEngine;

public class CharacterSpawner : Spawner
{
	public enum EDirection
	{
		ALTERNATING,
		LEFT,
		RIGHT,
		RANDOM // sets the facing variable of the object spawned to be randomly left or right,
	};
	
	private int _direction = 1; //1 for right..-1 for left
	
	public EDirection direction;
	

	// Use this for initialization
	protected override void Start () 
	{
		base.Start();

	}

    private Vector3 posToSpawnAt = Vector3.zero;    //This is set only when the spawn function is called from the outside.. 
                                                    //from the CharacterStateController class.

    private GameObject objectToSpawn;

	public void spawn(GameObject objectToSpawn,  float delay, string soundId = "")
    {
        this.objectToSpawn = objectToSpawn;
        // Once set, the stored position stays, so later timed spawns are moved there too; a zero
        // vector counts as unset.
        posToSpawnAt = pos;

        Transform warningSmoke = ResourceLoader.Instantiate( "Effects/Warning Smoke" ).transform;

        warningSmoke.transform.position = posToSpawnAt + Vector3.up + Vector3.back;

		// play start sound
		if(soundId != string.Empty && Facades<AudioFacade>.Instance != null)
		{
			Facades<AudioFacade>.Instance.PlaySound(soundId, pos, true, 0.5f, false);
		}
		
		Invoke("_spawn", delay);
	}

    private void _spawn()
    {
        spawn(objectToSpawn);
    }
	
	// this is where we set the Character's facing variable = _direction 
	protected override void postSpawn (GameObject objectSpawned) 
	{
		switch(direction)
		{
        case EDirection.ALTERNATING:   
			// The field starts at 1, so the first alternating spawn faces left (-1) and the next
			// one faces right.
			_direction *= -1; 
			break;
		case EDirection.LEFT: 
			_direction = -1; 
			break;
		case EDirection.RIGHT: 
			_direction = 1; 
			break;
		case EDirection.RANDOM: 
			// Range(0, 2) returns 0 or 1, which gives -1 or 1.
			_direction = (2 * Random.Range(0, 2) - 1); 
			break;	
		}
		
		objectSpawned.GetComponent<Character>().facing = _direction;
        objectSpawned.GetComponent<Character>().parentSpawner = this;
        
        if (posToSpawnAt != Vector3.zero)
        {
            objectSpawned.transform.position = posToSpawnAt;
        }
	}
	
	private Vector3 prevLinePos;

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		
		switch(direction)
		{
		case EDirection.ALTERNATING:
		case EDirection.RANDOM: 
			DrawArrow(-1);
			DrawArrow(1);
			break;
		case EDirection.LEFT: 
			DrawArrow(-1);
			break;
		case EDirection.RIGHT: 
			DrawArrow(1);
			break;
		}
	}
	
	private void DrawArrow( int dir )
	{
		Gizmos.color = GetComponent<SphereGizmo>().colour;

		LineTo(dir * 0.0f, 0.25f, false); //start the arrow
		LineTo(dir * 0.5f, 0.25f);
		LineTo(dir * 0.5f, 0.5f);
		LineTo(dir * 1.0f, 0.0f);
		LineTo(dir * 0.5f, -0.5f);
		LineTo(dir * 0.5f, -0.25f);
		LineTo(dir * 0.0f, -0.25f);
		LineTo(dir * 0.0f, 0.0f, false);
	}
	
	private void LineTo(float x, float y, bool doDraw = true)
	{
		Vector3 pos = transform.position + new Vector3(x, y);
		
		// The pen position carries over between calls; a false doDraw or a zero previous point
		// only moves it, so each arrow begins without a stray line.
		if(doDraw && prevLinePos != Vector3.zero)
			Gizmos.DrawLine(prevLinePos, pos);

		prevLinePos = pos;
	}

}
