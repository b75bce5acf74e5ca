/*
 * A bouncing projectile that is pooled and reused. Start builds its physics body: a sphere
 * collider with a fully bouncy, frictionless material, plus a child object that carries
 * LightningPlayerCollision. Start then puts the projectile to sleep. WakeUp detaches it, places
 * and aims it, and fires it with a single force. Update turns the visible plane to match the
 * velocity, scrolls the trail texture and ends the shot once its lifetime runs out. Destroy spawns
 * the impact effect and hides the projectile. Sleep, invoked one second later, reattaches it to
 * its original parent and disables everything until the next WakeUp.
 */
using UnityEngine;

public class LightningProjectile : MonoBehaviour
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC ENUMS
    //
    //_____________________________________________________________________________________________ 

    public enum EKnockbackEffect
    {
        NONE,
        BLAST,
        ZERO_GRAVITY,
    }

    //_____________________________________________________________________________________________
    //
    #endregion
    #region PUBLIC MEMBERS
    //
    //_____________________________________________________________________________________________

    //_____________________________________________________________________________________________
    //
    #endregion
    #region PRIVATE MEMBERS
    //
    //_____________________________________________________________________________________________

    public float speed = 30;
    public float lifetime = 0.5f;
    public float hitPoints = 1.0f;
    public Vector2 knockback;
    public LightningProjectile.EKnockbackEffect knockbackEffect;

    /// <summary>
    /// Either 1 or -1, as set by WakeUp. It flips the horizontal part of the launch vector.
    /// </summary>
    [HideInInspector]
    public int direction = 1;

    /// <summary>
    /// Launch vector computed in WakeUp. It is kept so that Update can scroll the trail by its x
    /// part.
    /// </summary>
    private Vector3 speedVector = Vector3.zero;

    public GameObject impactPrefab;
    private float spawnTime = 0.0f;

    private Transform plane;
    public TrailRenderer trail;
    /// <summary>
    /// Parent captured in Start. WakeUp clears the parent so the projectile moves in world space,
    /// and Sleep restores it.
    /// </summary>
    private Transform parent;
    private LightningPlayerCollision lpc;
    /// <summary>
    /// Set by Destroy and cleared by WakeUp. It makes the lifetime check in Update call Destroy
    /// only once during the second before Sleep runs.
    /// </summary>
    private bool isBeingDestroyed = false;

    //_____________________________________________________________________________________________
    //
    #endregion
    #region STANDARD MONO BEHAVIOUR METHODS
    //
    //_____________________________________________________________________________________________

    void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Projectile Bounce");
        parent = transform.parent;
        plane = transform.Find("Plane");
        trail = GetComponent<TrailRenderer>();

        rigidbody.useGravity = false;
        // Freezing Z keeps shots in the game's plane, and freezing rotation stops bounces from
        // spinning the body.
        rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        gameObject.AddComponent<SphereCollider>();
        collider.material = new PhysicMaterial();
        collider.material.bounciness = 1;
        collider.material.dynamicFriction = 0;
        collider.material.staticFriction = 0;
        // Because friction combines by minimum and bounce by maximum, the zero friction and full
        // bounciness win against any other material, so bounces keep their speed.
        collider.material.frictionCombine = PhysicMaterialCombine.Minimum;
        collider.material.bounceCombine = PhysicMaterialCombine.Maximum;
        ((SphereCollider)collider).radius = 0.2f;
        ((SphereCollider)collider).center = Vector3.zero;

        // This child receives a LightningPlayerCollision with a back reference to this projectile.
        // WakeUp gives it the shooter and enables it.
        GameObject playerCollision = new GameObject();
        playerCollision.transform.parent = transform;
        playerCollision.transform.localPosition = Vector3.zero;
        playerCollision.transform.eulerAngles = Vector3.zero;
        lpc = playerCollision.AddComponent<LightningPlayerCollision>();
        lpc.lp = this;

        // Every pooled projectile therefore starts hidden and disabled.
        Sleep();
    }

    void Sleep()
    {
        transform.parent = parent;
        rigidbody.Sleep();
        collider.enabled = false;
        trail.enabled = false;
        plane.renderer.enabled = false;
        lpc.enabled = false;
        enabled = false;
    }

    /// <summary>
    /// Start must have run first, because this method uses the collider, trail, plane and lpc set
    /// up there.
    /// </summary>
    public void WakeUp(Character.ProjectileLaunchInfo launchInfo, Vector3 position, float rotation, float lifetime)
    {
        this.lifetime = lifetime;
        this.isBeingDestroyed = false;
        CancelInvoke("Sleep");

        lpc.source = launchInfo.source;

        spawnTime = Time.time;
        transform.parent = null;

        direction = launchInfo.direction;
        transform.position = position;
        transform.rotation = Quaternion.identity;
        lpc.enabled = true;
        // A leftward shot is turned 180 degrees about the vertical axis through the shooter, which
        // also mirrors its position to the shooter's other side.
        if (direction == -1) transform.RotateAround(launchInfo.source.transform.position, Vector3.up, 180);

        // rotation is in degrees, and (Vector3.forward * rotation).z is just rotation. With speed
        // 30: direction -1 and rotation 0 give (-30, 0, 0), while rotation 90 gives about (0, 30,
        // 0) whatever the direction.
        speedVector = Vector3.right * Mathf.Cos((Vector3.forward * rotation).z * Mathf.PI / 180) * speed * direction + Vector3.up * Mathf.Sin((Vector3.forward * rotation).z * Mathf.PI / 180) * speed;
        collider.enabled = true;
        trail.enabled = true;
        rigidbody.WakeUp();
        
        // Clearing velocity first means every shot starts from the same force alone.
        rigidbody.velocity = Vector3.zero;
        // This is a default-mode force applied once, so the resulting speed depends on mass and
        // the fixed time step. With mass 1 and a 0.02 s step, 30 * 50 * 0.02 gives 30 units per
        // second.
        rigidbody.AddForce(speedVector * 50);
        plane.renderer.enabled = true;
        enabled = true;
    }

    //_____________________________________________________________________________________________

    void Update()
    {
        if (rigidbody && speed > 0.1f)
        {
            // Orient to match velocity
            plane.eulerAngles = Vector3.forward * Mathf.Atan2(rigidbody.velocity.y, rigidbody.velocity.x) * 180 / Mathf.PI;
        }
        if (gameObject.GetComponent<TrailRenderer>() && Time.timeScale == 1)
        {
            // The offset grows with Time.time. With direction 1 and speedVector.x of 30, it is
            // -300 times the elapsed seconds. It only changes while timeScale is exactly 1.
            gameObject.GetComponent<TrailRenderer>().material.SetTextureOffset("_MainTex", new Vector2(-direction * speedVector.x * Time.time * 10, 0));
        }
        if (!isBeingDestroyed && Time.time > spawnTime + lifetime)
        {
            Destroy();
        }
    }

    //_____________________________________________________________________________________________
    //
    #endregion
    #region PUBLIC METHODS
    //
    //_____________________________________________________________________________________________ 

    //_____________________________________________________________________________________________

    public void Destroy()
    {
        if (impactPrefab)
        {
            Instantiate(impactPrefab, transform.position, transform.rotation);
        }
        // The trail stays enabled until Sleep, so it keeps rendering for that second while the
        // body no longer moves or collides.
        plane.renderer.enabled = false;
        collider.enabled = false;
        rigidbody.velocity = Vector3.zero;
        isBeingDestroyed = true;
        // A WakeUp during this second cancels the pending Sleep call.
        Invoke("Sleep", 1.0f);
    }

    //_____________________________________________________________________________________________
    //
    #endregion
    #region END OF CLASS
    //
    //_____________________________________________________________________________________________
    #endregion

}
