/*
 * Mirrors a GUI element's inspector settings into a GUIObject built from generated XML, then keeps
 * the two in step. Refresh calls CreateObject, which copies the public settings into their
 * underscore-prefixed twins, writes a <uiobj> description (with a <button> child when any
 * interaction slot is filled), passes it to the parent neuron's add, and then attaches assets,
 * text style and the button neuron. UpdateNodeValues, run from Update in play mode, compares
 * public values with their twins; most differences are copied across and reported through
 * _object.onChange with a change key. Interaction names given to ObjectStateChanged start legacy
 * Animation clips, and animating flags set on this object and its descendants gate the play-mode
 * polling.
 */
using UnityEngine;
using System;
using static GUIObject;

[ExecuteInEditMode]
public class GUIEd_Object : MonoBehaviour
{
	public delegate void ButtonEvent();
    
	//
	//	member variables
	public float zdepth = 0;
	/// <summary>
	/// Each underscore field holds the value last pushed to _object for the public field beside it;
	/// the Set* methods copy public into private, and the Poll* methods act only when the two
	/// differ.
	/// </summary>
	private float _zdepth;
	public bool isActive = true;
	private bool _isActive = true;
	public bool isVisible = true;
	private bool _isVisible = true;
	public bool isInteractive = true;
	private bool _isInteractive = true;
	
	public bool showBounds = false;
	public float xoffset = 0f;
	private float _xoffset;
	public float yoffset = 0f;
	private float _yoffset;
	public float width = 100f;
	private float _width = 100f;
	public float height = 100f;
	private float _height = 100f;
	public MeasurementUnit xoffsetunit;
	private MeasurementUnit _xoffsetunit;
	public MeasurementUnit yoffsetunit;
	private MeasurementUnit _yoffsetunit;
	public MeasurementUnit widthunit;
	private MeasurementUnit _widthunit;
	public MeasurementUnit heightunit;
	private MeasurementUnit _heightunit;

	public bool showAnchor = false;
	public bool showVerticalAnchor = false;
	public bool showHorizontalAnchor = false;
	public bool top = true;
	private bool _top = true;
	public bool bottom;
	private bool _bottom;
	public bool left = true;
	private bool _left = true;
	public bool right;
	private bool _right = false;
	public AnchorMode anchorModeV;
	private AnchorMode _anchorModeV;
	public AnchorMode anchorModeH;
	private AnchorMode _anchorModeH;
	public GUIAnchor.LockAspect lockaspect;
	private GUIAnchor.LockAspect _lockaspect;
	public float lockratio = 1f;
	private float _lockratio = 1f;
	
	public bool showText = false;
	public GUIEd_TextStyle textstyle = null;
	public GUIObjectTextData.Alignment textalign;
	public GUIObjectTextData.Fitting textfitting = GUIObjectTextData.Fitting.FIT_SMALLER;
	public GUIObjectTextData.Anchor textanchor;
	public TextAsset textfont = null;
	public FontPack fontPack = null;
	private FontPack _fontPack;	
	public float textrotation = 0f;
	public string textid = string.Empty;
	private string _textid = string.Empty;
	public float textscale = 1f;
	private float _textscale= 1f;
	public bool textscaleAsPercentage = false;
	private bool _textscaleAsPercentage;
	
	private TextAsset _textfont;
	private GUIObjectTextData.Alignment _textalign;
	private GUIObjectTextData.Anchor _textanchor;
	private GUIObjectTextData.Fitting _textfitting;
	private float _textrotation;
	private float _lineheight = 1f;
	public float lineheight = 1f;
	private bool _wordwrap;
	public bool wordwrap = true;
	private string _shader;
	/// <summary>
	/// SetImageProperties resets a null or empty shader name to this default.
	/// </summary>
	public string shader = defaultShader;

	public Texture gradient;
	public float gradientY = 0f;
	public bool showImage = false;
	public Texture image = null;
	private Texture _image;
	public TexturePack texturePack = null;
	private TexturePack _texturePack;
	/// <summary>
	/// Stored as a float but truncated by an int cast wherever it indexes a pack, so 2.9 selects
	/// entry 2.
	/// </summary>
	public float texturePackIndex = 0f;
	private float _texturePackIndex = 0;
	
	public bool showImageProperties = false;
	public GUIObjectImageData.Fitting imagefitting = GUIObjectImageData.Fitting.FIT;
	private GUIObjectImageData.Fitting _imagefitting;
	public GUIObjectImageData.Anchor imageanchor;
	private GUIObjectImageData.Anchor _imageanchor;
	public float imageoffsetx = 0f;
	private float _imageoffsetx;
	public float imageoffsety = 0f;
	private float _imageoffsety;
	public float imagescalex = 1f;
	private float _imagescalex = 1f;
	public float imagescaley = 1f;
	private float _imagescaley = 1f;
	public float horizontalskew = 0f;
	private float _horizontalskew = 0f;
	public float imagerot = 0f;
	private float _imagerot = 0f;
	
	// Vertex Colours
	public bool showVertexColors = false;
	public Color topLeft = Color.white;
	private Color _topLeft = Color.white;
	public Color topRight = Color.white;
	private Color _topRight = Color.white;
	public Color bottomLeft = Color.white;
	private Color _bottomLeft = Color.white;
	public Color bottomRight = Color.white;
	private Color _bottomRight = Color.white;

	public AnimationClip guiAnimation;
	private AnimationClip _guiAnimation;
	public bool showInteractiveOptions = false;
	
