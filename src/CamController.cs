/*
 * Keeps the camera following a target. Each Update smooths the camera's own frame delta from real
 * time, then eases the position toward a point targetDistanceFromTarget behind the target along
 * world z and lifted by yOffset. It also eases the Euler angles, carries the audio controller
 * along, and adds a decaying shake. shake and flare only set values that Update then winds down.
 * The flare works by raising bloom above the values captured in Awake. SnapToPos sets the same
 * state with no easing.
 */
using UnityEngine;


public class CamController : MonoBehaviour
{

  public const float REGULAR_FOLLOW_EASE = 0.15f;
  public const float BOSS_FOLLOW_EASE = 0.4f;
  public const float INTRO_FOLLOW_EASE = 1f;
  
  public const float REGULAR_Y_OFFSET = 1.5f;
  public const float SLOW_MO_Y_OFFSET = -1f;
  
  public const float OVERVIEW_DIST = 25f;
  public const float DEFAULT_DIST = 10f;
  public const float INTRO_DIST = 7f;
  public const float KILL_CAM_DIST = 7f;
  public const float SPECIAL_TRANSFORM_DIST = 5f;
  public const float BELL_ZOOM_DIST = 8f;
  
  private const float SHAKE_SPEED = 80.0f;
  private const float SHAKE_DECAY_TIME = 0.15f;
  private const float FLARE_INTENSITY = 2.0f;
  private const float FLARE_THRESHOLD = 0.0f;
  private const float FLARE_DECAY_TIME = 0.5f;
  
  private const float PLAYER_POINTER_FOLLOW_TIME = 0.0f;
  
  private const float ANGLE_EASE_GAMEPLAY = 0.5f;
  private const float ANGLE_EASE_QUICK = 0.2f;
  private const float MAX_ANGLES_SPEED = 50;
  
  private const float X_MULTIPLY = 1.0f;
  private const float Y_MULTIPLY = 1.0f;

  public Transform target;
  
  public static Vector3 SLOW_MO_EULER_ANGLES = Vector3.right * -23f;
  public static Vector3 REGULAR_EULER_ANGLES = Vector3.zero;
  
  /// <summary>
  /// The distance is measured along world -z, not along the view direction.
  /// </summary>
  public float targetDistanceFromTarget = DEFAULT_DIST;
  [System.NonSerialized]
  public float yOffset = REGULAR_Y_OFFSET;
  /// <summary>
  /// Used as the SmoothDamp smooth time, in seconds, for position.
  /// </summary>
  public float followEase = REGULAR_FOLLOW_EASE;
  
  public Vector3 targetPos;
  public Vector3 targetEulerAngles;
  public Vector3 currentPos;
  public Vector3 currentEulerAngles;
  
  void Awake ()
  {
    if (Facades<AudioFacade>.Instance != null)
    {
      audioController = Facades<AudioFacade>.Instance.audioController;
    }
    
    // The net result of the next steps is that bloom is on while depth of field and antialiasing
    // end up off. The property setter enables them and the later lines disable them again.
    GetComponent<BloomAndLensFlares>().enabled = true;
    fullScreenEffectsEnabled = true;
    
    bloom = GetComponentInChildren<BloomAndLensFlares>();
    if (bloom)
    {
      // These are kept so that the flare can decay back to the starting bloom.
      initBloomIntensity = bloom.bloomIntensity;
      initBloomThreshold = bloom.bloomThreshhold;
    }
    
    if (GetComponent<DepthOfFieldScatter>())
    {
      GetComponent<DepthOfFieldScatter>().enabled = false;
    }
    
    GetComponent<AntialiasingAsPostEffect>().enabled = false;
    
    prevTime = Time.time;
  }
  
  private float angleEase
  {
    get
    {
      // the camera is permanently locked to Neptune during which time it uses the gameplay angle to allow for mouse aiming
      return (LevelController.Instance.player && target == LevelController.Instance.player.transform && !LevelController.Instance.isTransformCam) ?
        ANGLE_EASE_GAMEPLAY : ANGLE_EASE_QUICK;
    }
  }
  
  private bool fullScreenEffectsEnabled
  {
    set
    {
      GetComponent<AntialiasingAsPostEffect>().enabled = value;
      if (GetComponent<DepthOfFieldScatter>())
      {
        GetComponent<DepthOfFieldScatter>().enabled = value;
      }
    }
  }
  
  public void SnapToPos (Vector3 pos, Vector3 eulerAngles, float dist=DEFAULT_DIST)
  {
    // For pos (0,2,0) and dist 10, the camera lands at (0,2,-10). This matches the goal that
    // Update aims for, so no easing follows unless the target moves.
    currentPos = new Vector3(pos.x, pos.y, pos.z - dist);
    targetPos = pos;

    targetDistanceFromTarget = dist;

    transform.position = currentPos;
    transform.eulerAngles = targetEulerAngles = currentEulerAngles = eulerAngles;
  }
  
