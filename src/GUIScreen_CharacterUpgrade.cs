/*
 * Runs the screen where points are spent on damage, speed and lives. Each UpgradeBar reads its
 * saved stat and shows grades as fill pips and levels as icons. A press spends one grade through
 * OnUpgrade, and Update then steps through a chain: a pip animation, then, if the bar is now full,
 * a flash, then a run through the character pictures that ends with fill back at zero and one
 * level gained. While _transitioningBar is set, every new press is ignored. Data is saved after
 * each grade except the one that fills the bar, and again after the level-up.
 */
using UnityEngine;
using DeepThought;
using System;

public class CharacterUpgrade : MonoBehaviour {
	public UpgradeBar damageBar;
	public UpgradeBar speedBar;
	public UpgradeBar livesBar;
	public GUIEd_Object[] characterPics;
	public GUIEd_Object pointsToSpend;

	/// <summary>
	/// Grades per level and levels per bar both come from the damage bar and are used as the limits
	/// for all three bars.
	/// </summary>
	private int _maxFill;
	private int _maxUpgrade;
	/// <summary>
	/// Kept so a confirmation popup answered later still knows which bar to upgrade.
	/// </summary>
	private UpgradeBar _pressedBar;

	/// <summary>
	/// Seconds each character picture is shown during the level-up run.
	/// </summary>
	private const float CHAR_TRANSITION_LEN = 0.15f;
	private const float CHAR_TRANSITION_STRETCH = 1.54f; // Slow down last frame to emphasise it.
	/// <summary>
	/// Bar whose animation chain is running; while it is non-null, Update drives the chain and
	/// OnUpgrade rejects presses.
	/// </summary>
	private UpgradeBar _transitioningBar;
	private float _transitionTime;
	private int _currentChar;
	private bool _showing;
	
	private AnimationType _animType;

	// DEBUGGING.
	private bool DO_SKIP_CONFIRMATION_DIALOG = true;

	enum AnimationType {
		None, Grade, Flash, Upgrade
	};

	void OnScreenActivated() {
		Debug.Log ("Character Upgrade Screen Activated");
        PlayerDataFacade pdf = Facades<PlayerDataFacade>.Instance;
		
		#region Initialise Bars.
		damageBar.Initialise(pdf, pdf.damage);
		speedBar.Initialise(pdf, pdf.speed);
		livesBar.Initialise(pdf, pdf.lives);

		if (damageBar.numGrades != speedBar.numGrades || damageBar.numGrades != livesBar.numGrades)
		{
			Debug.LogWarning("Fill bars have different numbers of subdivision. This code won't work.");
		}

		if(damageBar.numLevels != speedBar.numLevels || damageBar.numLevels != livesBar.numLevels) {
			Debug.LogWarning("Icons are different amounts. This code won't work.");
		}
		#endregion
		pointsToSpend._object.guiText = pdf.levelPointsToSpend.ToString();
		// This relies on all bars matching, which the two warnings above check.
		_maxFill = damageBar.numGrades;
		_maxUpgrade = damageBar.numLevels;
		// Clearing these keeps a chain left running from an earlier visit from blocking input now.
		_pressedBar = null;
		_transitioningBar = null;
		_showing = true;

		// Music Stuff.		
		Facades<AudioFacade>.Instance.StartMusic("Pelrenor_Theme_02", 0.1f, 1.0f, false);

		// Restart.
		Time.timeScale = 1;
		
		// Disable any buttons we can't use.
		UpdateButtonVisibilities();
	}
	
	void OnScreenDeactivated() {
		if (_showing) {
			_showing = false;
		}
	}

	void OnUpgrade(UpgradeBar bar) {
		// Ignore them if we're already doing a transition.
		if (_transitioningBar != null) {
			return;
		}
		// A bar already at the top level takes no more points.
		if (bar.upgradeLevel == _maxUpgrade) {
			return;
		}
		Facades<AudioFacade>.Instance.PlaySound("gui_spend_point", 1.0f);
		StartGradeTransition(bar);
	}
	
	void StartGradeTransition(UpgradeBar bar) {
		_transitioningBar = bar;
		_animType = AnimationType.Grade;
		// The fillLevel setter plays the new pip's animation. When this grade fills the bar (for
		// example 4 to 5 of 5), nothing is saved here; OnUpgradeComplete saves after resetting
		// fill to 0 and raising the level.
		bar.fillLevel++;
		if (bar.fillLevel < _maxFill)
		{
			// Data already written if we're leveling up to the next dock.
			_transitioningBar.UpdateData();
			pointsToSpend._object.guiText = Facades<PlayerDataFacade>.Instance.levelPointsToSpend.ToString();
			// Disable anything we can't use, or turn something back on if we can now use it.
			UpdateButtonVisibilities();
		}
	}

