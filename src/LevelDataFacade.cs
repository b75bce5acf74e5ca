/*
 * Reads each level's medal thresholds from the data tree and turns a kill count into a medal. A
 * level's node sits at "levels/level{n}" and has one child per medal, named after it, whose
 * integer value is the number of kills that medal needs. GetHighestMedalForKills tests those
 * thresholds from Gold down to Bronze. On the initialise message the instance registers itself, so
 * other code reaches it through Facades<LevelDataFacade>.Instance.
 */
using UnityEngine;
using DeepThought;

public class LevelDataFacade : Neuron {
	public LevelDataFacade(Neuron parent, CreationParameters parameters) : base (parent, parameters) {}
	
	public int GetKillsRequiredForMedal(int level, Medal medal) {
		return GetLevelProperty(level, medal.ToString());
	}
	
	public Medal GetHighestMedalForKills(int level, int kills) {
		// The first threshold met wins. With Bronze 10, Silver 20 and Gold 30, 25 kills fails Gold
		// and returns Silver. Anything below Bronze gives Locked, never None.
		if(kills >= GetKillsRequiredForMedal(level, Medal.Gold)) return Medal.Gold;
		if(kills >= GetKillsRequiredForMedal(level, Medal.Silver)) return Medal.Silver;
		if(kills >= GetKillsRequiredForMedal(level, Medal.Bronze)) return Medal.Bronze;
		return Medal.Locked;
    }
    public Neuron GetLevel(int levelNumber) {
        return getNeuron(string.Format("levels/level{0}", levelNumber));
    }
	public string GetLevelStringIDRel(int levelNumber) {
		return string.Format("levelName{0}", levelNumber.ToString());
	}
	
	public string GetLevelStringID(int levelNumber) {
		return string.Format("MainMenu.levelName{0}", levelNumber.ToString());
	}
    public string GetLevelName(int levelNumber) {
        return Facades<LocalisationFacade>.Instance.GetStringOrEmpty(GetLevelStringID(levelNumber));
	}
	
	private int GetLevelProperty(int level, string property) {
		return GetLevel(level).getChild(property).Value.Int;
	}
	
	/// <summary>
	/// Values rise from Locked to Gold, so callers can compare medals with &gt;= and a higher medal
	/// counts as meeting a lower one.
	/// </summary>
	public enum Medal {
		Locked = 0,
		None,
		Bronze,
		Silver,
		Gold,
	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem) {
		base.onMessage(messageItem, resultItem);
		
		switch(messageItem.getName()) {
			case INITIALISE_STRING :
				Facades<LevelDataFacade>.Register(this);
				break;
		}
	}
}
