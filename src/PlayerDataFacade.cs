/*
 * Holds the player's saved progress in a node tree and answers queries about it. It covers
 * per-world kill, pickup, time and streak totals, medals and unlocks (through LevelDataFacade),
 * the experience level worked out from total xp, upgrade points, and the music and sfx switches.
 * Initialise runs on the initialise message, caches the child nodes and registers the facade;
 * every other member reads those cached fields, so none can be used before it. Level numbers are
 * 1-based and map to index level-1 in the worlds list. Setting music or sfx pushes the value to
 * AudioFacade and sends the matching synapse if one is present.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

public class PlayerDataFacade : Neuron {
    /// <summary>
    /// Each upgrade level is worth this many grades when pointsSpent counts points.
    /// </summary>
    private const int GRADES_PER_STAT = 5;
	/// <summary>
	/// Cap that possiblePointsLeftToSpend and hasMaxedAllStats compare against.
	/// </summary>
	private const int TOTAL_SPENDABLE_POINTS = 45;
	
	private List<Neuron> _worlds;
    private StatNeuron _damage;
    private StatNeuron _lives;
    private StatNeuron _speed;
    private Neuron _totalxp;
		
	// This Synapse gets fired everytime the player has levelled up
	private Synapse _onLevelUp;
	private Synapse _onMusicChanged;
	private Synapse _onSfxChanged;

	private StatNeuron _music;
    private StatNeuron _sfx;
    private int _startXp;
    private int _deltaXpPerLevel;

    public PlayerDataFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters) {
    }

    private void Initialise() {
		Debug.Log("PlayerDataFacade: initialise. " + serialize());
		
        _worlds = new List<Neuron>();
        getNeuron("playerStats/worlds").getChildren(_worlds);
        _damage = getNeuron("upgrades/damage") as StatNeuron;
        _lives = getNeuron("upgrades/lives") as StatNeuron;
        _speed = getNeuron("upgrades/speed") as StatNeuron;
        _totalxp = getNeuron("playerStats/totalxp");
		// The xp cost of level 1, and how much the cost grows with each level after it.
		_startXp = (int)getNumber("xpPerLevel/start");
		_deltaXpPerLevel = (int)getNumber("xpPerLevel/increment");
		// tryGetChild allows these synapses to be absent, which is why the setters check them for
		// null.
		_onLevelUp = tryGetChild("onLevelUp") as Synapse;
		_onMusicChanged = tryGetChild("onMusicChanged") as Synapse;
		_onSfxChanged = tryGetChild("onSfxChanged") as Synapse;
        _music = getNeuron("localSettings/music") as StatNeuron;
        _sfx = getNeuron("localSettings/sfx") as StatNeuron;
        Facades<PlayerDataFacade>.Register(this);
    }
	
	/// <summary>
	/// Mirrors the music and sfx booleans to AudioFacade when their paths change, and skips this if
	/// no AudioFacade is registered yet. It returns true in every case.
	/// </summary>
	public override bool onChange(string changePath){
		
		if(Facades<AudioFacade>.Instance != null) {
			
			if(changePath == "localSettings/music.Boolean") {
				Facades<AudioFacade>.Instance.musicEnabled = musicEnabled;
			}
			
			if(changePath == "localSettings/sfx.Boolean") {
				Facades<AudioFacade>.Instance.sfxEnabled = sfxEnabled;				
			}
		}
		return true;
	}

    public override void onMessage(Neuron messageItem, Neuron resultItem) {
        base.onMessage(messageItem, resultItem);

        switch (messageItem.getName()) {
            case INITIALISE_STRING :
                Initialise();
                break;

            case "toggleMusic":
                ToggleMusic();
                break;

            case "toggleSfx":
                ToggleSfx();
                break;
        }
    }

    /// <summary>
    /// Goes through the musicEnabled setter, so AudioFacade and onMusicChanged are both updated.
    /// </summary>
    public void ToggleMusic() {
        musicEnabled = !musicEnabled;
    }

	public bool musicEnabled {
		get { return _music.Value.Bool; }
		set {
			_music.Value.Bool = value;
			// The setter reads Facades<AudioFacade>.Instance without a null check, so AudioFacade
			// must already be registered when it runs.
			Facades<AudioFacade>.Instance.musicEnabled = musicEnabled;
			
			if(_onMusicChanged != null) 
			{
				Debug.Log("Sending music changed message(s)");
				_onMusicChanged.Send();
			}
			
			Debug.Log("musicEnabled: " + _music.Value.Bool);
		}
	}
	

    public void ToggleSfx() {
        // Writes the node directly rather than through sfxEnabled, so this call neither sets
        // AudioFacade nor sends onSfxChanged itself.
        _sfx.Value.Bool = !_sfx.Value.Bool;
    }

	public bool sfxEnabled {
		get { return _sfx.Value.Bool; }
		set {
			_sfx.Value.Bool = value;	
			Debug.Log("Sfx: " + _sfx.Value.Bool);
			Facades<AudioFacade>.Instance.sfxEnabled = _sfx.Value.Bool;
			if(_onSfxChanged != null) 
			{
				_onSfxChanged.Send();
			}
		}
	}
	
	public bool MusicOn 
	{
		get 
		{ 
			return _music.Value.Bool; 
		}
	}
	
	public bool SfxOn 
	{
		get 
		{ 
			return _sfx.Value.Bool; 
		}
	}
	
    /// <summary>
    /// level is 1-based. Level 0, or a level past the last world, is out of range for the list
    /// indexer and throws.
    /// </summary>
    public int GetCumulativeKillsForWorld(int level) {
        return GetStatForWorld(level - 1, "cumulativeKills");
	}
	
	public int GetCumulativeKillsForAll() {
		return GetStatForAll("cumulativeKills");
    }

    public int GetCumulativePickupsForWorld(int level) {
        return GetStatForWorld(level - 1, "cumulativePickups");
    }

	public int GetCumulativePickupsForAll() {
		return GetStatForAll("cumulativePickups");
	}
	
	public int GetCumulativeTimeForWorld(int level) {
		return GetStatForWorld(level - 1, "cumulativeTimePlayed");
	}
	
	public int GetCumulativeTimeForAll() {
		return GetStatForAll("cumulativeTimePlayed");
	}
	
	/// <summary>
	/// Splits the total seconds into hours, minutes and seconds. For 3725 this gives "1 hour, 2
	/// minutes and 5 seconds", and for 0 it gives "0 seconds". A unit is singular only when it is
	/// exactly 1.
	/// </summary>
	public string GetCumulativeTimeReadable() {
		float seconds = GetCumulativeTimeForAll()%60;
		int minutes = (GetCumulativeTimeForAll()/60) % 60;
		int hours = GetCumulativeTimeForAll()/3600;
		
		string secondString = seconds == 1 ? "second":"seconds";
		string minuteString = minutes == 1 ? "minute":"minutes";
		string hourString = hours == 1 ? "hour":"hours";
		
		if(hours > 0) return hours + " " + hourString + ", " + minutes + " " + minuteString + " and " + seconds + " " + secondString;
		if(minutes > 0) return minutes + " " + minuteString + " and " + seconds + " " + secondString;
		return seconds + " " + secondString;
	}
	
	public int GetStreakForWorld(int level) {
		return GetStatForWorld(level - 1, "bestStreak");
	} 
	
	private int GetStatForWorld(int worldId, string stat) {
		// The stored number is cast to int, so any fractional part, such as time played, is
		// truncated.
		return (int)_worlds[worldId].getNumber(stat);
	}
	
	private int GetStatForAll(string stat) {
		int cumulative = 0;
        foreach (Neuron world in _worlds) {
			cumulative += (int)world.getNumber(stat);
		}
		return cumulative;
	}		

	/// <summary>
	/// Level 1 is always open; every other level needs at least Bronze on the level before it.
	/// </summary>
	public bool IsLevelUnlocked(int level) { 
		if(level == 1) return true; 
		return IsMedalAchieved(level - 1, LevelDataFacade.Medal.Bronze); 
	}
	
	public bool IsMedalAchieved(int level, LevelDataFacade.Medal medal) {
		return GetMedal(level) >= medal;
	}
	
	public LevelDataFacade.Medal GetMedal(int level) {
		return Facades<LevelDataFacade>.Instance.GetHighestMedalForKills(level, GetCumulativeKillsForWorld(level));
	}
	
	/// <summary>
	/// Gives the kill threshold for the next medal up. Locked, None or any other value leads to
	/// Bronze, Bronze to Silver, and Silver to Gold. Once Gold is held, the Gold threshold keeps
	/// being returned.
	/// </summary>
	public int GetKillsRequiredByNextMedal(int level) {
		LevelDataFacade.Medal medal = LevelDataFacade.Medal.Locked;
		switch (GetMedal(level)) {
			case LevelDataFacade.Medal.Locked:
			case LevelDataFacade.Medal.None:
			default: 
				medal = LevelDataFacade.Medal.Bronze; 
				break;
				
			case LevelDataFacade.Medal.Bronze: 
				medal = LevelDataFacade.Medal.Silver; 
				break;
				
			case LevelDataFacade.Medal.Silver: 
				medal = LevelDataFacade.Medal.Gold; 
				break;
				
			case LevelDataFacade.Medal.Gold: 
				medal = LevelDataFacade.Medal.Gold; 
				break;
		}
		return Facades<LevelDataFacade>.Instance.GetKillsRequiredForMedal(level, medal);
	}
	
	/// <summary>
	/// Adds this run to the world's totals. bestStreak keeps the larger of its stored value and
	/// this run's kills.
	/// </summary>
	public void RecordLevelStats(int level, int enemiesKilled, int pickupsCollected, float timePlayed) {
		int worldN = level - 1;
		_worlds[worldN].getChild("cumulativeKills").Number += enemiesKilled;
		_worlds[worldN].getChild("cumulativePickups").Number += pickupsCollected;
		_worlds[worldN].getChild("cumulativeTimePlayed").Number += timePlayed;
        Neuron n = _worlds[worldN].getChild("bestStreak");
        if (n.Number < enemiesKilled)
            n.Number = enemiesKilled;
	}
	
	public int totalxp {
		get { return _totalxp.Value.Int; }
	}

    public int currentLevelXpDelta {
		get { return getXpDeltaForLevel(level); }
	}

    /// <summary>
    /// Cost to go from this level to the next. With start 100 and increment 50, level 1 costs 100
    /// and level 3 costs 200.
    /// </summary>
    public int getXpDeltaForLevel(int level) {
        return _startXp + ((level - 1) * _deltaXpPerLevel);
    }

    public int level {
        get {
            // Subtracts each level's cost in turn and counts the steps until the xp left goes
            // negative. With costs 100, 150, 200 and a total of 250, the third step leaves -200,
            // so the level is 3; a total of 0 gives level 1. The configured costs must be
            // positive, or the loop never ends.
            int level = 0;
			int xpLeft = totalxp;
			int startXp = _startXp;
			
			// Gives us what level we are on
			do{
				level++;
				xpLeft -= startXp;
				
				startXp += _deltaXpPerLevel;
			}while(xpLeft >= 0);
			
			return level;
		}
	}
	
	public int xp {
		get { 
			// The same walk as level, returning the xp left over after the last full level. A
			// total of 120 gives 20, and 250 gives 0.
			int total = totalxp;
			int startXp = _startXp;
			int remainder = total;
			
			while(true){
			
				total -= startXp;
				
				if(total >= 0) {
					remainder = total;
				} else {
					return remainder;
				}
				
				startXp += _deltaXpPerLevel;
			}
		}
	}
	
	public float xpPercent {
		// Fraction of the current level's cost already earned: 120 total xp with a first-level
		// cost of 100 gives 20/100 = 0.2.
		get { return (float)xp / currentLevelXpDelta; }
	}

    public int levelPointsToSpend {
        // One point per level reached after the first, less those spent, up to what is left to spend.
        get { return Mathf.Clamp(level - 1 - pointsSpent, 0, possiblePointsLeftToSpend); }
	}

	public int pointsSpent {
        // Each stat counts level × 5 + grade, so damage at level 2, grade 3 counts 13. The three
        // stats are summed.
        get { return (damage.Value.Int * GRADES_PER_STAT + (int)_damage.getNumber("grade")) 
				   + (speed.Value.Int * GRADES_PER_STAT + (int)_speed.getNumber("grade")) 
				   + (lives.Value.Int * GRADES_PER_STAT + (int)_lives.getNumber("grade")); }
	}
	
	public int possiblePointsLeftToSpend {
		get { return TOTAL_SPENDABLE_POINTS - pointsSpent; }
	}
	
	public void AddXp(int xpToAdd) {
		// Negative amounts are rejected with a warning and change nothing.
		if(xpToAdd < 0) {
			Debug.LogWarning("Cannot subtract xp");
			return;
		}
		
		// Level is compared before and after the add. A single call that crosses several levels
		// sends one level-up and logs one metric, but adds a point for each level gained.
		int previousLevel = level;
        _totalxp.Value.Int += xpToAdd;
		int newLevel = level;
		
		if(newLevel > previousLevel) {
			if(_onLevelUp != null) _onLevelUp.Send();
			for (int l = previousLevel; l < newLevel; l++) LevelController.Instance.AddPoint();
			Debug.Log("TRACKING: LEVEL UP [" + newLevel.ToString() + "] ");
			// The level is sent zero-padded to three digits, so 7 becomes "007".
			Facades<TrackingFacade>.Instance.setMetricData("level", newLevel.ToString("D3"));
			Facades<TrackingFacade>.Instance.LogCustomMetric("levelup");
		}
	}
	
    public Neuron damage {
        get { return _damage; }
    }

    public Neuron speed {
        get { return _speed; }
    }

    public Neuron lives {
        get { return _lives; }
    }

    /// <summary>
    /// The level is the node's own value and the grade is its "grade" child. The tracking name is
    /// the node's name followed by the level and grade digits, e.g. level 2, grade 3 appends "23".
    /// </summary>
    public void SetUpgradeStat(Neuron data, int level, int grade) {
        data.Value.Int = level;
        data.setValue("grade", grade);
		
		string trackString = data.getName() + level.ToString() + grade.ToString();
		Debug.Log("TRACKING: UPGRADE [" + trackString + "] ");
		Facades<TrackingFacade>.Instance.LogCustomMetric(trackString);
    }

    public void GetUpgradeStat(Neuron data, out int level, out int grade) {
        level = data.Value.Int;
        grade = (int)data.getNumber("grade");
    }
	
	public bool hasMaxedAllStats {
		get { return pointsSpent >= TOTAL_SPENDABLE_POINTS; }
	}
}
