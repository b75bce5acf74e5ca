/*
 * Moves a fired projectile, knocks back the enemies it hits and tears itself down once its
 * lifetime ends. Start moves the projectile under a new "Projectile Parent" object that carries
 * the Rigidbody, plus a bouncy sphere collider when level hits don't destroy it. Physics moves
 * that parent while this object turns to face the velocity. Reset launches it with effects and
 * screen shake, and checkCollision filters contacts by layer. destroy stops the motion and flags
 * the projectile so later contacts are ignored, and Update recycles the parent through
 * ResourceLoader one second after the lifetime ends.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    public enum EKnockbackEffect {
        NONE,
        BLAST,
        ZERO_GRAVITY
    }

    public float screenShakeAmount;

    public Vector2 knockback;

    public EKnockbackEffect knockbackEffect;

    public GameObject[] effects;

    public GameObject impactPrefab;

    public float rotationVariance;

    /// <summary>
    /// The firing collider. Contacts with it are ignored, and Start needs it as the pivot when
    /// direction is -1.
    /// </summary>
    [HideInInspector]
    public Collider source;
    
    public float speed = 30.0f;
    public float lifetime = 0.5f;
    public bool doDestroyOnHitCharacter = true;
    public bool doDestroyOnHitLevel = true;
    public float hitPoints = 1;   
    [HideInInspector]
    public int direction = 1;
    private Vector3 speedVector = Vector3.zero;
	public Vector3 particleSystemOffset = Vector3.zero;
    
    private float spawnTime;
    private bool isBeingDestroyed;
    private int frameNumber;
    private Transform plane;
    private GameObject movement;
    public GameObject particleSystem;
    public Character character;

    Quaternion INIT_rotation;

    void Start() {
        plane = transform.Find("Plane");
        
        // Turns 180 degrees about the source's vertical axis so the shot faces the other way.
        if(direction == -1) {
            transform.RotateAround(source.transform.position, Vector3.up, 180);
        }
        
        movement = new GameObject("Projectile Parent: " + name);
        movement.layer = LayerMask.NameToLayer("Level Only");
        movement.transform.parent = transform.parent;
        movement.transform.position = transform.position;
        transform.parent = movement.transform;
        
            
        INIT_rotation = transform.rotation;

        // Only projectiles that survive level hits get a collider on the parent. It has no
        // friction and full bounciness, so they bounce off the level.
        if(!doDestroyOnHitLevel) {
            movement.AddComponent<SphereCollider>();
            movement.collider.material = new PhysicMaterial();
            movement.collider.material.bounciness = 1;
            movement.collider.material.dynamicFriction = 0;
            movement.collider.material.staticFriction = 0;
            movement.collider.material.frictionCombine = PhysicMaterialCombine.Minimum;
            movement.collider.material.bounceCombine = PhysicMaterialCombine.Maximum;
            ((SphereCollider)movement.collider).radius = 0.2f;
        }
        
        movement.AddComponent<Rigidbody>();
        movement.rigidbody.useGravity = false;
        // Freezing Z keeps motion in the play plane. Rotation is frozen because Update sets the
        // facing itself.
        movement.rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        movement.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        
        Reset();

        if(particleSystem != null) {
            GameObject thisPS = Instantiate(particleSystem) as GameObject;
            thisPS.transform.parent = transform;
            thisPS.transform.localPosition = Vector3.zero + particleSystemOffset;
            thisPS.transform.localRotation *= transform.rotation;
        }
    }
    
    void Reset() {
        spawnTime = Time.time;
    
        if(screenShakeAmount > 0)
            LevelController.Instance.ShakeScreen(screenShakeAmount);
        
        foreach(GameObject effect in effects) {
            Instantiate(effect, transform.position + Vector3.down * 0.98f, transform.rotation);
        }
        
        transform.rotation = INIT_rotation;
        // Adds a random tilt of up to ±rotationVariance degrees about z.
        transform.eulerAngles += Vector3.forward * Random.Range(-rotationVariance, rotationVariance);
        
        // Velocity comes from the z angle. At 0° with speed 30 and direction -1 it is (-30, 0); at
        // 90° it is (0, 30) whatever the direction.
        speedVector = Vector3.right * Mathf.Cos(transform.eulerAngles.z * Mathf.PI / 180) * speed * direction
            + Vector3.up * Mathf.Sin(transform.eulerAngles.z * Mathf.PI / 180) * speed;
            
        // Velocity is zeroed first so the launch comes from this force alone.
        movement.rigidbody.velocity = Vector3.zero;
        movement.rigidbody.AddForce(speedVector * 50);
    }
    
    void Update() {
        frameNumber++;
        
        // Points the object along its velocity, using atan2 converted to degrees.
        if(movement.rigidbody && speed > 0.1f)
            transform.eulerAngles = Vector3.forward * Mathf.Atan2(movement.rigidbody.velocity.y, movement.rigidbody.velocity.x) * 180 / Mathf.PI;
        
        // Scrolls the trail texture only at normal time scale.
        if(gameObject.GetComponent<TrailRenderer>() && Time.timeScale == 1)
            gameObject.GetComponent<TrailRenderer>().material.SetTextureOffset("_MainTex", new Vector2(-direction * speedVector.x * Time.time * 10, 0));
        
        // With lifetime 0.5 and spawning at t=2, destroy runs after t=2.5 and the parent is
        // recycled after t=3.5.
        if(!isBeingDestroyed && Time.time > spawnTime + lifetime) {
            destroy();
        }
        if(Time.time > spawnTime + lifetime + 1.0f) {
             ResourceLoader.Recycle(transform.parent.gameObject);
        }
    }
    
    void OnTriggerEnter(Collider collider) {
        checkCollision(collider);
    }
    
    void OnTriggerStay(Collider collider) {
        checkCollision(collider);
    }
    
    void checkCollision(Collider collider) {
        // Ignores the shooter, and any contact after destroy has run.
        if(collider == source || isBeingDestroyed) return;
        
        string layerName = LayerMask.LayerToName(collider.gameObject.layer);
        switch(layerName) {
            case "Enemy":
            // Enemies are hit only while they are being rendered.
            if(collider.GetComponentInChildren<Renderer>().isVisible) {
                hitCharacter(collider.GetComponentInChildren<Character>());
                if(doDestroyOnHitCharacter) destroy();
            }
            break;
            
            case "Level":
            if(source) {
                // Before the first Update, a level contact less than 0.1 above the shooter's
                // height is ignored, so a shot fired at ground level isn't destroyed as it spawns.
                if(transform.position.y - source.transform.position.y < 0.1f && frameNumber == 0) {
                    break;
                }
            }
            
            if (doDestroyOnHitLevel)
                destroy();

            break;
        }
    }
    
        
	private void hitCharacter(Character character) {
        Vector3 knockback = Vector3.zero;
        // A 50% roll, or the projectile's own character being a gold turtle, makes this hit a
        // BLAST whatever the knockbackEffect field says; later hits roll again.
        EKnockbackEffect effect = knockbackEffect;
        if (Random.value < 0.5f || this.character && this.character.type == EElement.TURTLE_GOLD)
        {
            effect = EKnockbackEffect.BLAST;
        }
        switch(effect) {
            case EKnockbackEffect.BLAST:
            if(Vector3.Distance(transform.position, character.transform.position) < 3) {
                
                // Random.Range with ints excludes the maximum, so values run 0–3: case 0 or 1
                // (half the time), case 2 and case 3 a quarter each.
                switch(Random.Range(0,4)) {
                    case 0:
                    case 1:
                        knockback = new Vector3(0, 8, -20);
                        break;
                    case 2:
                        knockback = new Vector3(0, 10, 10);
                        break;
                    case 3:
                        knockback = new Vector3(ProjectileKnockbackType.RANDOM_DIRECTION, 20);
                    break;
                }
                
            }
            else {
                knockback = (character.transform.position - transform.position).normalized * 20;
            }
            break;
            case EKnockbackEffect.ZERO_GRAVITY:
            knockback = new Vector3(ProjectileKnockbackType.ZERO_GRAVITY, 0);
            break;
            default:
            // The horizontal sign follows the parent's travel direction. Inspector knockback (5,
            // 3) moving left gives (-5, 3).
            knockback = new Vector3(Mathf.Sign(transform.parent.rigidbody.velocity.x) * this.knockback.x, this.knockback.y);
        break;
        }
		
        
        character.hit(hitPoints, knockback);
        
        // Notifies other components on this object of the hit; a receiver isn't required.
        SendMessage("CharacterHit", SendMessageOptions.DontRequireReceiver);
	}

    void destroy() {
        if(impactPrefab) {
            // The impact spawns 0.02 seconds of travel back along the velocity.
            Instantiate(impactPrefab, transform.position - movement.rigidbody.velocity * 0.02f, transform.rotation);
        }
        if(transform.parent.rigidbody)
            movement.rigidbody.velocity = Vector3.zero;
        if(plane) Destroy(plane.gameObject);
        isBeingDestroyed = true;
    }
}