	// Pointer over options
	public bool showInteractiveOptions_Over = false;	
	public AnimationClip onOverAnimation;
	private AnimationClip _onOverAnimation;
	/// <summary>
	/// GUIEd_Event.GetEventXml turns these lists into XML inside the &lt;button&gt; element; a
	/// non-empty list, an animation or a signal sender with receivers in any slot makes
	/// CreateObject add that button.
	/// </summary>
	public GUIEd_Event[] onOverEvents = null;
	public SignalSender onOverSignals = null;
	public GUIEd_Object onOverState = null;
	
	// Pointer leave options
	public bool showInteractiveOptions_Leave = false;	
	public AnimationClip onLeaveAnimation;
	private AnimationClip _onLeaveAnimation;
	public GUIEd_Event[] onLeaveEvents = null;
	public SignalSender onLeaveSignals = null;
	public GUIEd_Object onLeaveState = null;
	
	// Press options
	public bool showInteractiveOptions_Press = false;
	public AnimationClip onPressAnimation;
	private AnimationClip _onPressAnimation;
	public GUIEd_Event[] onPressEvents = null;
	public SignalSender onPressSignals = null;
	public GUIEd_Object onPressState = null;
		
	// Release options
	public bool showInteractiveOptions_Release = false;
	public AnimationClip onReleaseAnimation;
	private AnimationClip _onReleaseAnimation;
	public GUIEd_Event[] onReleaseEvents = null;	
	public SignalSender onReleaseSignals = null;
	public GUIEd_Object onReleaseState = null;
	
	// Held options
	public bool showInteractiveOptions_Held = false;
	public bool dragOnHeld = false;
	private bool _dragOnHeld;
	public bool leaveOnDrag = true;
	private bool _leaveOnDrag = true;
	public AnimationClip onHeldAnimation;
	private AnimationClip _onHeldAnimation;
	public GUIEd_Event[] onHeldEvents = null;
	public SignalSender onHeldSignals = null;
	public GUIEd_Object onHeldState = null;
	
	/// <summary>
	/// These start as empty no-op delegates, so invoking one with no subscribers does nothing.
	/// </summary>
	public ButtonEvent OnMouseOver = delegate() {};
	public ButtonEvent OnMouseOut = delegate() {};
	public ButtonEvent OnMouseHeld = delegate() {};
	public ButtonEvent OnPress = delegate() {};
	public ButtonEvent OnRelease = delegate() {};
	
	/// <summary>
	/// The element created by CreateObject; the Poll methods skip onChange while it is null, but
	/// the Update*Neuron helpers use it directly.
	/// </summary>
	public GUIObject _object;
	private GUIInputButton _buttonNeuron;
	public Color gizmoColor = Color.yellow;
	private Camera _guiCamera;
	/// <summary>
	/// Holds the generated description only while parent.add runs; it is cleared right after and
	/// again by DeInit.
	/// </summary>
	public string _xml;
	
	/// <summary>
	/// Key of the clip last started, in AnimationName form; the getters, rewind and play-mode
	/// clocking all look it up in the Animation component.
	/// </summary>
	private string _currentAnimation;
	private bool _refreshed;
	/// <summary>
	/// Set on this object and every descendant GUIEd_Object when a clip starts and cleared when it
	/// stops; in play mode UpdateNodeValues goes no further than the visibility checks while it is
	/// false.
	/// </summary>
	private bool _animating = false;
	public GameObject renderObject;
	
	private Vector3 initPos;
	private bool hasInitedPos = false;
	
	//
	//  default shader name
	private const string defaultShader = "Custom/VertexColorUnlit";
	
	//
	//	field change constants
	public const string IMAGE_CHANGE						= "image";
	public const string PACK_CHANGE						= "pack";
	public const string PACK_INDEX_CHANGE					= "texturePackIndex";
	public const string OFFSET_CHANGE						= "imageoffset";
	public const string FITTING_CHANGE					= "fitting";
	public const string IMAGE_SCALE_CHANGE				= "imagescale";
	public const string IMAGE_ROTATION_CHANGE				= "imagerot";
	public const string HORIZONTAL_SKEW_CHANGE			= "horizontalskew";
	public const string SHADER_CHANGE						= "shader";
	public const string COLOUR_CHANGE						= "colour";
	public const string ANCHOR_CHANGE						= "anchor";
	public const string BOUNDS_CHANGE						= "bounds";
	
	//
	//	text field change constants
	public const string TEXT_ID_CHANGE					= "textid";
	public const string TEXT_FONT_CHANGE					= "textfont";
	public const string TEXT_SCALE_CHANGE					= "textscale";
	public const string TEXT_PERCENT_SCALE_CHANGE			= "textscaleAsPercentage";
	public const string TEXT_ALIGN_CHANGE					= "textalign";
	/// <summary>
	/// Same value as TEXT_ALIGN_CHANGE, so an onChange receiver gets one key for both alignment and
	/// anchor edits.
	/// </summary>
	public const string TEXT_ANCHOR_CHANGE				= "textalign";
	public const string TEXT_FITTING_CHANGE				= "textfitting";
	public const string TEXT_LINE_HEIGHT_CHANGE			= "lineheight";
	public const string TEXT_WORD_WRAP_CHANGE				= "wordwrap";
	public const string TEXT_ROTATION_CHANGE				= "textrotation";
	
	// computed points
	public Vector2 offsetAsPixels
	{
		get
		{
			// A Percent offset is a fraction of the parent's screen bounds, or of the screen when
			// there is no parent GUIEd_Object; for example xoffset 0.25 against an 800-pixel-wide
			// parent gives 200 pixels, and any other unit passes through unchanged.
			return new Vector2(
				xoffset * (xoffsetunit == MeasurementUnit.Percent ? (parent ? parent._object.screenBounds.width : Screen.width) : 1f),
				yoffset * (yoffsetunit == MeasurementUnit.Percent ? (parent ? parent._object.screenBounds.height : Screen.height) : 1f)
			);
		}
		
		set
		{
			// Reverses the getter, so 200 pixels against an 800-pixel parent stores 0.25; an axis
			// anchored on both sides (left and right, or top and bottom) is not written.
			if(!left || !right) xoffset = (xoffsetunit == MeasurementUnit.Percent ? (value.x / (parent ? parent._object.screenBounds.width : Screen.width)) : value.x);
			if(!top || !bottom) yoffset = (yoffsetunit == MeasurementUnit.Percent ? (value.y / (parent ? parent._object.screenBounds.height : Screen.height)) : value.y); 
		}
	}
	