	void StartFlashAnimation(UpgradeBar bar) {
		_transitioningBar = bar;
		_transitioningBar.Flash();
		_animType = AnimationType.Flash;

		Facades<AudioFacade>.Instance.PlaySound("gui_level_up", 1.0f);
	}
	
	
	void StartUpgradeTransition(UpgradeBar bar) {
		_transitioningBar = bar;
		_transitionTime = Time.time;
		_currentChar = 0;
		_animType = AnimationType.Upgrade;
		
		// Kickstart animation.
		characterPics[_currentChar].OnPlayAnimation (1.0f);
	}
	
	void Update() {
		if (_transitioningBar != null) {
			switch (_animType) {
				case AnimationType.Upgrade:
					UpdateTransitioningBar();
					break;
				case AnimationType.Grade:
					UpdateTransitioningGrade();
					break;
				case AnimationType.Flash:
					UpdateTransitioningFlash();
					break;
			}
			
		}
	}

	/// <summary>
	/// Waits for the pip animation; a full bar goes on to flash, any other bar simply unlocks
	/// input.
	/// </summary>
	void UpdateTransitioningGrade()
	{
		_transitioningBar.Update();
		if (_transitioningBar.TransitionFinished) {
			if(_transitioningBar.fillLevel == _maxFill) {
				StartFlashAnimation(_transitioningBar);
			} else {
				OnGradeComplete();
			}
		}
	}

	/// <summary>
	/// When the full-bar flash ends, the character picture run begins.
	/// </summary>
	void UpdateTransitioningFlash() {
		_transitioningBar.Update();
		if (_transitioningBar.TransitionFinished) {
				StartUpgradeTransition(_transitioningBar);
		}
	}
	
	/// <summary>
	/// Every CHAR_TRANSITION_LEN seconds this moves to the next picture and takes one from
	/// fillLevel; lowering it only redraws the pips, with no animation. With 3 pictures and a full
	/// bar of 5, fill goes 4, 3, 2, and after about 0.45 s the upgrade completes.
	/// </summary>
	void UpdateTransitioningBar() {
		// Fraction of the current picture's time used; above 1, that picture's slot is over.
		float len = (Time.time - _transitionTime) / CHAR_TRANSITION_LEN;
		if(len > 1)
		{
			_currentChar++;
			
			_transitioningBar.fillLevel--;
			_transitionTime = Time.time;
			
			// The count is checked before playing, so the index never runs past characterPics.
			if(_currentChar == characterPics.Length) {
				OnUpgradeComplete ();
				return;
			}
			
			characterPics[_currentChar].OnPlayAnimation(1.0f);
		}
	}
	
	/// <summary>
	/// Releases the input lock after a grade that did not fill the bar.
	/// </summary>
	void OnGradeComplete() {
		_transitioningBar = null;
	}
	/// <summary>
	/// Setting fill to 0 redraws all pips dim. Raising upgradeLevel refreshes the icons and hides
	/// the rank bar once the top level is reached. Both happen before UpdateData so the saved pair
	/// is consistent.
	/// </summary>
	void OnUpgradeComplete() {
		_transitioningBar.fillLevel = 0;
		_transitioningBar.upgradeLevel++;
		
		// data is written now.
		_transitioningBar.UpdateData();
		
		_transitioningBar = null;
		
		pointsToSpend._object.guiText = Facades<PlayerDataFacade>.Instance.levelPointsToSpend.ToString();
		
		// Disable anything we can't use, or turn something back on if we can now use it.
		UpdateButtonVisibilities();
	}

	/// <summary>
	/// All three press handlers record their bar first, then either upgrade at once or open the
	/// confirmation dialog and wait for OnLocationChange.
	/// </summary>
	void OnDamagePress() {
		_pressedBar = damageBar;
		if (!_pressedBar.canUpgrade){
			return;
		}
		if(DO_SKIP_CONFIRMATION_DIALOG) {
			OnUpgrade(_pressedBar);
		} else {
			PopUp ();
		}
	}
	void OnSpeedPress() {
		_pressedBar = speedBar;
		if (!_pressedBar.canUpgrade){
			return;
		}
		if(DO_SKIP_CONFIRMATION_DIALOG) {
			OnUpgrade(_pressedBar);
		} else {
			PopUp ();
		}
	}
	void OnLivesPress() {
		_pressedBar = livesBar;
		if (!_pressedBar.canUpgrade) {
			return;
		}
		if(DO_SKIP_CONFIRMATION_DIALOG) {
			OnUpgrade(_pressedBar);
		} else {
			PopUp ();
		}
	}
	
