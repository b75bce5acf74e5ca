/*
 * Runs one level: Start finds spawners and intro camera markers, creates the game camera and
 * ambience loops, then either plays a camera intro or starts at once. The level moves through the
 * EState phases in order: INTRO, then optional INSTRUCTIONS or TUTORIAL, then GAME and finally
 * ENDED; Update reads the current phase each frame to decide what to run. During play it drives
 * enemy and boss spawning, a countdown extended by boss bonus time, and element pickups that
 * transform the player. Other code reaches the controller through the static Instance and reports
 * back via characterDied, elementCollected and PizzaSliceCollected. Delays that must survive
 * slowed or zero Time.timeScale go through a real-time callback list drained in Update, while
 * other delays use MonoBehaviour.Invoke.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelController : MonoBehaviour {
	public delegate void Callback ();
	/// <summary>
	/// A pending callback timed with Time.realtimeSinceStartup from the moment it is constructed,
	/// so it still fires while Time.timeScale is slowed or zero.
	/// </summary>
	struct TimeScaleIndependentInvoke
	{
		public Callback callback;
		public float time;
		public float startTime;
		public TimeScaleIndependentInvoke (Callback callback, float time) {
			this.callback = callback;
			this.time = time;
			this.startTime = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// The values are ordered, and Update's `&gt;= GAME` check relies on that order, so ENDED also
	/// counts as a play state there.
	/// </summary>
	public enum EState
	{
		INTRO = 0,
		INSTRUCTIONS,
		TUTORIAL,
		GAME,
		ENDED
	}

	/// <summary>
	/// MIN gives the slowest spawning (the max interval) and MAX gives the fastest. Start resets
	/// this to NONE outside the editor.
	/// </summary>
	public enum EnemySpawnOverride
	{
		NONE = 0,
		MIN,
		MAX,
		OFF,
	}

	/// <summary>
	/// timeRemaining is this value minus runningTime plus bonusTime.
	/// </summary>
	public const float TIMEOUT_TIME = 120; // seconds
	public const float TIMEOUT_FLASH_TIME = 10;

	/// <summary>
	/// Start overwrites this: it is true when no FlowFacade instance exists. It then skips intro,
	/// instructions and tutorial, gives the player int.MaxValue hit points and turns off the
	/// timeout kill.
	/// </summary>
	public bool QUICKSTART = false; // DEBUG

	public static int INIT_HIT_POINTS = 5;
	
	private const int ELEMENTS_PER_SCROLL = 10;
	private const float INTRO_ZOOM_TIME = 4;
	/// <summary>
	/// Checked as numEnemiesKilled % 5 == 0 after adding killPoints, so slices drop only when the
	/// total lands exactly on a multiple. With killPoints 2 the totals go 2, 4, 6, 8, 10, and only
	/// 10 drops a slice.
	/// </summary>
	private const int ENEMIES_PER_PIZZA = 5;
	/// <summary>
	/// Seconds between boss spawns; it is also the first value of bossSpawnTimer.
	/// </summary>
	private const float BOSS_SPAWN_INTERVAL = 30; // seconds
	/// <summary>
	/// SpawnEnemy chooses at random among at most this many spawners nearest the player.
	/// </summary>
	private const int NUM_CLOSEST_SPAWNERS = 5;

	public const bool HAS_TIMER = true;
	/// <summary>
	/// Static, so once StartGame clears it, later loads of this controller skip the instructions.
	/// </summary>
	private static bool showInstructions = true;
	public static EElement INITIAL_CHARACTER;
	
	[System.NonSerialized] public static LevelController Instance;
	
	public int numElementsCollected {
		get { return this._numElementsCollected; }
	}
	
	public int levelPointsEarned {
		// Returns 0 once player data reports every stat maxed; otherwise it returns the count
		// built up by AddPoint.
		get { return Facades<PlayerDataFacade>.Instance.hasMaxedAllStats ? 0 : this._levelPoints; }
	}
	
	public int numEnemiesKilled {
		get { return this._numEnemiesKilled; }
	}

	[System.NonSerialized] public EState state;
	[System.NonSerialized] public CamController camera;
	[System.NonSerialized] public Character player;
	
	[System.NonSerialized] public float centreX;
	public float fallOff = -2;
	
	public EElement[] enemies;

	[System.NonSerialized] public CharacterSpawner playerRespawn;

	[System.NonSerialized] public bool doSkipIntro;

	private int _numEnemiesKilled = 0;
	private int _numElementsCollected = 0;
	/// <summary>
	/// Holds each element type at most once; it is cleared when the player turns gold or sensei.
	/// </summary>
	private List<EElement>elementsCollected = new List<EElement>();
	
	[System.NonSerialized] public LevelDataFacade.Medal medalAtStart;
	
	private bool _isTransformCam;

	/// <summary>
	/// Before any override, the spawn interval ramps linearly from this 3 s down to the 1.5 s
	/// minimum over enemySpawnRateRampTime (240 s) of scaled game time.
	/// </summary>
	[System.NonSerialized] public float maxEnemySpawnInterval = 3;
	[System.NonSerialized] public float minEnemySpawnInterval = 1.5f;
	[System.NonSerialized] public float enemySpawnRateRampStart;
	[System.NonSerialized] public float enemySpawnRateRampTime = 120 * 2;
	public EnemySpawnOverride enemySpawnRateOverride = EnemySpawnOverride.NONE;

	public float introCamHumpAmount = 2;
	public string introSound = "";
	
	private int _levelPoints;

	/// <summary>
	/// Stays Infinity until EndTutorial sets it, so runningTimeReal is negative infinity before
	/// play begins.
	/// </summary>
	private float _startTimeReal = Mathf.Infinity;
	private float _startTime;
	
	/// <summary>
	/// Entries are appended by Invoke_TimeScaleIndependent and removed by Update once they have
	/// fired.
	/// </summary>
	private List<TimeScaleIndependentInvoke> timeScaleIndependentInvokes = new List<TimeScaleIndependentInvoke>();
	
	private float enemyTimer;

	/// <summary>
	/// Lets SpawnEnemy avoid using the same spawner twice in a row.
	/// </summary>
	private GameObject lastEnemySpawner;

	private GameObject[] enemySpawners;
	private ElementSpawner[] elementSpawners;
	
	/// <summary>
	/// Start normalises each angle into the range -180 to 180 so that Lerp turns the short way:
	/// 350° becomes -10°, so a move to 10° passes through 0° rather than 180°.
	/// </summary>
	private Vector3 camIntroStartPosEulerAngles;
	private Vector3 camIntroEndPosEulerAngles;
	
	private Transform camIntroStartPos;
	private Transform camIntroEndPos;
	
	/// <summary>
	/// Set to 5 when the player presses attack or the mouse during the intro, which plays the zoom
	/// five times faster.
	/// </summary>
	private float introSpeedMultiplier = 1;
	
	public float foregroundPlaneZ;
	public float backgroundPlaneZ;
	public float averageZ;
	
	private float introT;

	/// <summary>
	/// Stores each rigidbody's interpolation from before slow motion switched it to Interpolate;
	/// resetRigidbodyInterpolations puts the values back and clears the dictionary.
	/// </summary>
	private Dictionary<Rigidbody, RigidbodyInterpolation> allRigidbodyInterpolations = new Dictionary<Rigidbody, RigidbodyInterpolation>();

	/// <summary>
	/// Tutorial steps still to do: 0 move, 1 jump, 2 attack. HUD.NO_HELP stays last, so help[1]
	/// always exists when the next hint is shown, and a count of 1 means every step is done.
	/// </summary>
	private List<int> help = new List<int>(new int[] {0, 1, 2, HUD.NO_HELP});

	private bool _gameStarted = false;
	
	[System.NonSerialized] public int _scrollProgress = 0;

	void Awake()
	{
		Instance = this;
		// Halfway between the two planes, computed once; editing the planes at runtime does not
		// update it.
		averageZ = (backgroundPlaneZ + foregroundPlaneZ) / 2;

		// LevelLoader.Instance must already exist when Awake runs.
		INITIAL_CHARACTER = (LevelLoader.Instance._level == ELevel.CLASSIC) ? EElement.TURTLE_CLASSIC : EElement.TURTLE;
	}

	// Use this for initialization
	private void Start () {
		QUICKSTART = Facades<FlowFacade>.Instance == null;
		
		if (LevelLoader.Instance != null && Facades<PlayerDataFacade>.Instance != null)
			this.medalAtStart = Facades<PlayerDataFacade>.Instance.GetMedal(LevelLoader.Instance.loadedLevelNumber);
		
		if(LevelLoader.Instance)
		{
			Debug.Log("<color=#ff00ff>TRACKING</color>: START STAGE " + LevelLoader.Instance.loadedLevelNumber);
			Facades<TrackingFacade>.Instance.setMetricData("stage", LevelLoader.Instance.loadedLevelNumber.ToString());
			Facades<TrackingFacade>.Instance.LogCustomMetric("loadStage");
			Facades<TrackingFacade>.Instance.LogCustomMetric("stage" + LevelLoader.Instance.loadedLevelNumber + "Start");
		}
		
		Time.timeScale = 1;
		
		// The scene must contain objects named PlayerRespawn, CamIntroStartPos and CamIntroEndPos,
		// otherwise GameObject.Find returns null and Start throws.
		playerRespawn = GameObject.Find("PlayerRespawn").GetComponent<CharacterSpawner>();

		enemySpawners = GameObject.FindGameObjectsWithTag("Enemy Spawner");

		// if we're building an actual player build don't allow override spawns
		if (!Application.isEditor) enemySpawnRateOverride = EnemySpawnOverride.NONE;

		elementSpawners = Instance.GetComponentsInChildren<ElementSpawner>();
		// Switches off every "Element Spawner"-tagged object until EndTutorial turns them back on.
		elementSpawnersEnabled = false;
		
		camera = ResourceLoader.Instantiate("Cameras/GameCamera").GetComponent<CamController>();
		camera.transform.parent = transform;
		
		camIntroStartPos = GameObject.Find("CamIntroStartPos").transform;
		camIntroEndPos = GameObject.Find("CamIntroEndPos").transform;
		
		camIntroStartPosEulerAngles = camIntroStartPos.eulerAngles;
		if (camIntroStartPosEulerAngles.x > 180) camIntroStartPosEulerAngles.x -= 360;
		if (camIntroStartPosEulerAngles.y > 180) camIntroStartPosEulerAngles.y -= 360;
		if (camIntroStartPosEulerAngles.z > 180) camIntroStartPosEulerAngles.z -= 360;
		
		camIntroEndPosEulerAngles = camIntroEndPos.eulerAngles;
		if (camIntroEndPosEulerAngles.x > 180) camIntroEndPosEulerAngles.x -= 360;
		if (camIntroEndPosEulerAngles.y > 180) camIntroEndPosEulerAngles.y -= 360;
		if (camIntroEndPosEulerAngles.z > 180) camIntroEndPosEulerAngles.z -= 360;
		
		HUD.visible = false;
			
		if (doSkipIntro || QUICKSTART) StartGame();
		else ShowIntro();
		
		// Primes the timer to one second short of the delay, so the first enemy arrives about a
		// second after the state reaches GAME.
		enemyTimer = this.enemySpawnDelay - 1;
		
		HUD.Initialise();
		
		// Runs only when an AudioListener exists, because StartLoop attaches the sources to the
		// listener's object, and only once. Volumes start at 0 and Update crossfades them.
		if (Object.FindObjectOfType<AudioListener>() && !ambienceLoop_City) {
			ambienceLoop_City = StartLoop("city_ambience");
			ambienceLoop_Sewer = StartLoop("cave_ambience");
			
			ambienceLoop_City.volume = 0;
			ambienceLoop_Sewer.volume = 0;
		}
		
		StartMusic();
		reverb = Object.FindObjectOfType<AudioReverbZone>();
	}
	
	private void StartMusic()
	{
		if (Facades<AudioFacade>.Instance != null) {
			string musicId = LevelLoader.Instance._level == ELevel.CLASSIC ? "mu_battle" : "mu_utapau_light";
			Facades<AudioFacade>.Instance.StartMusic(musicId);
		}
	}

	void ShowIntro () {
		state = EState.INTRO;
		UpdateIntro(0);
	}
	
	// Update is called once per frame
	void Update () {
		if (Facades<AudioFacade>.Instance != null) {
			// Crossfades by camera height: y clamped to 0..1 is the city volume and the sewer gets
			// the rest. At y 0.3 the split is 0.3 / 0.7; at y 0 or below only the sewer plays.
			// Reverb switches on below y -1.
			ambienceLoop_City.volume = Facades<AudioFacade>.Instance.sfxEnabled ? Mathf.Clamp01(camera.transform.position.y) : 0;
			ambienceLoop_Sewer.volume = Facades<AudioFacade>.Instance.sfxEnabled ? 1-ambienceLoop_City.volume : 0;
			reverb.enabled = camera.transform.position.y < -1;
		}
		
		// When a FlowFacade exists and its location is not "Game", everything below is skipped;
		// without a FlowFacade it always runs.
		if (Facades<FlowFacade>.Instance != null && Facades<FlowFacade>.Instance.CurrentLocation != "Game") return;
		
		// introT gains speed × dt / 4, so the zoom takes 4 s at normal speed and 0.8 s at 5×;
		// IntroZoomFunction then eases the value.
		if (state == EState.INTRO) UpdateIntro(IntroZoomFunction(introT += introSpeedMultiplier * Time.deltaTime/INTRO_ZOOM_TIME));
		
		if (player && state == EState.TUTORIAL) {
			UpdateTutorial(0, player.controller.isLeftPressed || player.controller.isRightPressed);
			UpdateTutorial(1, player.controller.isJumpPressed);
			UpdateTutorial(2, player.controller.isAttackPressed);
		}

		// Walks backwards so RemoveAt does not shift entries not yet visited. Callbacks added
		// during the loop go past index i and wait until the next frame.
		for (int i = timeScaleIndependentInvokes.Count-1; i >= 0; i--) {
			TimeScaleIndependentInvoke invoke = timeScaleIndependentInvokes[i];
			if (Time.realtimeSinceStartup > invoke.startTime + invoke.time) {
				invoke.callback();
				timeScaleIndependentInvokes.RemoveAt(i);
			}
		}
		
		// Because of the `>=`, spawning also continues in ENDED until showResults sets player to
		// null.
		if (this.state >= EState.GAME) {
			if ((enemyTimer += Time.deltaTime) >= this.enemySpawnDelay && player) {
				enemyTimer = 0;
				SpawnEnemy();
			}
		}

		if (state == EState.GAME && Keys.pause) Facades<FlowFacade>.Instance.FollowLink("Pause");
		
		// Timeout kills the player rather than ending the level directly.
		if ((!QUICKSTART) && state == EState.GAME && timeRemaining == 0) player.kill();

		if (state == EState.GAME && player) {
			// The boss waits for the timer to reach 0, for normal time scale and for the player to
			// be grounded, so the gap can run past 30 s. SpawnBoss follows the warning one scaled
			// second later.
			bossSpawnTimer = Mathf.Max(bossSpawnTimer - Time.deltaTime, 0);
			if (bossSpawnTimer == 0 && Time.timeScale == 1 && player.colliders.isGrounded) {
				if (Facades<AudioFacade>.Instance != null) Facades<AudioFacade>.Instance.PlaySound("boss_warning", 1);
				Invoke("SpawnBoss", 1);
				bossSpawnTimer = BOSS_SPAWN_INTERVAL;
			}
		}
		
		// bonusTime climbs toward the target at 15 per second, so a 30 s boss bonus fills in 2 s.
		// The beep is muted while the game is paused.
		if (bonusTime < bonusTimeTarget) {
			bonusTime += BONUS_TIME_ADD_SPEED * Time.deltaTime;
			bonusTimeBeep.audio.volume = Time.timeScale == 0 ? 0 : 1;
			if (bonusTime >= bonusTimeTarget) {
				bonusTime = bonusTimeTarget;
				HUD.Instance.StopBonusTime();
				bonusTimeBeep.Stop();
			}
		}

		if (Keys.spawnBoss) SpawnBoss();
		
		if (Keys.becomeGolden) BecomeGold();
		if (Keys.becomeSensei) BecomeSensei();
	}
	
	private void OnDestroy()
	{
		if (bonusTimeBeep) bonusTimeBeep.Stop();
		if (ambienceLoop_City) ambienceLoop_City.Stop();
		if (ambienceLoop_Sewer) ambienceLoop_Sewer.Stop();
	}

	/// <summary>
	/// t arrives already eased. Position is a straight lerp plus an upward hump of sin(tπ) ×
	/// introCamHumpAmount, so with a hump of 2 the camera sits 2 units above the line at t 0.5. At
	/// t 1, IsInvoking keeps StartGame from being scheduled again each frame.
	/// </summary>
	void UpdateIntro (float t) {
		if (Keys.attack || Input.GetMouseButton(0)) introSpeedMultiplier = 5;
		
		t = Mathf.Clamp01(t);
		
		camera.SnapToPos(
			Vector3.Lerp(camIntroStartPos.position, camIntroEndPos.position, t) + 
			Vector3.Lerp(Vector3.zero, Vector3.up, Mathf.Sin(t * Mathf.PI)) * introCamHumpAmount,
			Vector3.Lerp(camIntroStartPosEulerAngles, camIntroEndPosEulerAngles, t));
		
		if (t == 1 && !_gameStarted && !IsInvoking("StartGame"))
		{
			Invoke("StartGame", 1);
		}
	}

	/// <summary>
	/// The player spawns 0.5 s later in every branch. Quickstart ends the tutorial at once. The
	/// first start in a session shows instructions, the first start on a device shows the tutorial,
	/// and otherwise play begins directly.
	/// </summary>
	public void StartGame () {
		state = EState.GAME;
		camera.SnapToPos(camIntroEndPos.position, camIntroEndPosEulerAngles);
		camera.targetDistanceFromTarget = CamController.INTRO_DIST;
		
		spawnPlayer(0.5f);
		
		if (QUICKSTART)
		{
			EndTutorial();
		}
		else if (showInstructions) {
			showInstructions = false;
			state = EState.INSTRUCTIONS;
			// Scaled-time Invoke; ShowInstructions then freezes time until HideInstructions
			// restores it.
			Invoke("ShowInstructions", 2);
		}
		else if (PlayerPrefs.GetString("hasShownTutorial", "false") == "false")
		{
			// Saved before the tutorial appears, so it shows at most once per device.
			PlayerPrefs.SetString("hasShownTutorial", "true");
			state = EState.TUTORIAL;
			Invoke("ShowTutorial", 1);
		}
		else
		{
			EndTutorial();
		}
	}
	
	void ShowInstructions ()
	{
		Time.timeScale = 0;
		HUD.instructionsVisible = true;
	}
	
	void ShowTutorial ()
	{
		HUD.ShowHelp(0);
	}

	/// <summary>
	/// Example: help is [0,1,2,NO]. The player jumps first, so 1 is removed with no new hint,
	/// leaving [0,2,NO]. Moving matches help[0], shows hint 2 and leaves [2,NO]. Attacking shows
	/// NO_HELP and leaves [NO], which ends the tutorial. CancelInvoke stops the first hint if the
	/// player acts before it appears.
	/// </summary>
	void UpdateTutorial (int index, bool condition) {
		if (!condition) return;
		if (help.IndexOf(index) == -1) return;
		
		CancelInvoke("ShowTutorial");
		
		if (help[0] == index) HUD.ShowHelp(help[1]);
		
		help.RemoveAt(help.IndexOf(index));
		
		if (help.Count == 1) EndTutorial();
	}

	/// <summary>
	/// Starts the clocks that runningTime, runningTimeReal, timeRemaining and the spawn ramp
	/// measure from. It is reached from StartGame, UpdateTutorial or HideInstructions.
	/// </summary>
	void EndTutorial () {
		state = EState.GAME;
		_startTimeReal = Time.realtimeSinceStartup;
		_startTime = Time.time;
		elementSpawnersEnabled = true;
		
		if (HUD.Instance) HUD.Instance.ShowTopBar();

		camera.targetDistanceFromTarget = CamController.DEFAULT_DIST;

		
	}
	
	/// <summary>
	/// Re-sorts a copy of the spawners on every call. The retry loop ends once a spawner differs
	/// from the last, or at once when there is only one. enemySpawners must not be empty, or the
	/// indexing throws.
	/// </summary>
	void SpawnEnemy () {
		List<GameObject> sortedSpawners = new List<GameObject> (enemySpawners);
		sortedSpawners.Sort(SortPlayerDist);
		
		GameObject spawner;
		do {
			spawner = sortedSpawners[Random.Range(0, Mathf.Min( NUM_CLOSEST_SPAWNERS, sortedSpawners.Count))];
		} while (spawner == lastEnemySpawner && sortedSpawners.Count > 1);
		
		lastEnemySpawner = spawner;
		spawner.GetComponent<CharacterSpawner>().spawn(ResourceLoader.GetPrefabRef(Character.GetCharacterResourcePath (enemyToSpawn.type)), 1, "");
	}

	/// <summary>
	/// Measures from a point 5 units above the player. Any spawner more than 1 unit off in z sorts
	/// after the others; the rest sort by squared XY distance. With s1 at 16 and s2 at 9, Sign(7)
	/// is 1, so s2 comes first.
	/// </summary>
	int SortPlayerDist (GameObject s1, GameObject s2) {
		Vector3 playerPos = player.transform.position + Vector3.up * 5;
		float dist1 = Mathf.Pow(playerPos.x - s1.transform.position.x, 2) + Mathf.Pow(playerPos.y - s1.transform.position.y, 2);
		float dist2 = Mathf.Pow(playerPos.x - s2.transform.position.x, 2) + Mathf.Pow(playerPos.y - s2.transform.position.y, 2);
		
		float z1 = Mathf.Abs(playerPos.z - s1.transform.position.z);
		float z2 = Mathf.Abs(playerPos.z - s2.transform.position.z);
		
		if (z1 > 1) return 1;
		if (z2 > 1) return -1;
		return (int)Mathf.Sign(dist1 - dist2);
	}
	
	/// <summary>
	/// The gold turtle bypasses the collection step. Any other type is shown and recorded the first
	/// time it is seen. A full set of four turns the player into the sensei, otherwise the player
	/// turns into the collected type.
	/// </summary>
	public void elementCollected (ElementPickup element) {
		this._numElementsCollected++;
		if (Facades<TrackingFacade>.Instance != null) Facades<TrackingFacade>.Instance.LogCustomMetric(element.type.ToString());
		
		if (element.type == EElement.TURTLE_GOLD) {
			BecomeGold();
		} else {
			
			if (!elementsCollected.Contains(element.type)) {
				HUD.ShowElement(element.type, !elementsCollected.Contains(element.type));
				elementsCollected.Add(element.type);
			}
		
			if (hasCollectedAllElements) {
				HUD.Instance.PulseElements();
				BecomeSensei();
			}
			else player.TransformToType(element.type);
			
			SpawnNextElement();
		}
	}
	
	public void ClearElements()
	{
		elementsCollected.Clear();
		HUD.ClearElements();
	}
	
	/// <summary>
	/// Only HIT deaths score, and only for AI characters; the death of any human character ends the
	/// level whatever the death type.
	/// </summary>
	public void characterDied (Character character, Character.DeathType deathType) {
		if (deathType == Character.DeathType.HIT) {
			
			if (character.isAI) {
				this._numEnemiesKilled += character.killPoints;
				if (Facades<PlayerDataFacade>.Instance != null) Facades<PlayerDataFacade>.Instance.AddXp(character.xpToGive);
				
				HUD.SetScore(this._numEnemiesKilled, true);
				
				if (numEnemiesKilled % ENEMIES_PER_PIZZA == 0) {
					GameObject slice = (GameObject)Object.Instantiate(Resources.Load<GameObject>("PizzaSlice"));
					slice.transform.position = character.transform.position + Vector3.up;
				}
			}
		}
		
		if (character.isHuman) {
			EndLevel();
		}
	}

	/// <summary>
	/// Stats use real running time, so slow motion and pauses do not shorten it. Results come
	/// through a real-time callback 3 s later because time may still be scaled.
	/// </summary>
	void EndLevel () {
		state = EState.ENDED;
		if (Facades<PlayerDataFacade>.Instance != null) Facades<PlayerDataFacade>.Instance.RecordLevelStats(LevelLoader.Instance.loadedLevelNumber, this._numEnemiesKilled, this._numElementsCollected, runningTimeReal);
		if (Facades<TrackingFacade>.Instance != null) Debug.Log("TRACKING: END LEVEL " + LevelLoader.Instance.loadedLevelNumber);
		if (Facades<TrackingFacade>.Instance != null) Facades<TrackingFacade>.Instance.setMetricData("stage", LevelLoader.Instance.loadedLevelNumber.ToString());
		if (Facades<TrackingFacade>.Instance != null) Facades<TrackingFacade>.Instance.LogCustomMetric("stage" + LevelLoader.Instance.loadedLevelNumber + "End");
		
		// Cancels only Invoke calls on this component; entries in the real-time callback list
		// still fire.
		CancelInvoke();
		elementSpawnersEnabled = false; // stops element spawn
		
		foreach (Character character in transform.GetComponentsInChildren<Character>())
			character.CancelInvoke();
		
		Invoke_TimeScaleIndependent(showResults, 3);
		
		if (bonusTimeBeep) bonusTimeBeep.Stop();
		// Freezes bonus time at its current count, so Update stops adding to it.
		bonusTimeTarget = bonusTime;
		HUD.Instance.StopBonusTime();
	}
	
	void showResults () {
		// Clearing player stops enemy spawning, the tutorial and the boss timer in Update.
		player = null;
		HUD.visible = true;
		
		camera.target = camIntroEndPos;
		camera.targetEulerAngles = camIntroEndPosEulerAngles;
		camera.targetDistanceFromTarget = 0;
		
		Facades<FlowFacade>.Instance.FollowLink("Results");
	}
	
	public void ShakeScreen (float amount = 1) {
		// Each tagged emitter must carry both a ParticleSystem and an EnvironmentEmitterTrigger.
		GameObject[] emitters = GameObject.FindGameObjectsWithTag("Environment Emitter");
		foreach (GameObject o in emitters) {
			o.GetComponent<ParticleSystem>().Emit(o.GetComponent<EnvironmentEmitterTrigger>().particlesToEmit);
		}
		
		camera.shake(amount);
		camera.flare();
	}
	
	/// <summary>
	/// True only when all four element types of the current level's set are present; types from the
	/// other set do not count.
	/// </summary>
	private bool hasCollectedAllElements {
		get { return 
				(LevelLoader.Instance._level == ELevel.NEW && 
				elementsCollected.Contains(EElement.TURTLE_D) && 
				elementsCollected.Contains(EElement.TURTLE_L) && 
				elementsCollected.Contains(EElement.TURTLE_M) && 
				elementsCollected.Contains(EElement.TURTLE_R)) ||
				
				(LevelLoader.Instance._level == ELevel.CLASSIC && (
				elementsCollected.Contains(EElement.TURTLE_D_CLASSIC) &&
				elementsCollected.Contains(EElement.TURTLE_L_CLASSIC) &&
				elementsCollected.Contains(EElement.TURTLE_M_CLASSIC) &&
				elementsCollected.Contains(EElement.TURTLE_R_CLASSIC)));
		}
	}
	
	public void spawnPlayer (float delay) {
		Invoke("SpawnPlayerDelay", 0.5f);
		
	 	// The camera follows the respawn point until SpawnPlayerDelay retargets it to the spawned
	 	// character.
	 	camera.target = playerRespawn.transform;
		camera.targetEulerAngles = Vector3.zero;
		camera.followEase = CamController.REGULAR_FOLLOW_EASE;
	}
	
	void SpawnPlayerDelay()
	{
		Character p = playerRespawn.spawn(ResourceLoader.GetPrefabRef(Character.GetCharacterResourcePath(INITIAL_CHARACTER))).GetComponent<Character>();
		
		camera.target = p.transform;
		p.hitPoints = QUICKSTART ? int.MaxValue : INIT_HIT_POINTS;
		if (Facades<PlayerDataFacade>.Instance != null) Debug.Log("PLAYER STATS: damage: " + Facades<PlayerDataFacade>.Instance.damage.Value.Int + ", speed: " + Facades<PlayerDataFacade>.Instance.speed.Value.Int + ", lives: " + Facades<PlayerDataFacade>.Instance.lives.Value.Int);
		
		HUD.visible = true;
		HUD.SetScore(0, false);
	}
	
	/// <summary>
	/// Timeline in real seconds: time runs at 0.3, the boss appears at 1 s, the camera returns and
	/// controls unlock at 3 s, and the player's earlier invincibility is restored at 4 s.
	/// bossSpawners must contain a spawner.
	/// </summary>
	public void SpawnBoss () {
		// zoom in and time scaling, then spawn
		float zoomTime = 3;
		setTimeScale(0.3f, zoomTime);
		
		activeBossSpawner = GetBossSpawner();
		
		camera.target = activeBossSpawner.transform;
		camera.targetDistanceFromTarget = CamController.BELL_ZOOM_DIST;
		camera.targetEulerAngles = Vector3.zero;
		camera.followEase = CamController.BOSS_FOLLOW_EASE;
		
		// Captured by the later callback, so invincibility goes back to what it was rather than to
		// false.
		bool prevIsAlwaysInvincible = player.isAlwaysInvincible;
		
		player.isAlwaysInvincible = true;
		player.controller.isLocked = true;
		
		Invoke_TimeScaleIndependent(delegate {
			Character bossEnemy = activeBossSpawner.spawn(null).GetComponent<Character>();
			bossEnemy._onDied += OnBossDied;
		}, 1);
		
		Invoke_TimeScaleIndependent(delegate {
			camera.target = player.transform;
			camera.targetDistanceFromTarget = CamController.DEFAULT_DIST;
			camera.followEase = CamController.REGULAR_FOLLOW_EASE;
			
			player.controller.isLocked = false;
		}, zoomTime);
		
		Invoke_TimeScaleIndependent(delegate {
			player.isAlwaysInvincible = prevIsAlwaysInvincible;
		}, zoomTime + 1);
		
		if (Facades<AudioFacade>.Instance != null) Facades<AudioFacade>.Instance.PlaySound("gold_bell_appears", 1);
	}
	
	public void setTimeScale (Vector2 timeScaleAndDuration) {
		setTimeScale(timeScaleAndDuration.x, timeScaleAndDuration.y);
	}
	
	/// <summary>
	/// A duration above 0 schedules resetTimeScale after that many real seconds. A scale below 1,
	/// including 0, switches child rigidbodies to Interpolate; a scale of 1 or more resets at once.
	/// </summary>
	public void setTimeScale (float timeScale, float duration = 0) {
		Time.timeScale = timeScale;
		
		if (duration > 0) Invoke_TimeScaleIndependent(resetTimeScale, duration);
		if (timeScale < 1) allRigidbodiesInterpolation = RigidbodyInterpolation.Interpolate;
		else resetTimeScale();
	}
	
	public void resetTimeScale () {
		Time.timeScale = 1;
		resetRigidbodyInterpolations();
	}
	
	public void RegisterRigidbody (Rigidbody rb) {
		// Registering only the first time keeps the value from before slow motion across repeated
		// slow-motion calls until a reset clears the dictionary.
		if (!allRigidbodyInterpolations.ContainsKey(rb))
			allRigidbodyInterpolations.Add(rb, rb.rigidbody.interpolation);
	}
	
	RigidbodyInterpolation allRigidbodiesInterpolation {
		set {
			// Covers only rigidbodies under this object's hierarchy.
			foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>()) {
				RegisterRigidbody(rb);
				rb.interpolation = value;
			}
		}
	}
	
	void resetRigidbodyInterpolations () {
		foreach (KeyValuePair<Rigidbody, RigidbodyInterpolation> kvp in allRigidbodyInterpolations) {
			// Skips rigidbodies destroyed since they were registered.
			if (kvp.Key != null) kvp.Key.interpolation = kvp.Value;
		}
		allRigidbodyInterpolations.Clear();
	}
	
	public bool elementSpawnersEnabled {
		set {
			// Finds spawners by tag on each set; every tagged object needs a Spawner component.
			foreach (GameObject o in GameObject.FindGameObjectsWithTag("Element Spawner")) {
				o.GetComponent<Spawner>().enabled = value;
			}
		}
	}
	
	Character enemyToSpawn {
		get {
			// Picks a new random type from enemies on every read.
			return ResourceLoader.GetPrefabRef(Character.GetCharacterResourcePath(enemies[Random.Range(0, enemies.Length)])).GetComponent<Character>();
		}
	}
	
	public bool isTransformCam {
		get { return _isTransformCam; }
		
		// Zooms in and drops time to 0.2, or restores the defaults and normal time. The duration
		// is 0, so no reset is scheduled.
		set {
			_isTransformCam = value;
			camera.targetDistanceFromTarget = value ? CamController.SPECIAL_TRANSFORM_DIST : CamController.DEFAULT_DIST;
			camera.targetEulerAngles = value ? CamController.SLOW_MO_EULER_ANGLES : CamController.REGULAR_EULER_ANGLES;
			camera.yOffset = value ? CamController.SLOW_MO_Y_OFFSET : CamController.REGULAR_Y_OFFSET;
			setTimeScale(_isTransformCam ? 0.2f : 1, 0);
		}
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.red;
		Gizmos.DrawLine(new Vector3(-999, fallOff, 0), new Vector3(999, fallOff, 0));
	}
	
	public void AddPoint () {
		this._levelPoints++;
	}

	private float enemySpawnDelay {
		get {
			if (player) {
				// The gold, sensei and classic Splinter forms force the fastest spawning, whatever
				// the override.
				if (player.type == EElement.TURTLE_GOLD || player.type == EElement.SENSEI || player.type == EElement.SPLINTER_CLASSIC) {
					return minEnemySpawnInterval;
				}
			}

			switch(enemySpawnRateOverride)
			{
				case EnemySpawnOverride.MIN:
					return maxEnemySpawnInterval;
				case EnemySpawnOverride.MAX:
					return minEnemySpawnInterval;
				case EnemySpawnOverride.OFF:
					// Infinity keeps the enemy timer from ever reaching the delay.
					return Mathf.Infinity;
				case EnemySpawnOverride.NONE:
				// Example with ramp start 0: at 60 s of play, 60/240 = 0.25, giving Lerp(3, 1.5,
				// 0.25) = 2.625 s; from 240 s on it stays at 1.5 s.
				default:
					// ramping
					return Mathf.Lerp(maxEnemySpawnInterval, minEnemySpawnInterval, Mathf.Clamp01((runningTime - enemySpawnRateRampStart) / enemySpawnRateRampTime));
			}
		}
	}
	
	public float runningTimeReal {
		// Real seconds since EndTutorial, ignoring time scale.
		get { return Time.realtimeSinceStartup - this._startTimeReal; }
	}
	
	private float runningTime {
		// Scaled seconds, so pauses and slow motion stretch the countdown.
		get { return Time.time - this._startTime; }
	}

	public float timeRemaining {
		// Example: 50 s played with 30 bonus gives 120 - 50 + 30 = 100. The result floors at 0,
		// which Update treats as timeout.
		get { return Mathf.Max(TIMEOUT_TIME - runningTime + bonusTime, 0); }
	}
	
	private float IntroZoomFunction (float t) {
		t = Mathf.Clamp01(t);
		// (cos((t-1)π) + 1)/2 eases smoothly from 0 to 1, and squaring makes the start slower: at
		// t 0.5 it gives 0.5 squared, which is 0.25.
		return Mathf.Pow((Mathf.Cos((t-1) * Mathf.PI) + 1)/2, 2);
	}

	public void Invoke_TimeScaleIndependent (Callback callback, float time) {
		timeScaleIndependentInvokes.Add(new TimeScaleIndependentInvoke(callback, time));
	}
	
	private void BecomeSensei()
	{
		if (Facades<TrackingFacade>.Instance != null) Facades<TrackingFacade>.Instance.LogCustomMetric("sensei");
		_scrollProgress = 0;
		ClearElements();
		// The classic level uses Splinter in place of the sensei.
		player.TransformToType(LevelLoader.Instance._level == ELevel.CLASSIC ? EElement.SPLINTER_CLASSIC : EElement.SENSEI);
	}
	
	private void BecomeGold()
	{
		if (Facades<TrackingFacade>.Instance != null) Facades<TrackingFacade>.Instance.LogCustomMetric("bell");
		ClearElements();
		player.TransformToType(EElement.TURTLE_GOLD);
	}

	public void PizzaSliceCollected () {
		// Heals one point, capped at Character.MAX_HITPOINTS.
		player.hitPoints = Mathf.Min(player.hitPoints + 1, Character.MAX_HITPOINTS);
		HUD.SetLives((int)player.hitPoints);
		if (Facades<AudioFacade>.Instance != null) Facades<AudioFacade>.Instance.PlaySound("hud_pickup_pizza", 1);
	}
	
	void SpawnNextElement () {
	}

	private int elementIndex;
	private EElement[] elementSequence = new EElement[] {EElement.TURTLE_R, EElement.TURTLE_L, EElement.TURTLE_D, EElement.TURTLE_M};
	private float bossSpawnTimer = BOSS_SPAWN_INTERVAL;
	private AudioSource ambienceLoop_City;
	private AudioSource ambienceLoop_Sewer;
	private AudioReverbZone reverb;

	/// <summary>
	/// Nearest spawner by squared 3D distance; returns null when bossSpawners is empty.
	/// </summary>
	Spawner GetBossSpawner () {
		float minDist = Mathf.Infinity;
		Spawner closestSpawner = null;
		
		foreach (Spawner spawner in bossSpawners) {
			float dist = Vector3.SqrMagnitude(spawner.transform.position - player.transform.position);
			if (dist < minDist) {
				minDist = dist;
				closestSpawner = spawner;
			}
		}
		
		return closestSpawner;
	}
	
	public Spawner[] bossSpawners;

	private float bonusTime = 0;
	private float bonusTimeTarget = 0;
	private OneShotAudio bonusTimeBeep;
	private Spawner activeBossSpawner;
	
	public void HideInstructions () {
		// Restores the time frozen by ShowInstructions before the scaled Invoke calls, so those
		// can count down.
		Time.timeScale = 1;
		
		if (PlayerPrefs.GetString("hasShownTutorial", "false") == "false")
		{
			PlayerPrefs.SetString("hasShownTutorial", "true");
			state = EState.TUTORIAL;
			Invoke("ShowTutorial", 0.5f);
		}
		else Invoke("EndTutorial", 0.5f);
	}
	
	public AudioSource StartLoop (string id) {
		// Needs an AudioListener in the scene. The loop ignores effects and reverb zones, so the
		// reverb Update toggles does not colour it.
		AudioSource loop = Object.FindObjectOfType<AudioListener>().gameObject.AddComponent<AudioSource>();
		loop.clip = AudioFacade.GetSound(id);
		loop.loop = true;
		loop.Play();
		loop.bypassEffects = true;
		loop.bypassReverbZones = true;
		return loop;
	}

	void OnBossDied (Character character, Character.DeathType deathType) {
		if (Facades<TrackingFacade>.Instance != null) Facades<TrackingFacade>.Instance.LogCustomMetric("shredderKilled");
		// Only a boss killed by a HIT earns bonus time.
		if (deathType == Character.DeathType.HIT) AddBonusTime(BONUS_TIME_PER_BOSS);
	}
	
	private void AddBonusTime (float time) {
		// Raises only the target; Update counts bonusTime up to it while the beep plays.
		bonusTimeTarget += time;
		HUD.Instance.AddBonusTime(time);
		Facades<AudioFacade>.Instance.PlaySound("level_up", 1);
		if (bonusTimeBeep) bonusTimeBeep.Stop();
		bonusTimeBeep = Facades<AudioFacade>.Instance.PlaySound("text_scroll", Facades<AudioFacade>.Instance.audioController.transform, false, 1, true);
	}
	
	public float normBonusAddTime {
		get {
			// Fraction of the pending bonus already added: a gap of 30 gives 0, 15 gives 0.5 and
			// none gives 1; gaps above 30 clamp to 0.
			return 1 - Mathf.Clamp01((bonusTimeTarget - bonusTime) / BONUS_TIME_PER_BOSS);
		}
	}
	
	private const float BONUS_TIME_PER_BOSS = 30;
	private const float BONUS_TIME_ADD_SPEED = 15;
}