	//
	//	look up a GUIEd_Object by path
	public GUIEd_Object GetGUIObject(string path)
	{
		// Transform.Find resolves a slash-separated path below this transform, e.g. "Panel/OK"; a
		// missing child, or a child without a GUIEd_Object, gives null.
		Transform t = transform.Find(path);
		
		if(t == null) return null;
		return t.gameObject.GetComponent<GUIEd_Object>();
	}
	
	//
	//	button property
	public GUIInputButton button
	{
		get
		{
			return _buttonNeuron;
		}
	}
	
	//
	//	animating
	public bool animating
	{
		get
		{
			return _animating;
		}
		
		set
		{
			_animating = value;
		}
	}
	
	//
	//	refresh
	public void Start()
	{
		// Builds nothing; in edit mode before any Refresh it only looks for a GameObject named
		// GUICamera and returns either way.
		if(Application.isPlaying || _refreshed) return;
		
		GameObject cam = GameObject.Find("GUICamera");
		
		if(cam == null) return;
	}
	
	//
	//	refresh
	public void Refresh(Camera camera_, DeepThought.Neuron parent)
	{
		// Rebuilds with force only in edit mode; in play mode an existing _object is kept and only
		// re-attached and refreshed. If _object is still null afterwards, for example because
		// parent was null, the error is logged and renderObject is left as it was.
		_guiCamera = camera_;
		CreateObject(parent, null, !Application.isPlaying);
		_animating = false;
		_refreshed = true;
		
		if(_object == null)
		{
			Debug.LogError("Could not create " + name);
			return;
		}
		
		renderObject = _object.gameObject;
	}
	
	//
	//	deinit
	private void DeInit()
	{
		// Releases the element's own resources before CreateObject replaces it; _xml is cleared as
		// well.
		_object.Deinitialise();
		_xml = null;
	}
	
	//
	//	create the object
	private void CreateObject(DeepThought.Neuron parent, GameObject renderObject = null, bool force = false)
	{
		// Without a parent neuron nothing can be created, so any existing _object is left as it
		// is.
		if(parent == null)
		{
			return;
		}
		
		// Decides whether new XML is built: in play mode an existing _object is reused, while in
		// edit mode it is rebuilt every time, and deinitialised first when force is set.
		bool _init = true;
		
		// destroy current
		if(_object != null)
		{
			if(Application.isPlaying)
			{
				_init = false;
			}
			else if(force)
			{
				DeInit();
			}
		}
		
		// Snapshot the state flags so UpdateNodeValues reacts only to changes made after this
		// point.
		_isActive = isActive;
		_isVisible = isVisible;
		_isInteractive = isInteractive;
		_zdepth = zdepth;
		
		// pull in the changes
		SetAnchor();
		// With SetAnchor above, these record the current values as the baseline for each Poll*
		// method, so the settings in place at creation do not raise onChange later.
		SetBounds();
		SetVertexColors();
		SetImageProperties();
		SetTextProperties();
		
		// A button is needed if any of the five slots has an animation, a non-empty event list, or
		// a signal sender with at least one receiver; && binds tighter than ||, so each signal
		// test is one grouped term.
		bool _buttonEvents = (onOverAnimation != null || (onOverEvents != null && onOverEvents.Length > 0) || 
					onOverSignals != null && onOverSignals.receivers != null && onOverSignals.receivers.Length > 0) ||
			(onLeaveAnimation != null || (onLeaveEvents != null && onLeaveEvents.Length > 0) || 
					onLeaveSignals != null && onLeaveSignals.receivers != null && onLeaveSignals.receivers.Length > 0) ||
			(onPressAnimation != null || (onPressEvents != null && onPressEvents.Length > 0) || 
					onPressSignals != null && onPressSignals.receivers != null && onPressSignals.receivers.Length > 0) ||
			(onReleaseAnimation != null || (onReleaseEvents != null && onReleaseEvents.Length > 0) || 
					onReleaseSignals != null && onReleaseSignals.receivers != null && onReleaseSignals.receivers.Length > 0) ||
			(onHeldAnimation != null || (onHeldEvents != null && onHeldEvents.Length > 0) || 
					onHeldSignals != null && onHeldSignals.receivers != null && onHeldSignals.receivers.Length > 0);
		
		_dragOnHeld = dragOnHeld;
		_leaveOnDrag = leaveOnDrag;
		
		// Copy each clip into its private twin, which ObjectStateChanged and ConfigureAnimation
		// read.
		UpdateAnimation("onOverAnimation", ref _onOverAnimation, ref onOverAnimation);
		UpdateAnimation("onLeaveAnimation", ref _onLeaveAnimation, ref onLeaveAnimation);
		UpdateAnimation("onPressAnimation", ref _onPressAnimation, ref onPressAnimation);
		UpdateAnimation("onHeldAnimation", ref _onHeldAnimation, ref onHeldAnimation);
		UpdateAnimation("onReleaseAnimation", ref _onReleaseAnimation, ref onReleaseAnimation);
		UpdateAnimation("guiAnimation", ref _guiAnimation, ref guiAnimation);
		
		// create object
		if(_init)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// zdepth is floored, so 3.7 is written as 3 and -0.5 as -1; a full result looks like
			// <uiobj name="OK" zdepth="3" dragOnHeld="false" leaveOnDrag="true"> followed by an
			// optional <button> and </uiobj>.
			sb.AppendFormat("<uiobj name=\"{0}\" zdepth=\"{1}\"", name, Mathf.FloorToInt(zdepth));
			
			bool _hasImage = false;
			
			// The pack is initialised here so its names can be counted; an index outside 0 to
			// count-1 is only logged and does not stop creation.
			if(texturePack != null)
			{
				texturePack.Init();
				
				string[] _names = texturePack.GetNames();
				int _index = (int)texturePackIndex;
				
				if(_index < 0 || _index >= _names.Length)
				{
					Debug.LogWarning(name + " has a texturePackIndex out of range: " + _index);
				}
				else
				{
					_hasImage = true;
				}
			}
			
			if(image != null)
			{
				_hasImage = true;
			}
			
			if(_hasImage)
			{
			}
			
			// bool.ToString gives "True" or "False", lowered here to "true" or "false".
			sb.AppendFormat(" dragOnHeld=\"{0}\"", _dragOnHeld.ToString().ToLower());
			sb.AppendFormat(" leaveOnDrag=\"{0}\"", _leaveOnDrag.ToString().ToLower());
			
			sb.Append(">");
			
			// add button neuron
			if(_buttonEvents == true)
			{
				sb.Append("<button name=\"button\" relay=\"tick\">");
				sb.Append(GUIEd_Event.GetEventXml("onOver", onOverEvents));
				sb.Append(GUIEd_Event.GetEventXml("onLeave", onLeaveEvents));
				sb.Append(GUIEd_Event.GetEventXml("onPress", onPressEvents));
				sb.Append(GUIEd_Event.GetEventXml("onHeld", onHeldEvents));
				sb.Append(GUIEd_Event.GetEventXml("onRelease", onReleaseEvents));
				sb.Append("</button>");
			}
			
			sb.Append("</uiobj>");
			_xml = sb.ToString();
			
			// The parent neuron builds the element from this XML; a result that is not a GUIObject
			// becomes null and ends the method below.
			_object = parent.add(_xml, this) as GUIObject;
			
			// cleanup after ourself
			_xml = null;
		}
		
