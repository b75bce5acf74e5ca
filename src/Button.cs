/*
 * Menu button that reacts to the callbacks of its GUIEd_Object. It shows or hides the child
 * visuals named Rollover, Down and Locked, plays the configured sounds, and switches to a hand
 * cursor while any button is hovered. Awake tags each button so that InitAll can find it, Start
 * runs Init, and nothing reacts until Init has wired the callbacks. A static list of hovered
 * buttons, shared by all instances, decides when the default cursor comes back. Locking ignores
 * all input until it is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class Button : MonoBehaviour
{
	public string overSound;
	public string downSound;
	public string releaseSound;
	public string outSound;
	
	/// <summary>
	/// Keeps the indicator's GameObject active even when showIndicators is false, although Update
	/// still sets the indicator's isVisible to false.
	/// </summary>
	[HideInInspector]
	public bool showIndicatorOverride = false;
	
	/// <summary>
	/// Global switch that applies to the indicators of every button at once.
	/// </summary>
	public static bool showIndicators = true;
	
	bool _isLocked = false;
	
	private static Texture2D _cursorTexture;
	/// <summary>
	/// Write-only. The texture is loaded once and then reused. The hotspot (14, 5) is the pixel
	/// that acts as the click point, and false passes null, which restores the default cursor.
	/// </summary>
	public static bool handCursor
	{
		set {
			if (!_cursorTexture)
			{
				_cursorTexture = Resources.Load("HandCursor") as Texture2D;
			}
			Cursor.SetCursor(value ? _cursorTexture : null, new Vector2(14, 5), CursorMode.Auto);
		}
	}

	/// <summary>
	/// The hand cursor is cleared only when this shared list becomes empty, so moving from one
	/// button straight onto another keeps the hand showing.
	/// </summary>
	private static List<Button> _rolledOver = new List<Button>();
	
	GUIEd_Object overState;
	GUIEd_Object downState;
	GUIEd_Object lockedState;
	
	Transform indicatorTransform;
	GUIEd_Object indicatorObj;
	Vector3 initIndicatorPos;
	
	GUIEd_Object edObj;
	
	/// <summary>
	/// FindGameObjectsWithTag returns only active objects, so buttons that are inactive when this
	/// runs are not initialised.
	/// </summary>
	public static void InitAll()
	{
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("Button"))
		{
			g.GetComponent<Button>().Init();
		}
	}
	
	void Awake()
	{
		// Tagging happens in Awake so that InitAll can find this object.
		gameObject.tag = "Button";
	}
	
	void Start()
	{
		Init();
	}
	
	public virtual void Init()
	{
		edObj = this.transform.GetComponent<GUIEd_Object>();
		edObj.OnPress = OnPress;
		edObj.OnRelease = OnRelease;
		edObj.OnMouseOver = OnMouseOver;
		edObj.OnMouseOut = OnMouseOut;
		
		// Each state child is optional and starts hidden; the matching field stays null when the
		// child is missing, and the handlers check it before use.
		Transform overStatePart = transform.Find("Rollover");
		if (overStatePart)
		{
			overState = overStatePart.GetComponent<GUIEd_Object>();
			overState.gameObject.SetActive(false);
		}
		
		Transform downStatePart = transform.Find("Down");
		if (downStatePart)
		{
			downState = downStatePart.GetComponent<GUIEd_Object>();
			downState.gameObject.SetActive(false);
		}
		
		Transform lockedStatePart = transform.Find("Locked");
		if (lockedStatePart)
		{
			lockedState = lockedStatePart.GetComponent<GUIEd_Object>();
			lockedState.gameObject.SetActive(false);
		}
		
		Transform indicatorTransformPart = transform.Find("Indicator");
		if (indicatorTransformPart)
		{
			indicatorObj = indicatorTransformPart.GetComponent<GUIEd_Object>();
			// The bobbing moves the transform of the indicator's _object rather than the Indicator
			// child itself, and its starting localPosition is the rest point for the motion.
			indicatorTransform = indicatorObj._object.gameObject.transform;
			initIndicatorPos = indicatorTransform.localPosition;
		}
	}
	
	protected virtual void OnPress()
	{
		if (_isLocked)
			return;
		
		if (overState)
		{
			overState.gameObject.SetActive(false);
		}
		
		if (downState)
		{
			downState.gameObject.SetActive(true);
		}
				
		// A sound name equal to string.Empty means no sound is played for this event.
		if (downSound != string.Empty)
		{
			Facades<AudioFacade>.Instance.PlaySound(downSound);
		}
	}
	
	protected virtual void OnRelease()
	{
		if (_isLocked)
			return;
		
		if (downState)
		{
			downState.gameObject.SetActive(false);
		}
		
		if (releaseSound != string.Empty)
		{
			Facades<AudioFacade>.Instance.PlaySound(releaseSound);
		}
		
		// A release counts as leaving the button for cursor purposes.
		_rolledOver.Remove(this);
		if (_rolledOver.Count == 0)
			handCursor = false;
	}
	
	protected virtual void OnMouseOver()
	{
		if (_isLocked)
			return;
		
		if (overState)
		{
			overState.gameObject.SetActive(true);
			overState.isActive = true;
		}
		
		if (overSound != string.Empty)
		{
			Facades<AudioFacade>.Instance.PlaySound(overSound);
		}
		
		_rolledOver.Add(this);
		handCursor = true;
	}
	
	protected virtual void OnMouseOut()
	{
		if (_isLocked)
			return;
		
		if (overState)
		{
			overState.gameObject.SetActive(false);
		}
		if (downState)
		{
			downState.gameObject.SetActive(false);
		}
		if (outSound != string.Empty)
		{
			Facades<AudioFacade>.Instance.PlaySound(outSound);
		}
		
		_rolledOver.Remove(this);
		if (_rolledOver.Count == 0)
			handCursor = false;
	}
	
	protected virtual void Update()
	{
		if (indicatorTransform)
		{
			indicatorObj.isVisible = showIndicators;
			indicatorObj.gameObject.SetActive(showIndicators || showIndicatorOverride);
			
			// Bobs the indicator once per second with an amplitude of 10 units. For example, at
			// Time.time = 0.25 the sine is 1, so the indicator sits 10 units above its rest point.
			indicatorTransform.localPosition = initIndicatorPos + Vector3.up * Mathf.Sin (Time.time * Mathf.PI * 2f) * 10f;
		}
	}
	
	/// <summary>
	/// Setting the value either way hides the Rollover and Down visuals; the Locked visual is shown
	/// only while the value is true. The hovered list and the cursor are left as they are.
	/// </summary>
	public bool isLocked
	{
		set
		{
			_isLocked = value;
			if (lockedState)
			{
				lockedState.gameObject.SetActive(value);
			}
			if (overState)
			{
				overState.gameObject.SetActive(false);
			}
			if (downState)
			{
				downState.gameObject.SetActive(false);
			}
		}
		get
		{
			return _isLocked;
		}
	}
	
	void OnEnable()
	{
		// Skips the check until the GUIEd_Object has an _object whose screen bounds can be read.
		if (GetComponent<GUIEd_Object>()._object == null)
			return;
			
		Rect screenBounds = GetComponent<GUIEd_Object>()._object.screenBounds;
		
		// Screen bounds count y from the top and mousePosition counts it from the bottom, so y is
		// flipped. On a 768-pixel-high screen, a mouse y of 700 becomes 68. A pointer already over
		// the button when it is enabled therefore gets a hover straight away.
		if(screenBounds.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
			OnMouseOver();
	}
}