  private Vector3 posVel;
  private float velRotX, velRotY, velRotZ, velShake;
  private GameObject audioController;
  private BloomAndLensFlares bloom;
  private float initBloomIntensity;
  private float initBloomThreshold;
  
  private float prevTime;
  private float deltaTimeVel;
  private float deltaTime;

  void Update ()
  {
    // Real time is used, so camera easing keeps its pace when Time.timeScale slows gameplay. The
    // raw frame delta is smoothed over 0.1s.
    deltaTime = Mathf.SmoothDamp(deltaTime, Time.realtimeSinceStartup - prevTime, ref deltaTimeVel, 0.1f);
    prevTime = Time.realtimeSinceStartup;

    if (target)
    {
      // the camera has a max depth below which it will not go
      targetPos = target.position + Vector3.up * yOffset;
      // For a fallOff of -20, the point the camera aims for never goes below y -17.
      targetPos.y = Mathf.Max (targetPos.y, LevelController.Instance.fallOff + 3);
    }

    // reduces the calculation on a static camera
    if (Vector3.Distance(currentPos, targetPos - Vector3.forward * targetDistanceFromTarget) > 0.1f)
    {
      // Position only updates while more than 0.1 from the goal. A max speed of 999 effectively
      // leaves speed uncapped.
      currentPos = Vector3.SmoothDamp(currentPos, targetPos - Vector3.forward * targetDistanceFromTarget, ref posVel, followEase, 999f, deltaTime);
      transform.position = currentPos;

      // all 3d sounds will follow the camera
      if (audioController)
      {
        audioController.transform.position = currentPos;
      }
    }

    // angles
    if (target &&
        LevelController.Instance.player &&
        !LevelController.Instance.isTransformCam
    )
    {
      // normal
      targetEulerAngles = Quaternion.LookRotation(target.position + Vector3.up * yOffset - transform.position).eulerAngles;
    }

    // The smooth time is 0.5s when following the player and 0.2s otherwise. Rotation is capped at
    // 50 degrees per second. When the look-at branch above is skipped, targetEulerAngles keeps
    // whatever was last set.
    currentEulerAngles.x = Mathf.SmoothDampAngle(currentEulerAngles.x, targetEulerAngles.x, ref velRotX, angleEase, MAX_ANGLES_SPEED, deltaTime);
    currentEulerAngles.y = Mathf.SmoothDampAngle(currentEulerAngles.y, targetEulerAngles.y, ref velRotY, angleEase, MAX_ANGLES_SPEED, deltaTime);
    currentEulerAngles.z = Mathf.SmoothDampAngle(currentEulerAngles.z, targetEulerAngles.z, ref velRotZ, angleEase, MAX_ANGLES_SPEED, deltaTime);

    transform.eulerAngles = currentEulerAngles;
    
    // shaking
    if (shakeAmount > 0.01f)
    {
      // The offset oscillates along one random direction at 80 rad/s, scaled by the current
      // amount.
      transform.position += shakeOffset * shakeAmount * Mathf.Sin(Time.realtimeSinceStartup * SHAKE_SPEED);
      shakeAmount = Mathf.SmoothDamp(shakeAmount, 0f, ref velShake, SHAKE_DECAY_TIME, 999f, deltaTime);
    }
    else
    {
      // Small residues below 0.01 are zeroed so the shake stops fully.
      shakeAmount = 0;
    }
    
    // flaring
    if ((LevelController.Instance.player != null) && (LevelController.Instance.player.type == EElement.TURTLE_GOLD))
    {
      // For this player type, bloom is pinned every frame, which overrides any flare.
      bloom.bloomIntensity = 1.2f;
      bloom.bloomThreshhold = 0.2f;
    }
    else if (bloom && bloom.bloomIntensity > initBloomIntensity)
    {
      // Intensity falls and threshold rises at rates that restore both in 0.5s. For an initial
      // intensity of 0.5, intensity drops 3 per second from 2. The threshold climbs from 0 to its
      // initial value over the same 0.5s.
      bloom.bloomIntensity += Time.deltaTime * (initBloomIntensity - FLARE_INTENSITY) / FLARE_DECAY_TIME;
      bloom.bloomThreshhold += Time.deltaTime * initBloomThreshold / FLARE_DECAY_TIME;
      
      if (bloom.bloomIntensity < initBloomIntensity)
      {
        // Both values snap back together once intensity undershoots.
        bloom.bloomIntensity = initBloomIntensity;
        bloom.bloomThreshhold = initBloomThreshold;
      }
    }
  }

  private Vector3 shakeOffset;
  private float shakeAmount;

  public void shake (float amount)
  {
    // Each call picks a new random direction and replaces any shake in progress.
    shakeOffset = Random.onUnitSphere;
    // Only half the requested amount is used.
    shakeAmount = amount / 2f;
  }
  
  public void flare ()
  {
    if (bloom)
    {
      bloom.bloomIntensity = FLARE_INTENSITY;
      bloom.bloomThreshhold = FLARE_THRESHOLD;
    }
  }
}