		// From here on, an element that is new or reused gets its image, texture pack and font
		// pack attached again on every call, since the XML carries only name, depth and drag
		// flags.
		if(_object == null) return;
		
		// assign image, texture and font packs after refreshing
		if(image != null) _object.SetImageAsset(image);
		if(texturePack != null) _object.SetTexturePackAsset(texturePack);
		if(fontPack != null) _object.SetFontPackAsset(fontPack);
		
		// The style is refreshed with the same force flag before its _style reference is handed to
		// _object.
		if(textstyle != null)
		{
			textstyle.Refresh(force);
			_object.SetTextStyleRef(textstyle._style);
		}
		
		if(_buttonEvents == true)
		{
			// Looked up only when the XML included a button, and then given this component through
			// SetEditorObject.
			_buttonNeuron = _object.getNeuron("button") as GUIInputButton;
			
			// attach an object ref
			if(_buttonNeuron != null)
				_buttonNeuron.SetEditorObject(this);
		}
		
		// initialise
		_object.message(DeepThought.Extensions.CreateMessage("initialise", "down"));
		
		// Link the element to this component and GameObject, then move this transform back to the
		// origin.
		_object.monoObject = this;
		_object.gameObject = gameObject;
		
		transform.position = Vector3.zero;

		// FullRefreshMode is static, so it is switched on only around this one Refresh(true) call
		// and off again before any other object refreshes.
		GUIObjectImageData.FullRefreshMode = true;
		_object.Refresh(true);
		GUIObjectImageData.FullRefreshMode = false;
	}
	
	public void ObjectStateChanged(string interactionType)
	{
		// Each interaction name cross-fades its private clip over that clip's own length; Enable,
		// Disable and unknown names do nothing, and StartAnimation skips a slot with no clip.
		switch(interactionType)
		{
		case "Press":
			StartAnimation(_onPressAnimation, StartAnimationType.CrossFade);
			break;
		
		case "Over":
			StartAnimation(_onOverAnimation, StartAnimationType.CrossFade);
			break;
		
		case "Release":
			StartAnimation(_onReleaseAnimation, StartAnimationType.CrossFade);
			break;
		
		case "Held":
			StartAnimation(_onHeldAnimation, StartAnimationType.CrossFade);
			break;
		
		case "Leave":
			StartAnimation(_onLeaveAnimation, StartAnimationType.CrossFade);
			break;
		
		case "Enable":
			break;
		
		case "Disable":
			break;
		}
	}
	
	//
	//  External interface (from game threads)
	public float OnGetAnimParametric()
	{
		// Sync _guiAnimation before reading playback; the result is 0 when there is no Animation
		// component or no state for the current clip.
		UpdateAnimation("guiAnimation", ref _guiAnimation, ref guiAnimation);
		
		return GetAnimParametric();
	}
	
	public bool OnGetAnimPlaying()
	{
		UpdateAnimation("guiAnimation", ref _guiAnimation, ref guiAnimation);
		
		return GetAnimPlaying();
	}
	
	public void OnPlayAnimation(float speed = 1f)
	{
		// Plays guiAnimation from the start at the given speed with AnimationPlayMode.Stop.
		UpdateAnimation("guiAnimation", ref _guiAnimation, ref guiAnimation);
		
		StartAnimation(guiAnimation, StartAnimationType.Play, speed);
	}
	
	public void OnPlayAnimation(string animName, float speed = 1f)
	{
		UpdateAnimation("guiAnimation", ref _guiAnimation, ref guiAnimation);
		
		// The name must be a registered key in AnimationName form (clip name, underscore, object
		// name); -1 makes StartAnimation fall back to the state's own clip length.
		StartAnimation(animName, StartAnimationType.Play, -1f, speed);
	}
	
	public void OnStopAnimation()
	{
		// The clip time goes back to zero before the stop; the animating flag is then cleared on
		// every GUIEd_Object in the subtree, which GetComponentsInChildren returns including this
		// one.
		if(animation != null)
		{
			animation.Rewind();
			animation.Stop();
		}
		
		_currentAnimation = null;
		
		GUIEd_Object[] gos = transform.GetComponentsInChildren<GUIEd_Object>();
		
		foreach(GUIEd_Object go in gos)
			go.animating = false;
		
		_animating = false;
	}
	
	public void OnRewindAnimation()
	{
		// Only moves the current state back to its start; it does not stop or restart playback.
		if(_currentAnimation != null)
		{
			animation[_currentAnimation].normalizedTime = 0f;
		}
	}
	
	//
	//  animation calls
	internal enum StartAnimationType
	{
		CrossFade,
		Play,
	}
	
	private void StartAnimation(AnimationClip clip, StartAnimationType startType, float speed = 1f)
	{
		if(clip != null)
		{
			string _name = AnimationName(clip);
			StartAnimation(_name, startType, clip.length, speed);
		}
	}
	
	private void StartAnimation(string animName, StartAnimationType startType, float clipLength = -1, float speed = 1f)
	{
		// The Animation component is created on the first start; ConfigureAnimation adds none in
		// edit mode or when no private clip is set.
		if(animation == null) ConfigureAnimation();
		
		_currentAnimation = animName;
		
		// Speed is set and time reset to 0 on every start, so triggering a clip again restarts it
		// instead of resuming it.
		animation[_currentAnimation].speed = speed;
		animation[_currentAnimation].time = 0;
		
		switch(startType)
		{
		case StartAnimationType.CrossFade:
		default:
			// The crossfade lasts as long as the clip, e.g. 0.5 seconds for a 0.5-second clip, and
			// PlayMode.StopAll stops every other clip on this component.
			animation.CrossFade(_currentAnimation, clipLength == -1f ? animation[_currentAnimation].clip.length : clipLength, PlayMode.StopAll);
			break;
		
		case StartAnimationType.Play:
			animation.Play(_currentAnimation, AnimationPlayMode.Stop);
			break;
		}
		
		// Mark the whole subtree as animating so their play-mode UpdateNodeValues calls keep
		// polling, then push this object's values at once.
		GUIEd_Object[] gos = transform.GetComponentsInChildren<GUIEd_Object>();
		
		foreach(GUIEd_Object go in gos)
			go.animating = true;
		
		_animating = true;
		
		UpdateNodeValues();
	}
	
	private float GetAnimParametric()
	{
		if(animation == null) return 0;
		if(animation[_currentAnimation] == null) return 0;
		
		// normalizedTime is 0 at the start and 1 at the end of one pass, and exceeds 1 once a clip
		// runs past its end.
		return animation[_currentAnimation].normalizedTime;
	}
	
	private bool GetAnimPlaying()
	{
		if(animation == null) return false;
		if(animation[_currentAnimation] == null) return false;
		
		// A state stays enabled while it plays.
		return animation[_currentAnimation].enabled;
	}
	
	private string AnimationName(AnimationClip clip)
	{
		// Adding the object name keeps clip keys distinct per object, so clip "Pulse" on object
		// "OK" is registered as "Pulse_OK".
		return clip.name + "_" + name;
	}
	
	//
	//	gizmos
	void OnDrawGizmosSelected()
	{
		if(_object != null) _object.OnDrawGizmos(_guiCamera, gizmoColor);
	}
	
	//
	//	update
	void Update()
	{
		// Only in play mode; in edit mode this Update makes no calls.
		if(Application.isPlaying)
		{
			UpdateNodeValues();
		}
	}
	
	// bounds
	private void SetBounds()
	{
		// Snapshot position, size and their units, then have _object's bounds recompute its rect
		// when the element exists.
		_xoffset = xoffset;
		_yoffset = yoffset;
		_width = width;
		_height = height;
		
		_xoffsetunit = xoffsetunit;
		_yoffsetunit = yoffsetunit;
		_widthunit = widthunit;
		_heightunit = heightunit;
		
		if(_object != null) _object.bounds.UpdateRect();
	}
	
	public void PollBounds()
	{
		// Any of the eight values differing sends a single BOUNDS_CHANGE.
		if(_xoffset != xoffset || _yoffset != yoffset || _width != width || _height != height ||
		   	_xoffsetunit != xoffsetunit || _yoffsetunit != yoffsetunit || _widthunit != widthunit || _heightunit != heightunit)
		{
			SetBounds();
			if(_object != null) _object.onChange(BOUNDS_CHANGE);
		}
	}
	
	//
	//	anchor
	private void SetAnchor()
	{
		_bottom = bottom;
		_right = right;
		_left = left;
		_top = top;
		_anchorModeV = anchorModeV;
		_anchorModeH = anchorModeH;
		_lockratio = lockratio;
		_lockaspect = lockaspect;
	}
	
	public void PollAnchor()
	{
		// A difference in any side, mode or aspect lock setting sends a single ANCHOR_CHANGE.
		if(_top != top ||
		   _bottom != bottom ||
		   _left != left ||
		   _right != right ||
		   _anchorModeV != anchorModeV ||
		   _anchorModeH != anchorModeH ||
		   _lockaspect != lockaspect ||
		   _lockratio != lockratio)
		{
			SetAnchor();
			if(_object != null) _object.onChange(ANCHOR_CHANGE);
		}
	}
	
	//
	//	vertex colours
	public void SetVertexColors()
	{
		_topLeft = topLeft;
		_topRight = topRight;
		_bottomLeft = bottomLeft;
		_bottomRight = bottomRight;
	}
	
	public void PollVertexColors()
	{
		// Any corner colour differing sends one COLOUR_CHANGE after all four are snapshotted.
		if(topLeft != _topLeft || topRight != _topRight || bottomLeft != _bottomLeft || bottomRight != _bottomRight)
		{
			SetVertexColors();
			if(_object != null) _object.onChange(COLOUR_CHANGE);
		}
	}
	
	//
	//	image changes
	private void SetImageProperties()
	{
		_image = image;
		_texturePack = texturePack;
		_texturePackIndex = texturePackIndex;
		_imagefitting = imagefitting;
		_imageanchor = imageanchor;
		_imageoffsetx = imageoffsetx;
		_imageoffsety = imageoffsety;
		_imagescalex = imagescalex;
		_imagescaley = imagescaley;
		_imagerot = imagerot;
		_horizontalskew = horizontalskew;
		
		if(shader == null || shader == string.Empty)
		{
			shader = defaultShader;
		}
		
		_shader = shader;
	}
	
	/// <summary>
	/// Each group is checked on its own and updates only its own twins, so one call can send
	/// several keys in the fixed order image, pack, index, offset, fitting, scale, rotation, skew,
	/// shader. The x and y pairs share one key each, and fitting and anchor share FITTING_CHANGE.
	/// </summary>
	public void PollImageProperties()
	{
		// image change
		if(_image != image)
		{
			_image = image;
			if(_object != null) _object.onChange(IMAGE_CHANGE);
		}
		
		// texture pack change
		if(_texturePack != texturePack)
		{
			_texturePack = texturePack;
			if(_object != null) _object.onChange(PACK_CHANGE);
		}
			
		// texture pack index change
		if(_texturePackIndex != texturePackIndex)
		{
			_texturePackIndex = texturePackIndex;
			if(_object != null) _object.onChange(PACK_INDEX_CHANGE);
		}
		
		// change in image offset
		if(_imageoffsetx != imageoffsetx || _imageoffsety != imageoffsety)
		{
			_imageoffsetx = imageoffsetx;
			_imageoffsety = imageoffsety;
			if(_object != null) _object.onChange(OFFSET_CHANGE);
		}
		
		// change in image fitting
		if(_imagefitting != imagefitting || _imageanchor != imageanchor)
		{
			_imagefitting = imagefitting;
			_imageanchor = imageanchor;
			if(_object != null) _object.onChange(FITTING_CHANGE);
		}
		
		// image scale
		if(_imagescalex != imagescalex || _imagescaley != imagescaley)
		{
			_imagescalex = imagescalex;
			_imagescaley = imagescaley;
			if(_object != null) _object.onChange(IMAGE_SCALE_CHANGE);
		}
		
		// image rotation
		if(_imagerot != imagerot)
		{
			_imagerot = imagerot;
			if(_object != null) _object.onChange(IMAGE_ROTATION_CHANGE);
		}
		
		// horizontal skew
		if(_horizontalskew != horizontalskew)
		{
			_horizontalskew = horizontalskew;
			if(_object != null) _object.onChange(HORIZONTAL_SKEW_CHANGE);
		}
		
		// shader changes
		if(_shader != shader)
		{
			_shader = shader;
			if(_object != null) _object.onChange(SHADER_CHANGE);
		}
	}
	
	//
	//	Text
	public void SetTextProperties()
	{
		_textid = textid;
		_textscale = textscale;
		_textscaleAsPercentage = textscaleAsPercentage;
		_textfont = textfont;
		_fontPack = fontPack;
		
		// legacy, populate font pack
		if(!Application.isPlaying && _textfont != null && _fontPack == null)
		{
			// find a prefab layout
			GUIEd_Layout l = FindObjectOfType(typeof(GUIEd_Layout)) as GUIEd_Layout;
			
			// Edit-mode migration: a raw textfont with no fontPack is swapped for the first pack
			// in the scene's GUIEd_Layout whose first font set uses that font. The public fields
			// change too, and with no match textfont stays as it is.
			if(l != null)
			{
				foreach(FontPack fp in l.fonts)
				{
					if(fp.fontsets[0].font == _textfont)
					{
						_fontPack = fontPack = fp;
						_textfont = textfont = null;
						break;
					}
				}
			}
		}
		
		_textalign = textalign;
		_textanchor = textanchor;
		_textfitting = textfitting;
		_lineheight = lineheight;
		_wordwrap = wordwrap;
		_textrotation = textrotation;
	}
	
	/// <summary>
	/// Each field is compared and sent on its own; the font pack uses the literal key "fontpack",
	/// and both alignment and anchor send "textalign".
	/// </summary>
	public void PollTextProperties()
	{
		// check if the text id has changed
		if(_textid != textid)
		{
			_textid = textid;
			if(_object != null) _object.onChange(TEXT_ID_CHANGE);
		}
		
		// check if the font pack has changed
		if(_fontPack != fontPack)
		{
			_fontPack = fontPack;
			if(_object != null) _object.onChange("fontpack");
		}
		
		// check for text scaling
		if(_textscale != textscale)
		{
			_textscale = textscale;
			if(_object != null) _object.onChange(TEXT_SCALE_CHANGE);
		}
		
		// check for a change in scaling
		if(_textscaleAsPercentage != textscaleAsPercentage)
		{
			_textscaleAsPercentage = textscaleAsPercentage;
			if(_object != null) _object.onChange(TEXT_PERCENT_SCALE_CHANGE);
		}
		
		// check the alignment
		if(_textalign != textalign)
		{
			_textalign = textalign;
			if(_object != null) _object.onChange("textalign");
		}
		
		if(_textanchor != textanchor)
		{
			_textanchor = textanchor;
			if(_object != null) _object.onChange("textalign");
		}
		
		// check Fitting
		if(_textfitting != textfitting)
		{
			_textfitting = textfitting;
			if(_object != null) _object.onChange(TEXT_FITTING_CHANGE);
		}
		
		// line height
		if(_lineheight != lineheight)
		{
			_lineheight = lineheight;
			if(_object != null) _object.onChange(TEXT_LINE_HEIGHT_CHANGE);
		}
		
		// word wrap
		if(_wordwrap != wordwrap)
		{
			_wordwrap = wordwrap;
			if(_object != null) _object.onChange(TEXT_WORD_WRAP_CHANGE);
		}
		
		// text rotation
		if(_textrotation != textrotation)
		{
			_textrotation = textrotation;
			if(_object != null) _object.onChange(TEXT_ROTATION_CHANGE);
		}
	}
	
	//
	//	active, visible, and interactive
	public void SetActive(bool value)
	{
		// Both copies are set, so the next UpdateNodeValues sees no difference and does not write
		// this value to _object; the two methods below work the same way.
		_isActive = isActive = value;
	}
	
	public void SetVisible(bool value)
	{
		_isVisible = isVisible = value;
	}
	
	public void SetInteractive(bool value)
	{
		_isInteractive = isInteractive = value;
	}
	
	//
	//	check changes in node values between frames
	public void UpdateNodeValues()
	{
		// Without an element there is nothing to update.
		if(_object == null) return;
		
		// check active, visible, and interactive states
		if(_isActive != isActive)
		{
			// The snapshot is not updated here, so while isActive differs from _isActive the value
			// is written on every call; visibility works the same way.
			_object.active = isActive;
		}
		
		if(_isVisible != isVisible)
		{
			_object.visible = isVisible;
		}
		
		// exit early we are not visible
		if(!_object.visible) return;
		// In play mode polling continues only while animating; in edit mode it always goes on to
		// the property checks.
		if(Application.isPlaying && !_animating) return;
		
		// clock the animation
		if(Application.isPlaying && animation != null && _currentAnimation != null)
		{
			AnimationState t = animation[_currentAnimation];
			
			if(t != null)
			{
				// When game time is paused (deltaTime 0), the state is forced on at full weight
				// and stepped a fixed 0.0167 seconds per call so the clip still moves.
				if(Time.deltaTime == 0)
				{
					t.weight = 1f;
					t.enabled = true;
					t.time += 0.0167f;
				}
				
				// stop the animation
				switch(t.wrapMode)
				{
				// Clips that play once end when normalizedTime passes 1, which stops them and
				// clears animating on the subtree; other wrap modes such as Loop keep running.
				case WrapMode.Default:
				case WrapMode.Once:
				case WrapMode.ClampForever:
					
					if(t.normalizedTime > 1f) OnStopAnimation();
					break;
				
				default:
					break;
				}
			}
		}
		else if(Application.isPlaying)
		{
			// In play mode with no clip to clock, drop the animating flag and skip the rest.
			_animating = false;
			return;
		}
		
		// depth changes
		if(_zdepth != zdepth)
		{
			// Floored as in the XML, so 2.9 is sent as 2.
			_object.setValue("zdepth", (float)Mathf.FloorToInt(zdepth));
			_zdepth = zdepth;
		}
		
		// check if the anchor has changed
		PollAnchor();

		// check if the bounds has changed
		PollBounds();
	
		// check image properties
		PollImageProperties();
		
		// check vertex colours
		PollVertexColors();
	
		
		// update animation names
		if(!Application.isPlaying)
		{
			// In edit mode clip assignments are synced on every call; in play mode only
			// CreateObject and the On* methods sync them.
			UpdateAnimation("onOverAnimation", ref _onOverAnimation, ref onOverAnimation);
			UpdateAnimation("onLeaveAnimation", ref _onLeaveAnimation, ref onLeaveAnimation);
			UpdateAnimation("onPressAnimation", ref _onPressAnimation, ref onPressAnimation);
			UpdateAnimation("onHeldAnimation", ref _onHeldAnimation, ref onHeldAnimation);
			UpdateAnimation("onReleaseAnimation", ref _onReleaseAnimation, ref onReleaseAnimation);
			UpdateAnimation("guiAnimation", ref _guiAnimation, ref guiAnimation);
		}
		
		// button neuron
		UpdateBoolNeuron("dragOnHeld", ref _dragOnHeld, ref dragOnHeld);
		// Together with dragOnHeld above, these write the drag flags to neurons of those names,
		// and only when they changed.
		UpdateBoolNeuron("leaveOnDrag", ref _leaveOnDrag, ref leaveOnDrag);
	}
	
	/// <summary>
	/// Shared pattern of the Update*Neuron helpers: return false when unchanged, otherwise write
	/// the new value to the named neuron, record it as the baseline and return true.
	/// </summary>
	private bool UpdateFloatNeuron(string neuronPath, ref float old, ref float curr)
	{
		if(old == curr) return false;
		_object.getNeuron(neuronPath).Number = curr;
		old = curr;
		return true;
	}
	
	private bool UpdateBoolNeuron(string neuronPath, ref bool old, ref bool curr)
	{
		if(old == curr) return false;
		
		_object.getNeuron(neuronPath).Boolean = curr;
		old = curr;
		return true;
	}
	
	private bool UpdateStringNeuron(string neuronPath, ref string old, string curr)
	{
		if(old == curr) return false;
		
		_object.getNeuron(neuronPath).Text = curr;
		old = curr;
		return true;
	}
	
	//
	//  image
	private bool UpdateImageNeuron(string neuronPath, ref Texture old, ref Texture curr)
	{
		// Besides the neuron text (texture name, or an empty string for null), the texture asset
		// itself is set on _object.
		if(old == curr) return false;
		
		_object.SetImageAsset(curr);
		_object.getNeuron(neuronPath).Text = curr == null ? string.Empty : curr.name;
		old = curr;
		
		return true;
	}
	
	//
	//	texture pack
	private bool UpdateTexturePackNeuron(string neuronPath, ref TexturePack old, ref TexturePack curr)
	{
		// After the switch, RemapTextureIndex tries to keep the same image by name in the new
		// pack.
		if(old == curr) return false;
		
		_object.SetTexturePackAsset(curr);
		_object.getNeuron(neuronPath).Text = curr == null ? string.Empty : curr.name;
		
		RemapTextureIndex(curr);
		
		old = curr;
		return true;
	}

	public int RemapTextureIndex(TexturePack dst)
	{
		// With either pack missing there is nothing to match, so the new pack is adopted and 0
		// returned with texturePackIndex unchanged.
		if(_texturePack == null || dst == null)
		{
			texturePack = _texturePack = dst;
			return 0;
		}
		
		TexturePack src = _texturePack;
		
		dst.Init();
		// The new pack becomes current before the source is checked, so the early returns below
		// still leave the switch in place.
		texturePack = _texturePack = dst;
		
		if(!src.Init())
		{
			Debug.LogWarning("TexturePack [" + src.gameObject.name + "] failed to initialise. Check 'Map' and 'Texture'");
			return 0;
		}
		
		// find the texture
		string[] srcNames = src.GetNames();
		
		if(texturePackIndex >= srcNames.Length)
		{
			Debug.LogWarning("TexturePackIndex [" + texturePackIndex + "] is greater than the number of images [" + srcNames.Length + "] in texture pack [" + src.gameObject.name + "]");
			return 0;
		}
		
		// Example: source names [a, b, c] with index 1 pick "b"; in a destination of [b, x] it is
		// found at 0, which is pushed to _object and returned. If the name is absent, the index is
		// kept as it was.
		string texture = srcNames[(int)texturePackIndex];
		string[] dstNames = dst.GetNames();
		
		int i = 0;
		foreach(string n in dstNames)
		{
			if(n == texture)
			{
				texturePackIndex = i;
				UpdateTexturePackIndexNeuron(PACK_INDEX_CHANGE, ref _texturePackIndex, ref texturePackIndex);
				return (int)texturePackIndex;
			}
			
			i++;
		}
		
		return (int)texturePackIndex;
	}
	
	private bool UpdateTexturePackIndexNeuron(string neuronPath, ref float old, ref float curr)
	{
		// Compares truncated indices, so 1.2 to 1.8 changes nothing while 1.8 to 2.1 does; then
		// sets the index value and, when the pack's name for it differs from the current one, the
		// "packimage" text.
		if((int)old == (int)curr) return false;
		_object.setValue(neuronPath, curr);
		
		if(texturePack != null)
		{
			string[] names = texturePack.GetNames();
			if(_object.getText("packimage") != names[(int)curr]) _object.setValue("packimage", names[(int)curr]);
		}
		else
		{
			Debug.LogWarning("Texture Pack Is NULL!");
		}
		
		old = curr;
		return true;
	}
	
	//
	//	manage animation names
	private bool UpdateAnimation(string animRefName, ref AnimationClip old, ref AnimationClip curr)
	{
		// Copies curr into old and reports whether they differed.
		bool animChanged = old != curr;
		
		old = curr;
		return animChanged;
	}
	
	//
	//	configure animation
	private void ConfigureAnimation()
	{
		// Runs only in play mode and only when at least one private clip is set; it replaces the
		// Animation component and registers each non-null clip under its AnimationName key, which
		// StartAnimation later looks up.
		if(!Application.isPlaying) return;
		
		// check if we have any animations
		if(_guiAnimation == null && _onOverAnimation == null && _onLeaveAnimation == null &&
		   _onPressAnimation == null && _onReleaseAnimation == null && _onHeldAnimation == null)
		{
			return;
		}
		
		if(animation != null)
		{
			Destroy(animation);
		}
		
		gameObject.AddComponent<Animation>();
		
		if(_onOverAnimation != null) animation.AddClip(_onOverAnimation, AnimationName(_onOverAnimation));
		if(_onLeaveAnimation != null) animation.AddClip(_onLeaveAnimation, AnimationName(_onLeaveAnimation));
		if(_onPressAnimation != null) animation.AddClip(_onPressAnimation, AnimationName(_onPressAnimation));
		if(_onReleaseAnimation != null) animation.AddClip(_onReleaseAnimation, AnimationName(_onReleaseAnimation));
		if(_onHeldAnimation != null) animation.AddClip(_onHeldAnimation, AnimationName(_onHeldAnimation));
		if(_guiAnimation != null) animation.AddClip(_guiAnimation, AnimationName(_guiAnimation));
	}
	
	//
	//	path
	public GUIEd_Object parent
	{
		get
		{
			// The GUIEd_Object on the direct parent transform, or null when that parent has none.
			return transform.parent.GetComponent<GUIEd_Object>();
		}
	}
	
	public string path
	{
		get
		{
			// Joins names up the GUIEd_Object chain, e.g. "Menu/Panel/OK"; the chain stops at the
			// first ancestor without the component.
			return (parent == null ? string.Empty : parent.path + "/") + name;
		}
	}
	
	//
	//	visibility
	public bool visible
	{
		set
		{
			// Write-only; forwards the value to _object.active.
			_object.active = value;
		}
	}
}
