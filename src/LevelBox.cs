/*
 * Drives one level card in a horizontal row. Init runs once, caching child objects and fixing the
 * spacing from the screen width. Initialise runs every time the card is shown: it resets the
 * card's transform, picks the medal graphic and fills in the kill counts. The card is then shifted
 * right by one spacing per level. PlayReleased starts the level only if the play button was
 * enabled and the level is unlocked.
 */
using UnityEngine;
using System.Linq;

public class LevelBox : MonoBehaviour
{
	[HideInInspector]
	public float spacing;
	
	int _levelNumber;
	public int levelNumber { get { return _levelNumber; } }
	
	public GUIObject guiObject;
	
	float _targetX;
	public float targetX { get { return _targetX; } }
	
	// the position your mouse was when play pressed
	Vector3 playPressPos;
	
	GUIObject _locked;
	GUIObject _bronze;
	GUIObject _silver;
	GUIObject _gold;
	
	GUIObject _enemiesKilledLbl;
	GUIObject _enemiesKilledLbl_Gold;
	GUIObject _enemiesNeededLbl;

	GUIObject _enemiesTextGold;
	GUIObject _enemiesText;
	
	GUIObject _lvlNameLabel;
	
	bool hasInited = false;
	
	/// <summary>
	/// Later calls still reset scale and position before the shift, so repeated calls do not add up
	/// offsets.
	/// </summary>
	public void Initialise(int levelNumber)
	{
		if (!hasInited)
		{
			Init(levelNumber);
			hasInited = true;
		}
		
		guiObject.gameObject.transform.localScale = Vector3.one;
		guiObject.gameObject.transform.position = Vector3.zero;
		playButtonActive = false;
		
		LevelDataFacade.Medal medal = Facades<PlayerDataFacade>.Instance.GetMedal(levelNumber);
		
		// fix players afflicted by the Achieve All medals bug
		if (medal == LevelDataFacade.Medal.Locked)
		{
			// An unlocked level reported as Locked is shown as having no medal.
			if (Facades<PlayerDataFacade>.Instance.IsLevelUnlocked(levelNumber))
			{
				medal = LevelDataFacade.Medal.None;
			}
		}

		_locked.active = 	medal == LevelDataFacade.Medal.Locked;
		_bronze.active = 	medal == LevelDataFacade.Medal.Bronze;
		_silver.active = 	medal == LevelDataFacade.Medal.Silver;
		_gold.active = 	medal == LevelDataFacade.Medal.Gold;

		// visibility and active aren't in sync for the gui text elements,
		// so have to set them both
		_enemiesTextGold.active = _enemiesNeededLbl.active = 
			_enemiesNeededLbl.visible = _enemiesKilledLbl.active =
				_enemiesKilledLbl.visible = _enemiesText.visible =
					_enemiesText.active = _enemiesKilledLbl_Gold.active = 
						_enemiesKilledLbl_Gold.visible =
							_enemiesTextGold.visible = true;

		
		_enemiesKilledLbl.guiText = Facades<PlayerDataFacade>.Instance.GetCumulativeKillsForWorld(levelNumber).ToString();
		_enemiesKilledLbl_Gold.guiText = Facades<PlayerDataFacade>.Instance.GetCumulativeKillsForWorld(levelNumber).ToString();
		_enemiesNeededLbl.guiText = Facades<PlayerDataFacade>.Instance.GetKillsRequiredByNextMedal(levelNumber).ToString();
		
		// A gold card shows only the gold kill text; any other card shows the kill count with the
		// kills needed for the next medal.
		_enemiesTextGold.active = _enemiesKilledLbl_Gold.active = 
			_enemiesKilledLbl_Gold.visible = _enemiesTextGold.visible = 
				(medal == LevelDataFacade.Medal.Gold);

		_enemiesText.visible = _enemiesText.active = _enemiesKilledLbl.active = 
			_enemiesKilledLbl.visible = _enemiesNeededLbl.active =
				_enemiesNeededLbl.visible = !(medal == LevelDataFacade.Medal.Gold);
		
		// For example, with a 1000-pixel-wide screen the spacing is 350, so level 3 sits at x =
		// 700 and its targetX is -700.
		guiObject.gameObject.transform.Translate((levelNumber - 1) * spacing, 0f, 0f);
	}
	
	void Init(int levelNumber)
	{
		_levelNumber = levelNumber;
		
		spacing = Screen.width * 0.35f;
		
		_targetX = (1 - levelNumber) * spacing;
		
		getChild("lvlNameLabel").guiText = Facades<LevelDataFacade>.Instance.GetLevelStringIDRel(levelNumber);
		
		guiObject = transform.GetComponent<GUIEd_Object>()._object;
		
		_locked = getChild("medals/locked");
		_bronze = getChild("medals/bronze");
		_silver = getChild("medals/silver");
		_gold = getChild("medals/gold");
		
		_enemiesTextGold = getChild("enemiesTextGold");
		_enemiesText = getChild("enemiesText");
		_enemiesKilledLbl = getChild("enemiesText/enemiesKilledLbl");
		_enemiesKilledLbl_Gold = getChild("enemiesTextGold/enemiesKilledLbl");
		_enemiesNeededLbl = getChild("enemiesText/enemiesNeededLbl");
	}
	
	/// <summary>
	/// Looks up a child under this card's own GUI path.
	/// </summary>
	public GUIObject getChild(string path)
	{
		return GUIObject.Find(transform.GetComponent<GUIEd_Object>().path + "/" + path);
	}
	
	public void PlayPressed()
	{
		playPressPos = Input.mousePosition;
	}
	
	/// <summary>
	/// Needs the play button enabled, the MainMenu location and an unlocked level, unless the cheat
	/// key is held.
	/// </summary>
	public void PlayReleased()
	{
		if (!_playButtonActive)
		{
			return;
		}

		if (Facades<FlowFacade>.Instance == null
		    || Facades<FlowFacade>.Instance.CurrentLocation != "MainMenu")
		{
			return;
		}
		
		if (!Facades<PlayerDataFacade>.Instance.IsLevelUnlocked(_levelNumber)
			&& !Keys.cheat)
		{
			return;
		}
				
		LevelLoader.Instance.levelToLoad = _levelNumber;
		// Reverse lookup from number to level type; the setter below enables the button only for
		// numbers in _levelNumbers.
		LevelLoader.Instance._level = LevelLoader._levelNumbers.First(level => level.Value == _levelNumber).Key;

		ResultsScreen rs = Facades<GUILayoutFacade>.Instance.GetDock("Results").gameObject.GetComponent<ResultsScreen>();
		Facades<FlowFacade>.Instance.FollowLink("Play");
		
		Facades<AudioFacade>.Instance.PlaySound("gui_select");
		Facades<AudioFacade>.Instance.StopMusic();
	}
	
	bool _playButtonActive;
	public bool playButtonActive
	{ 
		get
		{
			return _playButtonActive;
		} 
		// The button is shown only when the card is active for a known level number that is also
		// unlocked.
		set
		{
			_playButtonActive = value && LevelLoader._levelNumbers.ContainsValue(_levelNumber);
			getChild("playLvlBtn").active = _playButtonActive && Facades<PlayerDataFacade>.Instance.IsLevelUnlocked(_levelNumber);
		} 
	}
}