	void PopUp() {
		Facades<FlowFacade>.Instance.FollowLink("Spend Point Dialog");
	}
	
	/// <summary>
	/// Short-circuit evaluation means args[1] is read only for popup messages, so those must carry
	/// at least two entries; any answer other than Yes leaves the pressed bar untouched.
	/// </summary>
	void OnLocationChange(string[] args) {
		if(args[0] == "popup" && args[1] == "Yes") {
			OnUpgrade(_pressedBar);
			_pressedBar = null;
		}
	}
	
	/// <summary>
	/// A button is hidden when no points are left or its bar is at the top level.
	/// </summary>
	void UpdateButtonVisibilities() {
		damageBar.button.active = damageBar.canUpgrade;
		speedBar.button.active = speedBar.canUpgrade;
		livesBar.button.active = livesBar.canUpgrade;
	}
}

/// <summary>
/// One upgradable stat on screen. It finds its pip, overlay and icon objects under the bar object,
/// mirrors the saved upgrade level and fill level, plays grade and flash animations, and reports
/// through TransitionFinished when they have ended.
/// </summary>
[System.Serializable]
public class UpgradeBar {
	public GUIEd_Object bar;

    /// <summary>
    /// One pip per grade, each with a child overlay that plays when that pip fills.
    /// </summary>
    private GUIObject[] _fills;
    private GUIObject[] _fillFadeOuts;
    private GUIEd_Object _fillUpAnim;

	private GUIObject[] _icons;
	private GUIObject[] _iconSplashes;

	private int _fillLevel;
	private int _upgradeLevel;
    private Neuron _data;
    /// <summary>
    /// Kept false while Initialise applies saved values, so they are drawn straight away and no
    /// animation plays.
    /// </summary>
    private bool _animate;
    /// <summary>
    /// Overlay currently playing; TransitionFinished polls it.
    /// </summary>
    private GUIObject _currentAnimationObject;

    enum AnimationType
    {
        None,
        GradeIncreaseAnimation,
        UpgradeIncreaseAnimation,
        FlashAnimation,
    }

    private AnimationType _animType;
	
	public int numLevels {
		get {
			return _icons.Length;
		}
	}
	
	public int numGrades {
		get {
			return _fills.Length;
		}
	}
	
	/// <summary>
	/// Paths and counts are fixed, so numGrades is always 5 and numLevels always 3. Objects that
	/// cannot be found are logged and left null.
	/// </summary>
	public void Initialise(PlayerDataFacade pdf, Neuron data) {
        _data = data;
        _fills = new GUIObject[5];
        _fillFadeOuts = new GUIObject[5];
        for (int i = 0; i < 5; i++)
        {
            string name = string.Format("RankBar/Fill{0}", i);
            _fills[i] = bar._object.getNeuron(name) as GUIObject;
            if(_fills[i] == null) {
				Debug.LogError("Could not find '" + name + "'");
			} else {
                name = string.Format("Fill{0}_anim", i);
				_fillFadeOuts[i] = _fills[i].getNeuron (name) as GUIObject;
                if (_fillFadeOuts[i] == null)
                {
                    Debug.LogError("Could not find '" + name + "'");
                }
                else
                {
                    // Overlays stay hidden until their pip's grade animation starts.
                    _fillFadeOuts[i].active = false;
                }
			}
		}
		
		_icons = new GUIObject[3];
        _iconSplashes = new GUIObject[3];
		for (int i = 0; i < 3; i++)
		{
            string nameSplash = string.Format("iconGroup/icon{0}splash", i);
            _iconSplashes[i] = bar._object.getNeuron(nameSplash) as GUIObject;
            if (_iconSplashes[i] == null)
            {
                Debug.LogError("Could not find '" + nameSplash + "'");
            }
            else
            {
                string name = string.Format("icon{0}", i);
                _icons[i] = _iconSplashes[i].getChild(name) as GUIObject;
                if (_icons[i] == null)
                {
                    Debug.LogError("Could not find '" + name + "'");
                }
            }
		}

        _fillUpAnim = bar.transform.Find("RankBar/FullBarAnim").gameObject.GetComponent<GUIEd_Object>();
        _fillUpAnim._object.active = false;

        _animate = false;
        _currentAnimationObject = null;
		// The saved values are assigned again through the setters so pips and icons are drawn
		// while _animate is still false.
		pdf.GetUpgradeStat(_data, out _upgradeLevel, out _fillLevel);
		upgradeLevel = _upgradeLevel;
		fillLevel = _fillLevel;
        _animate = true;
	}

