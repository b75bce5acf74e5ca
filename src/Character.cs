/*
 * Drives one platformer character, player or AI, at runtime. Start wraps the model in a container,
 * Turn and Tilt hierarchy with a rigidbody and box collider, then creates the animator, the state
 * machine and an input controller. Each frame, Update reads attack input, eases the turn and tilt
 * rotations, and hands control to the state machine and animator; it also flashes the model before
 * a timed special form expires. The state machine and controllers call back into move, land,
 * attack, ForceJump and LadderHit. Damage flows through hit, fellOffLevel and die, while
 * TransformToType swaps in a new prefab of another element type and carries over facing, spawn
 * time, spawner and hit points.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Character : MonoBehaviour {
	const float PLAYER_RUN_SPEED = 8f;
	public const float PLAYER_JUMP_HEIGHT = 19f;
	
	const float ROLL_FALL_HEIGHT = 3.5f;
	
	const float WEAPON_PARTICLE_SYSTEM_TIMEOUT = 0.25f;
	const float ATTACK_PRESS_TIMEOUT = 0.7f;
	const float TIMEOUT_FLASH_DURATION = 3f;
	const float TIMEOUT_FLASH_SPEED = 5;
	const float FLASH_INTERVAL = 0.7f;
	
	const float DOUBLE_JUMP_RESET_TIME = 1f;
	
	const float FACE_PLAYER_DELAY = 0.2f;
	
	
	
	public bool isAI;
	public float hitPoints;
	public float attackDelay = 0.3f;
	public float attackRepeatRate;
	public int killPoints = 1;
	public Color colour;
	/// <summary>
	/// Turn rate in degrees per second about Y, so a full 180-degree flip takes about 180 / 1176 ≈
	/// 0.15 s.
	/// </summary>
	private Vector3 TURN_SPEED = Vector3.up * 1176;
	/// <summary>
	/// Tilt rate in degrees per second about Z, used by Update to ease the Tilt transform toward
	/// desiredTilt.
	/// </summary>
	private Vector3 TILT_SPEED = Vector3.forward * 300;
	
	
	public ParticleSystem[] weaponParticleSystems;
	
	/// <summary>
	/// Seconds after startTime during which isSpawnInvuln holds; Start overwrites it with 2 for the
	/// player and 0 for AI.
	/// </summary>
	[HideInInspector]
	public float startInvincibleTime = -1;
	public bool isAlwaysInvincible;
	[HideInInspector]
	public float runSpeed;
	[HideInInspector]
	public float maxWallClimbTime = 2;
	[HideInInspector]
	public bool canWallClimb;
	[HideInInspector]
	public float wallClimbTime;
	[HideInInspector]
	public int facing = 1;
	[HideInInspector]
	public float wallClimbSpeed = 7;
	[HideInInspector]
	public float ladderClimbSpeed = 7;
	[HideInInspector]
	public float zTransitionSpeed = 7;
	[HideInInspector]
	public float lastJumpApex;
	[HideInInspector]
	public bool hasDoubleJumped;
	[HideInInspector]
	public float lastDoubleJumpTime;
	[HideInInspector]
	public float desiredTilt;
	/// <summary>
	/// True for a character placed directly rather than made by TransformToType; Start locks the
	/// controller of an original until land unlocks it.
	/// </summary>
	[HideInInspector]
	public bool isOriginal = true;
	[HideInInspector]
	public int weaponLevel = 1;
	
	[HideInInspector]
	public CharacterStateMachine sm;
	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public CharacterController controller;
	[HideInInspector]
	public CharacterColliders colliders;
	[HideInInspector]
	public Transform container;
	[HideInInspector]
	public Transform turn;
	[HideInInspector]
	public Transform tilt;
	
	bool _isVisible = true;
	
	[HideInInspector]
	public CharacterSpawner parentSpawner;
	[HideInInspector]
	public bool died = false;
	
	/// <summary>
	/// -1 means unset, so Start stamps the current time. TransformToType copies the old value in
	/// before Start runs, so a transformation does not restart spawn invulnerability.
	/// </summary>
	float startTime = -1;
	
	[HideInInspector]
	public MeleeWeaponTrail[] meleeTrails;
	public bool alwaysUseMotionTrail;
	public bool doDisableElementSpawners;
	public bool doBulletTimeOnTransform;
	public int revertToDefaultAfterTime;
	
	float _lastTransformTime;
	
	/// <summary>
	/// Set when an attack fires and cleared once the button is released; while it is set,
	/// attackRepeatRate limits repeats from a held button.
	/// </summary>
	bool wasAttackPressed;
	
	float lastAttackTime;
	float lastAttackPressTime;
	bool wasAttackPressedLastFrame;
	
	float lastHitTime;
	public GameObject aura;
	public int xpToGive;
	
	Color _tintColour;
	public Color tintColour { get {return _tintColour;} }
	
	/// <summary>
	/// States in which isInvincible is true whatever the timers say; here only TRANSFORM, which
	/// Start enters on spawn.
	/// </summary>
	List<CharacterStateMachine.EState> invincibleStates = new List<CharacterStateMachine.EState>(new CharacterStateMachine.EState[] {CharacterStateMachine.EState.TRANSFORM});
	
	GameObject projectile;
	
	public static int MAX_HITPOINTS = 5;
	
	/// <summary>
	/// On a hit death, x goes to LevelController as the time scale and y as the duration; a zero
	/// vector skips the slow motion.
	/// </summary>
	public Vector2 timeScaleAndDurationOnDeath;
	[System.NonSerialized]
	public float lastBounceTime = float.NegativeInfinity;
	public bool doParentProjectileToCharacter;
	float afterHitInvincibleTime;
	Flasher flasher;
	public string spawnSound;
	public string[] attackSounds;
	public string[] hitSounds;
	public string[] deathSounds;
	
	bool wasVisiblePrevFrame = true;
	
	float timeoutBeepTimer;
	float timeoutBeepInterval = 0.5F;
	
	private GameObject _prefab;
	/// <summary>
	/// Original joint limits, captured in Start so LoosenJoints can restore them after
	/// StiffenJoints overrides them.
	/// </summary>
	Dictionary<CharacterJoint, SoftJointLimit> lowTwistLimit = new Dictionary<CharacterJoint, SoftJointLimit>();
	Dictionary<CharacterJoint, SoftJointLimit> highTwistLimit = new Dictionary<CharacterJoint, SoftJointLimit>();
	Dictionary<CharacterJoint, SoftJointLimit> swing1Limit = new Dictionary<CharacterJoint, SoftJointLimit>();
	Dictionary<CharacterJoint, SoftJointLimit> swing2Limit = new Dictionary<CharacterJoint, SoftJointLimit>();

	SoftJointLimit stiffJoint = new SoftJointLimit();
	
	private float[] RUN_SPEEDS = {7, 8, 9, 10};
	
	void Start () {
		if (startTime == -1) {
			startTime = Time.time;
		}
		_lastTransformTime = Time.time;
		
		// A rate of zero becomes infinity, so a held button never fires again until it is released
		// and pressed anew.
		attackRepeatRate = (attackRepeatRate == 0) ? float.PositiveInfinity : attackRepeatRate;
		
		if (isHuman) {
			// Only the player loads a projectile prefab, so _prefab stays null for AI characters
			// and their attack stops before spawning anything.
			projectile = (GameObject)Resources.Load("Projectiles/Projectile_Player");
			LevelController.Instance.player = this;
		}
		
		if (isHuman) {
			if (Facades<PlayerDataFacade>.Instance != null) {
				weaponLevel = Facades<PlayerDataFacade>.Instance.damage.Value.Int;
			}
			
			runSpeed = PLAYER_RUN_SPEED;
			HUD.SetCharacter(type);
			HUD.SetLives((int)hitPoints);
		} else if (isBoss) {
			runSpeed = 3;
		} else {
			// Each ordinary enemy gets its own random speed between 3 and 5.
			runSpeed = UnityEngine.Random.Range(3f, 5f);
		}
		
		// Physics moves the container, Turn rotates for facing, Tilt rotates for lean, and the
		// model sits at their origin turned 90 degrees about Y.
		container = new GameObject(isAI ? "Enemy" : "Player").transform;
		container.parent = transform.parent;
		container.localPosition = transform.localPosition;
		container.gameObject.layer = LayerMask.NameToLayer(isAI ? "Enemy" : "Player");
		turn = new GameObject("Turn").transform;
		turn.parent = container.transform;
		turn.localPosition = Vector3.zero;
		tilt = new GameObject("Tilt").transform;
		tilt.parent = turn;
		tilt.localPosition = Vector3.zero;
		transform.parent = tilt;
		transform.localPosition = Vector3.zero;
		transform.eulerAngles = Vector3.up * 90;
		// facing 1 gives 0 degrees and facing -1 gives 180, which are the end points Update
		// rotates toward.
		turn.localEulerAngles = Vector3.up * (90 - (facing * 90));
		// Update returns early until both the animator and the state machine exist.
		animator = new Animator(animation, this);
		animator.setAnimSpeed("roll", 1.4f);
		animator.setAnimSpeed("run", runAnimSpeed);
		sm = new CharacterStateMachine(this);
		
		container.gameObject.AddComponent<Rigidbody>();
		container.rigidbody.mass = 1;
		container.rigidbody.drag = 0f;
		container.rigidbody.angularDrag = .05f;
		// The body moves only in the X-Y plane; Update clears horizontal velocity each frame and
		// move applies sideways motion through position.
		container.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		
		// A character spawned during slow motion is registered with LevelController and
		// interpolated.
		if (Time.timeScale < 1) {
			LevelController.Instance.RegisterRigidbody(container.rigidbody);
			container.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
		
		container.gameObject.AddComponent<BoxCollider>();
		
		((BoxCollider)container.collider).center = Vector3.up * .9f;
		((BoxCollider)container.collider).size = new Vector3(.7f, 1.79f, 1f);
		colliders = new CharacterColliders(container.transform);
		
		float hueShiftFactor = .7f;
		
		// Pulls each channel 30% toward 0.5, so a red of 1 becomes 0.85 and 0 becomes 0.15; the
		// result tints the trails and smoke.
		_tintColour = new Color((colour.r - .5f) * hueShiftFactor + .5f, (colour.g - .5f) * hueShiftFactor + .5f, (colour.b - .5f) * hueShiftFactor + .5f, colour.a);
		
		meleeTrails = GetComponentsInChildren<MeleeWeaponTrail>();
		
		foreach(MeleeWeaponTrail meleeTrail in meleeTrails) {
			meleeTrail._colors[0] = _tintColour;
			meleeTrail._colors[0].a = 0.17f;
			meleeTrail._colors[1] = _tintColour;
			meleeTrail._colors[1].a = 0f;
		}
		
		if (isAI) {
			controller = gameObject.AddComponent<AiController>();
		} else {
			controller = gameObject.AddComponent<PlayerController>();
		}
		controller.isLocked = isOriginal;
		
		// TRANSFORM is in invincibleStates, so a new or transformed character cannot be hit until
		// the state machine leaves it.
		sm.setState(CharacterStateMachine.EState.TRANSFORM);
		
		Transform smoke = ResourceLoader.Instantiate("Effects/Transform Smoke").transform;
		
		smoke.position = transform.position + new Vector3(0, container.collider.bounds.size.y / 2, -1);
		
		smoke.renderer.material.SetColor("_TintColor", _tintColour);
		
		if (isHuman && doDisableElementSpawners) {
			LevelController.Instance.elementSpawnersEnabled = false;
		}
		
		if (aura) {
			GameObject auraGameObject = (GameObject)Instantiate(aura);
			
			auraGameObject.GetComponent<Follower>().target = container;
			auraGameObject.GetComponentInChildren<Projectile>().character = this;
		}
		
		canWallClimb = isHuman;
		// The player gets 2 s of spawn invulnerability and 1 s after each hit; AI get none at
		// spawn and FACE_PLAYER_DELAY after a hit.
		startInvincibleTime = isHuman ? 2 : 0;
		afterHitInvincibleTime = isHuman ? 1 : FACE_PLAYER_DELAY;
		
		if (isHuman) {
			timeScaleAndDurationOnDeath = new Vector2(.1f, 2);
		}
		
		flasher = gameObject.AddComponent<Flasher>();
		
		if (spawnSound != string.Empty && Facades<AudioFacade>.Instance != null) {
			Facades<AudioFacade>.Instance.PlaySound(spawnSound, transform, false);
		}
		
		
		if(projectile) {
			_prefab = projectile;
		}
		// Record each joint's limits before any attack stiffens them.
		foreach(CharacterJoint joint in GetComponentsInChildren<CharacterJoint>()) {
			lowTwistLimit[joint] = joint.lowTwistLimit;
			highTwistLimit[joint] = joint.highTwistLimit;
			swing1Limit[joint] = joint.swing1Limit;
			swing2Limit[joint] = joint.swing2Limit;
		}
	}
	
	public void SetRunSpeedFromPoints(int points) {
		// points indexes RUN_SPEEDS directly, so it must be 0 to 3; for example, 2 gives a speed
		// of 9.
		runSpeed = RUN_SPEEDS[points];
	}
	
	void Update () {
		// While paused, input, rotation and state updates are all skipped.
		if (Time.timeScale == 0) {
			return;
		}
		
		if (sm == null || animator == null) {
			return;
		}
		
		// Records only the rising edge of a press, so isAttackHoldTimedOut can expire a held
		// button after ATTACK_PRESS_TIMEOUT.
		if (controller.isAttackPressed && !wasAttackPressedLastFrame) {
			lastAttackPressTime = Time.time;
		}
		
		wasAttackPressedLastFrame = controller.isAttackPressed;
		
		if (!controller.isAttackPressed) {
			wasAttackPressed = false;
		}
		
		for (int i = 0; i < weaponParticleSystems.Length; i++) {
			// Only the system whose index equals weaponLevel emits, and only for 0.25 s after the
			// last attack; a level of 1 lights element 1.
			weaponParticleSystems[i].enableEmission = weaponLevel == i && (Time.time < lastAttackTime + WEAPON_PARTICLE_SYSTEM_TIMEOUT);
		}
		
		// Horizontal velocity is zeroed every frame and only vertical speed is kept, so sideways
		// motion comes only from move shifting the position.
		container.rigidbody.velocity = Vector3.up * container.rigidbody.velocity.y;
		
		
		//turn
		if (facing == -1) {
			// Rotate Turn toward 180 when facing left, clamping at the end so it never overshoots;
			// facing right rotates back toward 0 the same way.
			if ((turn.localEulerAngles + TURN_SPEED * Time.deltaTime).y > 180) {
				turn.localEulerAngles = Vector3.up * 180;
			} else {
				turn.localEulerAngles += TURN_SPEED * Time.deltaTime;
			}
		} else if (facing == 1) {
			if ((turn.localEulerAngles - TURN_SPEED * Time.deltaTime).y <= 0) {
				turn.localEulerAngles = Vector3.zero;
			} else {
				turn.localEulerAngles -= TURN_SPEED * Time.deltaTime;
			}
		}
		
		//tilt
		if (tilt.localEulerAngles.z < desiredTilt) {
			// Ease Tilt's Z angle toward desiredTilt at TILT_SPEED, snapping to it when the next
			// step would pass it.
			if ((tilt.localEulerAngles + TILT_SPEED * Time.deltaTime).z > desiredTilt) {
				tilt.localEulerAngles = Vector3.forward * desiredTilt;
			} else {
				tilt.localEulerAngles += TILT_SPEED * Time.deltaTime;
			}
		} else if (tilt.localEulerAngles.z > desiredTilt) {
			if ((tilt.localEulerAngles - TILT_SPEED * Time.deltaTime).z < desiredTilt) {
				tilt.localEulerAngles = Vector3.forward * desiredTilt;
			} else {
				tilt.localEulerAngles -= TILT_SPEED * Time.deltaTime;
			}
		}
		
		// Below the level's fallOff height, FALL_OFF_LEVEL is set again on every frame that the
		// character stays below.
		if (transform.position.y < LevelController.Instance.fallOff) {
			sm.setState(CharacterStateMachine.EState.FALL_OFF_LEVEL);
		}
		
		sm.update();
		
		animator.update();
		
		// A timed special form flashes for TIMEOUT_FLASH_DURATION before it expires. With
		// revertToDefaultAfterTime 10, flashing runs from 7 s to 10 s after the last transform,
		// and then specialTimedOut reverts the character.
		if (!isOffLevel && revertToDefaultAfterTime > 0 && timeSinceLastTransform >= revertToDefaultAfterTime - TIMEOUT_FLASH_DURATION)
		{
			// (Time × 5) mod 0.7 is compared with 0.35, so visibility flips every 0.07 s.
			isVisible = (Time.time * TIMEOUT_FLASH_SPEED) % FLASH_INTERVAL > (FLASH_INTERVAL / 2);
			if ( timeoutBeepTimer <= 0 ) {
				timeoutBeepTimer = timeoutBeepInterval;
				// Each beep shortens the next interval: 0.5, 0.43, then about 0.37 s. The timer
				// starts at 0, so the first beep plays at once.
				timeoutBeepInterval *= 0.86F;
				if (Facades<AudioFacade>.Instance != null) {
					Facades<AudioFacade>.Instance.PlaySound("special_char_end");
				}
			}
			timeoutBeepTimer -= Time.deltaTime;
			
			if (timeSinceLastTransform >= revertToDefaultAfterTime) {
				specialTimedOut();
			}
		}
		
	}
	
	/// <summary>
	/// Shifts the container by runSpeed per second in the held direction, with left checked first.
	/// It returns true only if the character moved. Facing is set even when a wall on that side
	/// blocks movement; in that case horizontal velocity is zeroed and the result is false.
	/// </summary>
	public bool move() {
		if (controller.isLeftPressed) {
			facing = -1;
			if (colliders.isTouchingLeftWall) {
				container.rigidbody.velocity = Vector3.up * container.rigidbody.velocity.y;
				return false;
			}
			container.transform.position -= Vector3.right * runSpeed / 1 * Time.deltaTime;
			return true;
			
		}
		
		if (controller.isRightPressed) {
			facing = 1;
			if (colliders.isTouchingRightWall) {
				container.rigidbody.velocity = Vector3.up * container.rigidbody.velocity.y;
				return false;
			}
			container.transform.position += Vector3.right * runSpeed / 1 * Time.deltaTime;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Called on touching ground: clears double-jump and wall-climb budgets, unlocks the
	/// controller, returns to IDLE and plays the landing animation before idle.
	/// </summary>
	public void land() {
		if (isHuman) {
			colliders.LandSound();
		}
		hasDoubleJumped = false;
		wallClimbTime = 0;
		controller.isLocked = false;
		sm.setState(CharacterStateMachine.EState.IDLE);
		animator.setAnim("jump_land", 0, true);
		animator.queueAnim("idle", FACE_PLAYER_DELAY);
		
		if (isRunningOnFloor) {
			// Rolls when landing while running after a drop of more than ROLL_FALL_HEIGHT; for
			// example, an apex at 10 and a landing at 6 gives 4. A negative distance, landing
			// above the recorded apex, also rolls.
			if (distFromLastApex > ROLL_FALL_HEIGHT || distFromLastApex < 0) {
				if (isHuman) {
					colliders.RollSound();
				}
				animator.setAnim("roll", 0, true);
			}
		}
		if (isAI && LevelController.Instance.player) {
			FacePlayer();
		}
	}
	
	public void attack() {
		// With attackDelay 0.3, an attack at t = 1.0 blocks any other until t = 1.3; a held button
		// is also blocked by the repeat rate and by the press timeout.
		if (isTimeWithinAttackRepeatRate || isTimeWithinAttackDelay || isAttackHoldTimedOut) {
			return;
		}
		
		lastAttackTime = Time.time;
		wasAttackPressed = true;
		// The integer range excludes its upper bound, so this picks attack_01, attack_02 or
		// attack_03.
		animator.setAnim("attack_0" + UnityEngine.Random.Range(1, 4), .1f, true);
		animator.queueAnim(Animator.MAIN_ANIM, .1f);
		if (Facades<AudioFacade>.Instance != null) {
			Facades<AudioFacade>.Instance.PlaySound(attackSounds[UnityEngine.Random.Range(0, attackSounds.Length)], transform);
		}
		ProjectileLaunchInfo projectileLaunchInfo = new ProjectileLaunchInfo();
		projectileLaunchInfo.parent = doParentProjectileToCharacter ?
			container : transform.root;
		projectileLaunchInfo.source = container.collider;
		projectileLaunchInfo.direction = facing;
		if(_prefab == null) {
			return;
		}
		GameObject newObj = null;
		// Joints stay stiff for WEAPON_PARTICLE_SYSTEM_TIMEOUT, the same window as the weapon
		// effect, and then LoosenJoints restores them.
		StiffenJoints();
		try {
			// The projectile spawns 1 unit above the model's pivot; an exception is logged and the
			// attack is abandoned.
			newObj = (GameObject)Instantiate(_prefab, transform.position + Vector3.up * 1f, Quaternion.identity);
		} catch(Exception e) {
			Debug.LogWarning("Attack fail: Instantiation exception: " + e.Message);
			newObj = null;
		}
		
		if(newObj == null) {
			Debug.LogWarning("Attack fail: Could not instantiate projectile");
			return;
		}

		// Every Projectile in the spawned hierarchy gets the parent, source collider and
		// direction; only the root's Projectile also gets this character.
		foreach(Projectile proj in newObj.GetComponentsInChildren<Projectile>()) {
			proj.transform.parent = projectileLaunchInfo.parent;
			proj.source = projectileLaunchInfo.source;
			proj.direction = projectileLaunchInfo.direction;
		}
		
		newObj.SendMessage("SetLaunchInfo", projectileLaunchInfo, SendMessageOptions.DontRequireReceiver);
		newObj.GetComponent<Projectile>().character = this;
	}
	
	bool isTimeWithinAttackRepeatRate {
		get {
			// Applies only while the button has stayed held since the last attack fired.
			return wasAttackPressed && (Time.time < lastAttackTime + attackRepeatRate);
		}
	}
	
	bool isTimeWithinAttackDelay {
		get {
			return Time.time < lastAttackTime + attackDelay;
		}
	}
	
	bool isAttackHoldTimedOut {
		get {
			// True once the latest press is older than 0.7 s; pressing at 2.0 and still holding at
			// 2.8 blocks further attacks.
			return (Time.time > lastAttackPressTime + ATTACK_PRESS_TIMEOUT);
		}
	}
	
	/// <summary>
	/// Calls die directly, skipping the invincibility checks in hit.
	/// </summary>
	public void kill() {
		hitPoints = 0;
		die(DeathType.HIT, Vector3.zero);
	}
	
	
	
	public void hit(float hitPoints, Vector3 velocity = default(Vector3)) {
		// Ignored while invincible, and for the player also while on a ladder or moving between
		// depths.
		if (isInvincible ||
			(isHuman && ((CharacterStateMachine.EState)sm.currentStateId == CharacterStateMachine.EState.LADDER_CLIMB || (CharacterStateMachine.EState)sm.currentStateId == CharacterStateMachine.EState.Z_TRANSITION))) {
			return;
		}
		lastHitTime = Time.time;
		this.hitPoints -= hitPoints;
		
		if (isHuman) {
			LevelController.Instance.ShakeScreen(1);
			HUD.SetLives((int)this.hitPoints);
		} else if (this.hitPoints > 0) {
			flasher.HitFlash();
		}
		
		if (Facades<AudioFacade>.Instance != null) {
			// The player's hit sound plays only if it survives and is not positional; AI always
			// play theirs at their own position.
			if (this.hitPoints > 0 || isAI) {
				if (isHuman) {
					Facades<AudioFacade>.Instance.PlaySound(hitSounds[UnityEngine.Random.Range(0, hitSounds.Length)]);
				} else {
					Facades<AudioFacade>.Instance.PlaySound(hitSounds[UnityEngine.Random.Range(0, hitSounds.Length)], transform);
				}
			}
		}
		if (isAI && LevelController.Instance.player) {
			// An enemy turns toward the player 0.2 s after being hit.
			Invoke("FacePlayer", FACE_PLAYER_DELAY);
		}
		
		if (this.hitPoints <= 0) {
			die(DeathType.HIT, velocity);
		} else if (isHuman) {
			// A surviving player gets a brief slow motion at a time scale of 0.1.
			LevelController.Instance.setTimeScale(.1f, 1);
		}
	}
	
	public void fellOffLevel() {
		if (isHuman) {
			if (Facades<AudioFacade>.Instance != null) {
				Facades<AudioFacade>.Instance.PlaySound("pl_die_sewage");
			}
			// Lives are deducted only while the level is in its GAME state.
			if (LevelController.Instance.state == LevelController.EState.GAME) {
				--hitPoints;
				HUD.SetLives((int)hitPoints);
			}
			LevelController.Instance.ShakeScreen(1);
			LevelController.Instance.elementSpawnersEnabled = true;
			if (hitPoints <= 0) {
				die(DeathType.FELL, Vector3.zero);
			}
			// Respawn runs in two steps: after 2 s the camera moves to the respawn point, and 1 s
			// later the character is placed there and rebuilt.
			Invoke("FellOffLevelRespawn", 2);
		} else {
			die(DeathType.FELL);
		}
	}
	
	public void die(DeathType deathType, Vector3 velocity = default(Vector3)) {
		died = true;
		// LevelController is notified before any death effects run.
		LevelController.Instance.characterDied(this, deathType);
		if (deathType == DeathType.HIT) {
			if (Facades<AudioFacade>.Instance != null) {
				Facades<AudioFacade>.Instance.PlaySound(deathSounds[UnityEngine.Random.Range(0, deathSounds.Length)], transform);
				Facades<AudioFacade>.Instance.PlaySound("LEGO_FallApart" + UnityEngine.Random.Range(1, 6), transform);
			}
			Cloner.clone(gameObject, velocity);
			if (timeScaleAndDurationOnDeath != Vector2.zero) {
				LevelController.Instance.setTimeScale(timeScaleAndDurationOnDeath);
			}
			if (isHuman) {
				LevelController.Instance.camera.targetDistanceFromTarget = CamController.KILL_CAM_DIST;
				LevelController.Instance.camera.targetEulerAngles = Vector3.zero;
			}
		}
		// The callback fires after the effects and before the container is destroyed.
		if (_onDied != null) {
			_onDied(this, deathType);
		}
		// The model is a descendant of the container, so this destroys the whole character, this
		// object included.
		Destroy(container.gameObject);
	}
	
	/// <summary>
	/// Spawns the prefab for the given type at this position and copies state onto it; the camera
	/// and HUD follow the new character and this one is destroyed.
	/// </summary>
	public Character TransformToType(EElement type) {
		Character character = ResourceLoader.Instantiate(GetCharacterResourcePath(type),
			transform.position, transform.rotation).GetComponent<Character>();
		character.isOriginal = false;
		character.startTime = startTime;
		character.facing = facing;
		character.transform.parent = transform.root;
		character.parentSpawner = parentSpawner;
		// Hit points carry across forms, so transforming does not heal.
		character.hitPoints = hitPoints;
		
		LevelController.Instance.camera.target = character.transform;
		
		HUD.SetCharacter(type);
		Destroy(container.gameObject);
		return character;
	}
	
	/// <summary>
	/// Reverts a timed special form to the initial character, re-enables element spawners and
	/// clears existing elements.
	/// </summary>
	private void specialTimedOut() {
		TransformToType(LevelController.INITIAL_CHARACTER);
		LevelController.Instance.elementSpawnersEnabled = true;
		LevelController.Instance.ClearElements();
	}
	
	public float distFromLastApex {
		// Positive when the character is below its last jump apex.
		get {return lastJumpApex - container.transform.position.y;}
	}
	
	public bool isInvincible {
		get {return (isSpawnInvuln || isAlwaysInvincible || isAfterHitInvincible || invincibleStates.Contains((CharacterStateMachine.EState)sm.currentStateId));}
	}
	
	public bool isSpawnInvuln {
		get {return runningTime < startInvincibleTime;}
	}
	
	public bool isAfterHitInvincible {
		get {return (Time.time < lastHitTime + afterHitInvincibleTime);}
	}
	
	public float runAnimSpeed {
		get {return runSpeed * .17f;}
	}
	
	public EElement type {
		get {
			// Reads the type between the first underscore and "(": "Character_SENSEI(Clone)" gives
			// SENSEI. Enum.Parse throws if the text is not an EElement name.
			int substringStart = name.IndexOf("_") + 1;
			int substringEnd = name.IndexOf("(");
			if (substringEnd == -1) {
				return (EElement)Enum.Parse(typeof(EElement), name.Substring(substringStart));
			} else {
				return (EElement)Enum.Parse(typeof(EElement), name.Substring(substringStart, substringEnd - substringStart));
			}
		}
	}
	
	public bool isHuman {
		get {return !isAI;}
	}
	
	private void FellOffLevelRespawn() {
		LevelController.Instance.camera.target = LevelController.Instance.playerRespawn.transform;
		LevelController.Instance.camera.targetEulerAngles = Vector3.zero;
		Invoke("FellOffLevelRespawn_Delay", 1);
	}
	
	private void FellOffLevelRespawn_Delay() {
		// startTime is reset before TransformToType copies it, so the respawned character gets a
		// fresh spawn invulnerability window.
		startTime = Time.time;
		transform.position = LevelController.Instance.playerRespawn.transform.position;
		// Special forms respawn as the initial character; any other type respawns as itself.
		Character newChar = TransformToType(isSpecialChar ? LevelController.INITIAL_CHARACTER : type);
		newChar.facing = 1;
		
	}
	
	bool isVisible {
		get {
			return _isVisible;
		}
		set {
			// Returning early avoids walking every renderer on flash frames where visibility does
			// not change.
			if ( _isVisible == value ) { return; }
			foreach ( Renderer rend in GetComponentsInChildren<Renderer>() ) {
				rend.enabled = value;
			}
			foreach ( SkinnedMeshRenderer rend in GetComponentsInChildren<SkinnedMeshRenderer>() ) {
				rend.enabled = value;
			}
			_isVisible = value;
		}
	}
	
	float runningTime {get {return Time.time - startTime;}}
	float timeSinceLastTransform {get {return Time.time - _lastTransformTime;}}
	
	
	public void FootStep() {
		if (isHuman) {
			colliders.FootStepSound();
		}
	}
	
	public bool isBoss {
		get {
			return type == EElement.SHREDDER || type == EElement.SHREDDER_CLASSIC;
		}
	}
	
	public delegate void DOnDied(Character character, DeathType deathType);
	public DOnDied _onDied;
	public enum DeathType {HIT, FELL}
	
	public class ProjectileLaunchInfo {
		public Transform parent;
		public Collider source;
		public int direction;
	}
	
	private bool isRunningOnFloor {
		// Left is checked first, so running into a wall on the pressed side does not count as
		// running.
		get {return (controller.isLeftPressed && !colliders.isTouchingLeftWall) || (controller.isRightPressed && !colliders.isTouchingRightWall);}
	}
	
	public static string GetCharacterResourcePath(EElement type) {
		return "Characters/Character_" + type.ToString();
	}
	
	private bool isSpecialChar {
		get {
			return type == EElement.TURTLE_GOLD ||
				type == EElement.SENSEI ||
				type == EElement.SPLINTER ||
				type == EElement.SPLINTER_CLASSIC;
		}
	}
	
	public bool isOffLevel {
		get {return (CharacterStateMachine.EState)sm.currentStateId == CharacterStateMachine.EState.FALL_OFF_LEVEL;}
	}
	
	void StiffenJoints () {
		// Every joint limit is set to a default-constructed SoftJointLimit during the attack
		// window.
		foreach(CharacterJoint joint in GetComponentsInChildren<CharacterJoint>()) {
			joint.lowTwistLimit = stiffJoint;
			joint.highTwistLimit = stiffJoint;
			joint.swing1Limit = stiffJoint;
			joint.swing2Limit = stiffJoint;
		}
		Invoke("LoosenJoints", WEAPON_PARTICLE_SYSTEM_TIMEOUT);
	}
	
	void LoosenJoints() {
		foreach(CharacterJoint joint in GetComponentsInChildren<CharacterJoint>()) {
			// Restores the limits recorded in Start, keyed by joint.
			joint.lowTwistLimit = lowTwistLimit[joint];
			joint.highTwistLimit = highTwistLimit[joint];
			joint.swing1Limit = swing1Limit[joint];
			joint.swing2Limit = swing2Limit[joint];
		}
	}
	
	public void ForceJump () {
		// Jumps only from ground, fall or wall states, with a vertical speed of 19 × 0.8 = 15.2
		// while horizontal velocity is kept.
		if ((CharacterStateMachine.EState)sm.currentStateId == CharacterStateMachine.EState.IDLE ||
			(CharacterStateMachine.EState)sm.currentStateId == CharacterStateMachine.EState.RUN ||
			(CharacterStateMachine.EState)sm.currentStateId == CharacterStateMachine.EState.FALL ||
			(CharacterStateMachine.EState)sm.currentStateId == CharacterStateMachine.EState.WALLCLIMB ||
			(CharacterStateMachine.EState)sm.currentStateId == CharacterStateMachine.EState.WALLSLIDE) {
			animator.setAnim("jump_launch", .1f, true);
			animator.queueAnim("jump_down", FACE_PLAYER_DELAY);
			
			container.rigidbody.velocity = new Vector3(container.rigidbody.velocity.x, PLAYER_JUMP_HEIGHT * .8f, container.rigidbody.velocity.z);
		}
	}
	
	public void LadderHit(Ladder ladder) {
		if (isAI) {
			// An enemy within 1 unit of the player's depth ignores the ladder.
			if ( Mathf.Abs(transform.position.z - LevelController.Instance.player.transform.position.z) < 1) {
				return;
			}
		}
		sm.ladder = ladder;
		//move to opposite z index and initiate climb
		if (transform.position.z > LevelController.Instance.averageZ) {
			container.transform.position = new Vector3(ladder.transform.position.x, ladder.transform.position.y, container.transform.position.z);
			sm.zTransitionDirection = -1;
			sm.setState(CharacterStateMachine.EState.Z_TRANSITION);
		} else {
			container.transform.position = new Vector3(ladder.transform.position.x, container.transform.position.y, ladder.transform.position.z);
			sm.ladderClimbDirection = 1;
			sm.setState(CharacterStateMachine.EState.LADDER_CLIMB);
		}
	}
	
	private void FacePlayer() {
		// Faces left when to the right of the player, and right otherwise, including when level
		// with them.
		facing = transform.position.x > LevelController.Instance.player.transform.position.x ? -1 : 1;
	}
}
