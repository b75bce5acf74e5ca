/*
 * Runs the in-game HUD through one static Instance: score and record labels, hearts, the countdown
 * timer, a bonus-time label, a sliding help panel, the top bar, turtle power icons and the
 * character avatar. Start caches the panels and text transforms. OnScreenActivated then builds the
 * per-element tables for the loaded level type, and the static setters can only reach elements
 * registered there. Other code sets targets through static methods, and Update eases scales and
 * positions toward them each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start; SetScore, SetCharacter, ShowElement, SetLives and Initialise return early
	/// while it is unset.
	/// </summary>
	public static HUD Instance;

	const float HELP_SHOWING_Y = 0f;
	const float HELP_SLIDE_SPEED = 2000f;

	const float ELEMENT_PULSE_SCALE = 4f;
	const float ELEMENT_SHOW_SCALE = 4f;
	private Dictionary<EElement, float> iconScaleVel = new Dictionary<EElement, float>();

	/// <summary>
	/// A pulse sets the score text to five times its rest scale, and Update eases it back over
	/// about 0.1 s.
	/// </summary>
	static float SCORE_PULSE_MULTIPLIER = 5f;

	const float BONUS_TIME_Y_OFFSET_START = -60f;
	const float BONUS_TIME_Y_OFFSET_END = -10f;

	/// <summary>
	/// Sentinel index that matches none of the three help slots, so swapping to it deactivates them
	/// all.
	/// </summary>
	public const int NO_HELP = 123;
	int helpToShow = NO_HELP;
	float helpHiddenY = -300f;
	/// <summary>
	/// Changes only once the panel has slid fully off screen.
	/// </summary>
	int currentHelp = NO_HELP;
	
	float desiredScrollPercent = 0f;
	float scrollPercentVel = 0f;
	/// <summary>
	/// Read when the component is constructed; for a 720-pixel-high screen it is 180.
	/// </summary>
	float TOP_BAR_HIDDEN_Y = Screen.height * 0.25f;
	
	Dictionary<EElement, GUIObject> elementIcons = new Dictionary<EElement, GUIObject>();
	Dictionary<EElement, GUIObject> avatars = new Dictionary<EElement, GUIObject>();
	
	Dictionary<EElement, float> elementTargetScales = new Dictionary<EElement, float>();

	/// <summary>
	/// Queues that the staggered shrink and pulse chains consume from the front.
	/// </summary>
	List<EElement> elementsToShrink;
	List<EElement> elementsToPulse;

	EElement[] elements = new EElement[] { EElement.TURTLE_R, EElement.TURTLE_L, EElement.TURTLE_D, EElement.TURTLE_M };
	EElement[] elementsClassic = new EElement[] { EElement.TURTLE_R_CLASSIC, EElement.TURTLE_L_CLASSIC, EElement.TURTLE_D_CLASSIC, EElement.TURTLE_M_CLASSIC };
	
	GUIObject[] help = new GUIObject[3];
	GUIObject helpPanel;

	public GUIEd_Object[] hearts;
	public GUIEd_Object scoreLbl;
	public GUIEd_Object recordLbl;
	public GUIEd_Object timer;
	public GUIEd_Object bonusTime;
	public GUIEd_Object instructions;
	public GUIEd_Object topBar;
	
	int record;
	
	Transform scoreTransform;
	Transform recordTransform;
	Vector3 initScoreScale;
	Vector3 scoreScaleVel;
	Vector3 recordScaleVel;
	
	float targetTopBarY;
	float topBarYVel;
	
	/// <summary>
	/// Instance is assigned first because the score and record transforms are then read through it.
	/// </summary>
	void Start()
	{
		Instance = this;
		
		helpHiddenY = -Screen.height / 2f;
		
		helpPanel = GUIObject.Find("help", "Game");
		
		help[0] = GUIObject.Find("help/help1", "Game");
		help[1] = GUIObject.Find("help/help2", "Game");
		help[2] = GUIObject.Find("help/help3", "Game");
		
		scoreTransform = HUD.Instance.scoreLbl.transform.FindChild("text");
		recordTransform = HUD.Instance.recordLbl.transform.FindChild("text");
		initScoreScale = scoreTransform.localScale;

	}

	/// <summary>
	/// Clears the tables before refilling them, because Dictionary.Add throws on a key already
	/// present, which a second activation would hit.
	/// </summary>
	void OnScreenActivated()
	{
		elementIcons.Clear();
		elementTargetScales.Clear();
		avatars.Clear();
		foreach (EElement element in elements)
		{
			elementTargetScales.Add(element, 1f);
			elementIcons.Add(element, GUIObject.Find("TopBar/elementHolster/" + element.ToString() + "_ON", "Game"));
			avatars.Add(element, GUIObject.Find("TopBar/characterPanel/currentCharacter/" + element.ToString(), "Game"));

			// turn off all icons, turn one on when we get the power
			GUIObject.Find("TopBar/elementHolster/" + element.ToString() + "_ON", "Game").visible = false;
			
			// enable the relevant off power icons for this level type (classic or not)
			GUIObject offIcon = GUIObject.Find("TopBar/elementHolster/" + element.ToString() + "_OFF", "Game");
			bool visibFlag = LevelLoader.Instance._level == ELevel.NEW;
			GUIObject.Find("TopBar/characterPanel/currentCharacter/" + element.ToString(), "Game").visible = visibFlag;
			offIcon.visible = visibFlag;
		}
		
		foreach (EElement element in elementsClassic)
		{
			elementTargetScales.Add(element, 1f);
			elementIcons.Add(element, GUIObject.Find("TopBar/elementHolster/" + element.ToString() + "_ON", "Game"));
			avatars.Add(element, GUIObject.Find("TopBar/characterPanel/currentCharacter/" + element.ToString(), "Game"));

			// turn off all icons, turn one on when we get the power
			GUIObject.Find("TopBar/elementHolster/" + element.ToString() + "_ON", "Game").visible = false;
			
			// enable the relevant off power icons for this level type (classic or not)
			GUIObject offIcon = GUIObject.Find("TopBar/elementHolster/" + element.ToString() + "_OFF", "Game");
			bool visibFlag = LevelLoader.Instance._level == ELevel.CLASSIC;
			GUIObject.Find("TopBar/characterPanel/currentCharacter/" + element.ToString(), "Game").visible = visibFlag;
			offIcon.visible = visibFlag;
		}
		
		// Splinter avatars are registered for SetCharacter but get no icon, so ShowElement ignores
		// them.
		avatars.Add(EElement.SPLINTER, GUIObject.Find("TopBar/characterPanel/currentCharacter/" + EElement.SPLINTER.ToString(), "Game"));
		avatars.Add(EElement.SPLINTER_CLASSIC, GUIObject.Find("TopBar/characterPanel/currentCharacter/" + EElement.SPLINTER_CLASSIC.ToString(), "Game"));

		GUIObject.Find("TopBar/elementHolster/SHELL", "Game").visible = LevelLoader.Instance._level == ELevel.NEW;
		GUIObject.Find("TopBar/elementHolster/SHELL_CLASSIC", "Game").visible = LevelLoader.Instance._level == ELevel.CLASSIC;
		
		if (LevelController.Instance.player)
		{
			HUD.SetCharacter(LevelController.Instance.player.type);
		}
		
		// Reloads the saved best so that SetScore(0) displays it and raises it only when it is
		// beaten.
		record = PlayerPrefs.GetInt(ResultsScreen._pRecordSaveKey, 0);
		HUD.SetScore(0);
		
		instructionsVisible = false;

		if (LevelController.Instance.runningTimeReal < 0)
		{
			HideTopBar();
		}

		bonusTime.visible = false;
	}
	
	/// <summary>
	/// Hides every registered icon, resets its target scale to 1 and parks the help panel at its
	/// hidden y, all without rebuilding the tables.
	/// </summary>
	public static void Initialise()
	{
		if (!Instance)
		{
			return;
		}

		foreach (KeyValuePair<EElement, GUIObject> pair in Instance.elementIcons)
		{
			if (pair.Value != null)
			{
				pair.Value.visible = false;
				Instance.elementTargetScales[pair.Key] = 1;
			}
		}
		
		if (Instance.helpPanel != null)
		{
			Instance.helpPanel.gameObject.transform.position = Vector3.up * Instance.helpHiddenY;
		}
	}
	
	void Update()
	{
		// Everything below runs only at the Game location, so an inactive HUD neither animates nor
		// beeps.
		if (Facades<FlowFacade>.Instance == null
		    || Facades<FlowFacade>.Instance.CurrentLocation != "Game")
		{
			return;
		}

		// sliding help
		if ((currentHelp != NO_HELP) || (helpToShow != NO_HELP))
		{
			// A help swap has two phases. While the shown help differs from the requested one, the
			// panel slides down. Once it is off screen, the children are switched and currentHelp
			// is updated. The else branch then slides it back up and clamps it at HELP_SHOWING_Y.
			if (currentHelp != helpToShow)
			{
				// slide off
				if (helpPanel.gameObject.transform.position.y > helpHiddenY)
				{
					helpPanel.gameObject.transform.position += Vector3.down * Time.deltaTime * HELP_SLIDE_SPEED;

				}
				else
				{
					// swapped helps, turn off the panel and turn on the correct context one
					for (int i = 0; i < help.Length; i++)
					{
						// With helpToShow at NO_HELP no index matches, so every help child ends up
						// inactive.
						help[i].active = (i == helpToShow);
					}

					currentHelp = helpToShow;
					helpPanel.gameObject.transform.position = Vector3.up * helpHiddenY;

				}
				
			}
			else
			{
				// slide on
				if (helpPanel.gameObject.transform.position.y < HELP_SHOWING_Y)
				{
					helpPanel.gameObject.transform.position += Vector3.up * Time.deltaTime * HELP_SLIDE_SPEED;
				}
				
				if (helpPanel.gameObject.transform.position.y > HELP_SHOWING_Y)
				{
					helpPanel.gameObject.transform.position = Vector3.up * HELP_SHOWING_Y;
				}
			}
		}
		
		foreach (KeyValuePair<EElement, GUIObject> pair in Instance.elementIcons)
		{
			if (pair.Value == null)
			{
				Debug.LogWarning("element icon guiobject is null");
				continue;
			}
			
			float currentScale = pair.Value.imageData._imageGameObjectAnchor.transform.localScale.x;
			
			float targetScale = elementTargetScales[pair.Key];
			
			if (Mathf.Abs(currentScale - targetScale) > 0.01f)
			{
				float vel;
				iconScaleVel.TryGetValue(pair.Key, out vel);
				// Dividing by timeScale turns the frame time back into real time, so the 0.2 s
				// ease keeps its pace when the game is slowed.
				float newScale = Mathf.SmoothDamp(pair.Value.imageData._imageGameObjectAnchor.transform.localScale.x, 
				                                  elementTargetScales[pair.Key], 
				                                  ref vel, 
				                                  0.2f, 
				                                  999f, 
				                                  Time.deltaTime / Time.timeScale);
				iconScaleVel[pair.Key] = vel;

				// Sets x and y to the eased scale and z to e^-scale, which is about 0.37 at scale
				// 1 and 1 at scale 0.
				pair.Value.imageData._imageGameObjectAnchor.transform.localScale = 
					Vector3.right * newScale 
						+ Vector3.up * newScale
						+ Vector3.forward * Mathf.Exp(-newScale);
			}
		}

		if (LevelController.Instance.state < LevelController.EState.GAME)
		{
			timer._object.guiText = " ";
		}
		else
		{
			// For example, 75.456 s gives mins 1, secs floor(15.456) = 15 and hundredths
			// floor(0.456 × 100) = 45, shown as 1:15.45.
			string mins = Mathf.Floor(LevelController.Instance.timeRemaining / 60).ToString();
			string secs = Mathf.Floor(LevelController.Instance.timeRemaining % 60).ToString().PadLeft(2, '0');
			string hds = Mathf.Floor((LevelController.Instance.timeRemaining % 1f) * 100).ToString().PadLeft(2, '0');
			timer._object.guiText = mins + ":" + secs + "." + hds;
			
			
			// flash clock near the end
			if (LevelController.Instance.timeRemaining < 11f)
			{
				// The timer shows in the upper half of each second, so below 11 s it blinks once a
				// second. It also stays visible at exactly zero and on any frame where the time
				// went up.
				timer.visible = (((LevelController.Instance.timeRemaining % 1) > 0.5f) 
				                 || LevelController.Instance.timeRemaining == 0
				                 || LevelController.Instance.timeRemaining > prevTimeRemaining);

				// tick over a new second
				if ((LevelController.Instance.timeRemaining % 1) > (prevTimeRemaining % 1)
				    && LevelController.Instance.timeRemaining < prevTimeRemaining)
				{
					// The fraction rising while the total falls means a whole second was crossed,
					// as from 5.02 to 4.98.
					Facades<AudioFacade>.Instance.PlaySound("beep");
				}
				
				prevTimeRemaining = LevelController.Instance.timeRemaining;
			}
		}
		
		Instance.scoreTransform.localScale = Vector3.SmoothDamp(Instance.scoreTransform.localScale, 
		                                                        Instance.initScoreScale, 
		                                                        ref Instance.scoreScaleVel,
		                                                        0.1f);
		
		Instance.recordTransform.localScale = Vector3.SmoothDamp(Instance.recordTransform.localScale, 
		                                                         Instance.initScoreScale, 
		                                                         ref Instance.recordScaleVel,
		                                                         0.1f);
		
		// Only y is driven; x and z of the bar are written as 0 each frame.
		topBar.transform.position = Vector3.up * Mathf.SmoothDamp(topBar.transform.position.y, 
		                                                         targetTopBarY, 
		                                                         ref topBarYVel,
		                                                         0.1f);

		// bonus time animation
		if (LevelController.Instance.normBonusAddTime < 1f)
		{
			// This is a cubic ease. At 0.5, anim is 0.125, so y = -60 + 50 × 0.125 = -53.75 and
			// alpha is 0.875. From 1 upward the label is left where it last was.
			float anim = Mathf.Clamp01(Mathf.Pow(LevelController.Instance.normBonusAddTime, 3));
			bonusTime.transform.position = Vector3.up * Mathf.Lerp(BONUS_TIME_Y_OFFSET_START, BONUS_TIME_Y_OFFSET_END, anim);
			bonusTime._object.alphaInShader = Mathf.Lerp(1f, 0f, anim);
		}
	}
	
	public static bool visible
	{
		set
		{
			if (Facades<GUILayoutFacade>.Instance != null)
			{
				Facades<GUILayoutFacade>.Instance.visible = value;
			}
		}
	}
	
	/// <summary>
	/// Writes the score and raises the in-memory record when it is beaten. With animate set, the
	/// score text pulses, and so does the record text on a new record.
	/// </summary>
	public static void SetScore(int score, bool animate = false)
	{
		if (!Instance)
		{
			return;
		}

		Instance.scoreLbl._object.guiText = score.ToString();
		
		if (animate)
		{
			Instance.scoreTransform.localScale =
				 Instance.initScoreScale * SCORE_PULSE_MULTIPLIER;
		}
		
		// update record
		if (score > Instance.record)
		{
			Instance.record = score;
			
			if (animate)
			{
				Instance.recordTransform.localScale = 
					Instance.initScoreScale * SCORE_PULSE_MULTIPLIER;
			}
		}
		
		Instance.recordLbl._object.guiText = Instance.record.ToString();
	}
	
	public static void SetCharacter(EElement type)
	{
		if (!Instance)
		{
			return;
		}

		foreach (KeyValuePair<EElement, GUIObject> pair in Instance.avatars)
		{
			pair.Value.visible = (pair.Key == type);
		}
	}
	
	/// <summary>
	/// With doAnimate set, the icon jumps to scale 4 while its target is 1, so Update shrinks it
	/// back in.
	/// </summary>
	public static void ShowElement(EElement element, bool doAnimate)
	{
		if (!Instance)
		{
			return;
		}

		if (!Instance.elementIcons.ContainsKey(element))
		{
			return;
		}
		
		Instance.elementIcons[element].visible = true;
		Instance.elementTargetScales[element] = 1;

		if (doAnimate)
		{
			Instance.SetElementScale(element, ELEMENT_SHOW_SCALE);
		}
	}
	
	/// <summary>
	/// Sets each of the level type's four icons to target scale 0, one every 0.05 s of real time,
	/// in R, L, D, M order.
	/// </summary>
	public static void ClearElements()
	{
		Instance.elementsToShrink = new List<EElement>(LevelLoader.Instance._level == ELevel.CLASSIC ? Instance.elementsClassic : Instance.elements);
		Instance.ShrinkNextElement();
	}
	
	public void ShrinkNextElement()
	{
		Instance.elementTargetScales[Instance.elementsToShrink[0]] = 0;
		
		Instance.elementsToShrink.RemoveAt(0);
		if (Instance.elementsToShrink.Count > 0)
		{
			LevelController.Instance.Invoke_TimeScaleIndependent(ShrinkNextElement, 0.05f);
		}
	 }
	
	/// <summary>
	/// Shows each icon and jumps it to scale 4, 0.05 s apart; Update eases each back toward its
	/// existing target.
	/// </summary>
	public void PulseElements()
	{
		Instance.elementsToPulse = new List<EElement>(LevelLoader.Instance._level == ELevel.CLASSIC ? Instance.elementsClassic : Instance.elements);
		PulseNextElement();
	}
	
	public void PulseNextElement()
	{
		Instance.elementIcons[Instance.elementsToPulse[0]].visible = true;
		SetElementScale(Instance.elementsToPulse[0], ELEMENT_PULSE_SCALE);
		
		Instance.elementsToPulse.RemoveAt(0);
		if (Instance.elementsToPulse.Count > 0)
		{
			LevelController.Instance.Invoke_TimeScaleIndependent(PulseNextElement, 0.05f);
		}
	 }
	
	public void SetElementScale(EElement element, float scale)
	{
		elementIcons[element].imageData._imageGameObjectAnchor.transform.localScale =
			 Vector3.up * scale + Vector3.right * scale;
	}
	
	/// <summary>
	/// Heart i shows when hitPoints exceeds i, so 2 hit points show hearts 0 and 1; zero or fewer
	/// hides all.
	/// </summary>
	public static void SetLives(int hitPoints)
	{
		if (!Instance)
		{
			return;
		}
		
		for (int i = 0; i < Instance.hearts.Length; i++)
		{
			Instance.hearts[i]._object.visible = hitPoints > i;
		}
	}
		
	/// <summary>
	/// Only records the request; Update does the slide-out, the swap and the slide-in.
	/// </summary>
	public static void ShowHelp(int helpToShow)
	{
		Instance.helpToShow = helpToShow;
	}
	
	public static void HideHelp()
	{
		Instance.helpToShow = NO_HELP;
	}
		
	public void PauseClicked()
	{
		if (LevelController.Instance.state < LevelController.EState.ENDED)
		{
			Facades<AudioFacade>.Instance.PlaySound("gui_select", 1);
			Facades<FlowFacade>.Instance.FollowLink("Pause");
		}
	}
	
	void InstructionsOkClicked()
	{
		instructions.gameObject.SetActive(false);
		Facades<AudioFacade>.Instance.PlaySound("gui_select", 1);
		LevelController.Instance.HideInstructions();
	}
		
	public static bool instructionsVisible
	{
		set
		{
			Instance.instructions.gameObject.SetActive(value);
		}
	}
	
	/// <summary>
	/// Snaps the bar and sets the same target, so Update leaves it hidden; ShowTopBar only changes
	/// the target.
	/// </summary>
	public void HideTopBar()
	{
		topBar.transform.position = Vector3.up * TOP_BAR_HIDDEN_Y;
		targetTopBarY = TOP_BAR_HIDDEN_Y;
	}
	
	public void ShowTopBar()
	{
		targetTopBarY = 0f;
	}
	
	float prevTimeRemaining;

	/// <summary>
	/// Turns the timer green and sets the label to, for example, "+5"; Update drives its rise and
	/// fade.
	/// </summary>
	public void AddBonusTime(float time)
	{
		timer._object.uniformColor = Color.green;
		bonusTime.visible = true;
		bonusTime._object.guiText = "+" + time;
	}

	public void StopBonusTime()
	{
		bonusTime.visible = false;
		timer._object.uniformColor = Color.white;
	}
}
