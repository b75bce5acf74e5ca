/*
 * Level-select carousel for levels 1 to 6. The selected level gives a target x for the LevelBoxes
 * container, and Update eases the container toward that target with SmoothDamp, calling
 * UpdateBoxes to shrink each box and push it back by its distance from centre. Arrow clicks and
 * keys step the selection, which wraps at both ends, while hover handlers set arrow scales that
 * Update also eases toward. OnScreenActivated looks up the container and arrow objects that Update
 * uses, and OnScreenDeactivated saves the target and selection so the next activation resumes
 * there.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
	private const int			FIRST_LEVEL				= 1;
	private const int			LAST_LEVEL				= 6;
	private const int			SWIPE_DECELERATION		= 200;
	private const int			SWIPE_VEL_CUTOFF		= 10;
	private const int			MAX_SWIPE_VEL			= 100;
	private const int			SWIPE_DAMP_VEL			= 20;

	private const float			Z_SPACING				= 10;
	private const float			MAX_SCALE				= 1;
	private const float			MIN_SCALE				= 0.6f;
	private const float			EASE_TIME_FAST			= 0.1f;
	private const float			EASE_TIME_SLOW			= 0.3f;

	private const float			ARROW_SCALE_TIME		= 0.03f;
	private const float			ARROW_OVER_SCALE		= 1.2f;

	/// <summary>
	/// A negative x scale mirrors the left arrow icon, and the over scale keeps that sign while
	/// enlarging by ARROW_OVER_SCALE.
	/// </summary>
	private static Vector3		LEFT_ARROW_OUT_SCALE	= new Vector3(-1f, 1f, 1f);
	private static Vector3		RIGHT_ARROW_OUT_SCALE	= new Vector3(1f, 1f, 1f);
	private static Vector3		LEFT_ARROW_OVER_SCALE	= new Vector3(-ARROW_OVER_SCALE, ARROW_OVER_SCALE, 1f);
	private static Vector3		RIGHT_ARROW_OVER_SCALE	= new Vector3(ARROW_OVER_SCALE, ARROW_OVER_SCALE, 1f);


	private Vector3				targetLeftArrowScale	= LEFT_ARROW_OUT_SCALE;
	private Vector3				targetRightArrowScale	= RIGHT_ARROW_OUT_SCALE;

	public LevelBox[]			boxes;

	private bool				keysEnabled;

	private GUIObject			boxContainer;

	private Vector3				boxContainerTarget		= Vector3.zero;
	private Vector3				boxContainerVel			= Vector3.zero;
	private	Vector3				boxContainerTargetSave	= Vector3.zero;

	private GUIObject			_leftArrow;
	private GUIObject			_rightArrow;

	private Transform			_leftArrowIcon;
	private Transform			_rightArrowIcon;

	private Vector3				leftArrowScaleVel;
	private Vector3				rightArrowScaleVel;

	[HideInInspector]
	public float				prevMouseX;
	[HideInInspector]
	public float				swipeVel				= 0;


	//Used for tweening
	private float				timeActivated;
	private float				easeTime				= EASE_TIME_FAST;

	private int					_selectedLevelSave		= FIRST_LEVEL;

	private int		_selectedLevel						= FIRST_LEVEL;


	private void OnScreenActivated() {
		timeActivated = Time.time;

		boxContainer = GUIObject.Find("LevelBoxes");
		boxContainer.gameObject.transform.position = Vector3.zero;
		// Boxes get level numbers 1 to boxes.Length in array order, which matches currentBox
		// reading boxes[level - 1].
		for (int i = 0; i < boxes.Length; ++i) {
			boxes[i].Initialise(1 + i);
		}

		_leftArrow = GUIObject.Find("leftArrow");
		_rightArrow = GUIObject.Find("rightArrow");

		_leftArrowIcon
			= _leftArrow.gameObject.transform.FindChild("icon/image anchor");
		_rightArrowIcon
			= _rightArrow.gameObject.transform.FindChild("icon/image anchor");

		boxContainerTarget = boxContainerTargetSave;

		boxContainer.gameObject.transform.position = boxContainerTarget;

		// Every box starts non-interactive, and the selectedLevel assignment below re-enables only
		// the current one.
		foreach(LevelBox box in boxes) {
			box.guiObject.interactive = false;
		}

		selectedLevel = _selectedLevelSave;
		keysEnabled = false;
		Facades<AudioFacade>.Instance.StartMusic("mu_ninja_turtle_theme_short",
			EASE_TIME_FAST);
		// Restores normal game speed after the pause screen has set it to 0.
		Time.timeScale = 1;

		Facades<GUILayoutFacade>.Instance.RemoveScreenDock("Intro");

		UpdateBoxes();
	}

	private void OnScreenDeactivated() {
		boxContainerTargetSave = boxContainerTarget;
		_selectedLevelSave = selectedLevel;
	}

	/// <summary>
	/// Returns the box whose targetX is closest to the container's current x, keeping the earlier
	/// box on ties, or null when boxes is empty.
	/// </summary>
	private LevelBox nearestLevelBox {
		get {
			LevelBox nearestSoFar = null;

			foreach(LevelBox box in boxes) {
				if (nearestSoFar == null)
					nearestSoFar = box;
				else if (Mathf.Abs(box.targetX - boxContainer.gameObject.transform.position.x) <
					Mathf.Abs(nearestSoFar.targetX - boxContainer.gameObject.transform.position.x)) {

					nearestSoFar = box;
				}
			}

			return nearestSoFar;
		}
	}

	private void Update() {
		if (Facades<FlowFacade>.Instance == null ||
			Facades<FlowFacade>.Instance.CurrentLocation != "MainMenu") {

			return;
		}

		// The container moves and the boxes are laid out again only while the container is more
		// than 0.1 units from its target in x.
		if (Mathf.Abs(boxContainer.gameObject.transform.position.x - boxContainerTarget.x) >
			EASE_TIME_FAST) {

			boxContainer.gameObject.transform.position = Vector3.SmoothDamp(
				boxContainer.gameObject.transform.position,
				boxContainerTarget,
                ref boxContainerVel,
                easeTime);

			UpdateBoxes();
		}

		if (keysEnabled) {
			if (Keys.select_left) {
				Facades<AudioFacade>.Instance.PlaySound("gui_navigate", 1f);

				selectedLevel--;
			}
			if (Keys.select_right) {
				Facades<AudioFacade>.Instance.PlaySound("gui_navigate", 1f);

				selectedLevel++;
			}
			if (Keys.select) {
				currentBox.PlayReleased();
			}
		}

		// keysEnabled is false after activation, so key input is ignored on the first Update and
		// read from the next frame on.
		keysEnabled = true;

		// Arrow icons ease to their hover or rest scale in about 0.03 seconds, with 999 as the
		// maximum SmoothDamp speed.
		_leftArrowIcon.localScale = Vector3.SmoothDamp(
			_leftArrowIcon.localScale,
			targetLeftArrowScale,
			ref leftArrowScaleVel,
			ARROW_SCALE_TIME,
			999f,
			Time.deltaTime);

		_rightArrowIcon.localScale = Vector3.SmoothDamp(
			_rightArrowIcon.localScale,
			targetRightArrowScale,
			ref rightArrowScaleVel,
			ARROW_SCALE_TIME,
			999f,
			Time.deltaTime);
	}

	private void UpdateBoxes() {
		foreach(LevelBox box in boxes) {
			float gap = Mathf.Abs(box.guiObject.gameObject.transform.position.x);

			// Scale falls from 1 at the centre to 0.6 once a box is half its spacing away. For
			// example, a gap of a quarter spacing gives Clamp01(0.5) and a scale of 0.8, and zPos
			// pushes farther boxes back by a tenth of the gap.
			float scale = Mathf.Lerp(MAX_SCALE, MIN_SCALE, Mathf.Clamp01(2 * gap / box.spacing));
			float zPos = gap * EASE_TIME_FAST;

			// A box other than the selected one that has already reached exactly 0.6 stays at that
			// scale.
			if (selectedLevel != box.levelNumber) {
				if (box.guiObject.gameObject.transform.localScale.x == MIN_SCALE) {
					scale = MIN_SCALE;
				}
			}

			box.guiObject.gameObject.transform.localScale = Vector3.one * scale;
			box.guiObject.gameObject.transform.localPosition =
				Vector3.right * box.guiObject.gameObject.transform.localPosition.x +
				Vector3.forward * zPos;
		}
	}

	private void LeftOver() {
		targetLeftArrowScale = LEFT_ARROW_OVER_SCALE;
	}

	private void LeftOut() {
		targetLeftArrowScale = LEFT_ARROW_OUT_SCALE;
	}

	private void LeftClicked() {
		Facades<AudioFacade>.Instance.PlaySound("gui_navigate", 1f);

		selectedLevel--;
	}

	private void LeftDown() {
	}

	private void RightOver() {
		targetRightArrowScale = RIGHT_ARROW_OVER_SCALE;
	}

	private void RightOut() {
		targetRightArrowScale = RIGHT_ARROW_OUT_SCALE;
	}

	private void RightClicked() {
		Facades<AudioFacade>.Instance.PlaySound("gui_navigate", 1f);

		selectedLevel++;
	}

	private void RightDown() {
	}

	private int selectedLevel {
		get {
			return _selectedLevel;
		}
		set {
			// The old box is disabled before the value changes, and this step is skipped when the
			// value is unchanged.
			if (_selectedLevel != value) {
				currentBox.guiObject.interactive = false;
				currentBox.playButtonActive = false;
			}

			_selectedLevel = value;

			easeTime = EASE_TIME_FAST;

			// Wrap-around: 0 becomes 6 and 7 becomes 1, and the long jump across the carousel uses
			// the slower 0.3 s ease.
			if (_selectedLevel < FIRST_LEVEL) {
				_selectedLevel = LAST_LEVEL;
				easeTime = EASE_TIME_SLOW;
			}

			if (_selectedLevel > LAST_LEVEL) {
				_selectedLevel = FIRST_LEVEL;
				easeTime = EASE_TIME_SLOW;
			}

			boxContainerTarget = new Vector3(
				currentBox.targetX,
				0,
				0);

			currentBox.playButtonActive = true;
			currentBox.guiObject.interactive = true;
		}
	}

	private LevelBox currentBox {
		get {
			// Levels are 1-based while the array is 0-based.
			return boxes[_selectedLevel - 1];
		}
	}
}