	public void UpdateData() 
	{
		PlayerDataFacade pdf = Facades<PlayerDataFacade>.Instance;
		pdf.SetUpgradeStat(_data, _upgradeLevel, _fillLevel);
	}

	/// <summary>
	/// Does nothing; animation progress is checked only through TransitionFinished.
	/// </summary>
	public void Update() {
       
	}

    /// <summary>
    /// Plays the full-bar overlay and marks it as the animation that TransitionFinished waits on.
    /// </summary>
    public void Flash()
    {
        _currentAnimationObject = _fillUpAnim._object;
        _currentAnimationObject.active = true;
        _currentAnimationObject.visible = true;
        _currentAnimationObject.Refresh(true);

        _fillUpAnim.OnPlayAnimation(2.0f);            
        _animType = AnimationType.FlashAnimation;
    }

    /// <summary>
    /// True when nothing is tracked. Otherwise it polls the object's animating flag; when that is
    /// done it hides grade and flash overlays and clears the tracked state, so later calls also
    /// return true.
    /// </summary>
    public bool TransitionFinished
    {
        get
        {
            if (_animType == AnimationType.None || _currentAnimationObject == null)
            {
                return true;
            }

            // If the animation is complete
            if (!_currentAnimationObject.monoObject.animating)
            {
                switch(_animType)
                {
                    case AnimationType.GradeIncreaseAnimation:
                        _currentAnimationObject.active = false;
                        ClearAnimation();
                        return true;
                    case AnimationType.FlashAnimation:
                        _currentAnimationObject.active = false;
                        ClearAnimation();
                        return true;
                    case AnimationType.UpgradeIncreaseAnimation:
                        ClearAnimation();
                        return true;
                }
            }
            return false;
        }
    }

    private void ClearAnimation()
    {
        _currentAnimationObject = null;
        _animType = AnimationType.None;
    }

    /// <summary>
    /// pip is the index of the grade just filled, which is the old fill level: going from 2 to 3
    /// plays Fill2's overlay and sets Fill2 to full alpha.
    /// </summary>
    private void StartGradeIncreaseAnimation(int pip)
    {
        Debug.Log("StartGradeIncreaseAnimation");
        _currentAnimationObject = _fillFadeOuts[pip];
        _currentAnimationObject.active = true;
        _currentAnimationObject.visible = true;
        _currentAnimationObject.monoObject.OnPlayAnimation(5.0f);
        _animType = AnimationType.GradeIncreaseAnimation;
        _fills[pip].alpha = 1.0f;
    }
	
	public int fillLevel {
		get {
			return _fillLevel;
		}
		set {
            int old = _fillLevel;
			_fillLevel = value;

            // An increase while animating lights only the pip at the old index and leaves the
            // others as they are.
            if(_animate && old < _fillLevel) {
                StartGradeIncreaseAnimation(old);
            }
            else
            {
                // Decreases and non-animated sets redraw every pip: with fill 2 of 5, pips 0 and 1
                // are full and pips 2 to 4 are at 0.25.
                int pip = 0;
                // Fill in pips for power level.
                foreach (GUIObject p in _fills)
                {
                    if (_fillLevel > pip)
                    {
                        p.alpha = 1f;
                    }
                    else
                    {
                        p.alpha = 0.25f;
                    }
                    pip++;
                }
            }
		}
	}
	public int upgradeLevel {
		get {
			return _upgradeLevel;
		}
		set {
			_upgradeLevel = value;
			// At or above the top level the whole rank bar is hidden, since no more grades can be
			// spent.
			if(upgradeLevel >= numLevels) {
				((GUIObject)bar._object.getNeuron("RankBar")).active = false;
			}
			// Fill in pips for power level.
			int index = 0;
			foreach (GUIObject icon in _icons) {
				// Earned icons are shown full and the rest dim; splashes are the other way round,
				// half alpha once earned.
				icon.alpha = _upgradeLevel > index ? 1.0f : 0.25f;
				index++;
			}
            index = 0;
            foreach (GUIObject splash in _iconSplashes)
            {
                splash.alpha = _upgradeLevel > index ? 0.5f : 1.0f;
                index++;
            }
		}
	}
	
	public GUIObject button {
		get {
			// Looked up again on every call instead of being cached.
			return (GUIObject)bar._object.getNeuron("upgradeBtn");
		}
	}
	
	public bool canUpgrade {
		get {
			// Needs a point to spend and a level still below numLevels.
			return Facades<PlayerDataFacade>.Instance.levelPointsToSpend > 0 && upgradeLevel < numLevels;
		}
	}
}
