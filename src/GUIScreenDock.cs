/*
 * A screen: the top of one GUIEd_Screen's GUIObject tree, covering the whole screen. It starts
 * inactive and non-interactive. Its GUIObjects follow every set of active; the activate/deactivate
 * messages and OnScreenActivated/OnScreenDeactivated go out only when the value really changes.
 */
using UnityEngine;
using DeepThought;

public class GUIScreenDock : Neuron, IGUIObject
{
	private GUIEd_Screen _monoScreen;
	private bool _active;
	private bool _interactive;
	private Rect _screenBoundsNormalised;

	public GUIScreenDock(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		// If param is not a GUIEd_Screen, _monoScreen stays null and the screen-setting properties
		// read false, empty or null.
		_monoScreen = parameters.param as GUIEd_Screen;
	}

	public GUIEd_Screen MonoScreen
	{
		get { return _monoScreen; }
	}

	public bool overlay
	{
		get { return _monoScreen != null && _monoScreen.overlay; }
	}

	public bool modal
	{
		get { return _monoScreen != null && _monoScreen.modal; }
	}

	public bool solo
	{
		get { return _monoScreen != null && _monoScreen.solo; }
	}

	public string localisationRoot
	{
		get { return _monoScreen == null ? string.Empty : _monoScreen.localisationRoot; }
	}

	public GameObject gameObject
	{
		get { return _monoScreen == null ? null : _monoScreen.gameObject; }
	}

	/// <summary>
	/// The dock has no group, anchor or bounds node of its own; it always covers the full screen at
	/// depth 0.
	/// </summary>
	public IGUIObject uiGroup
	{
		get { return null; }
	}

	public IGUIAnchor anchor
	{
		get { return null; }
	}

	public GUIRect bounds
	{
		get { return null; }
	}

	public Rect screenBounds
	{
		get { return GUIRect.FullScreenBounds(); }
	}

	public float depth
	{
		get { return 0f; }
	}

	public Rect GetNormalizedScreenRect(ScreenSpace screenSpace)
	{
		// The result is written into a reused field and recomputed on each call.
		GUIObject.NormalizeRect(screenBounds, ref _screenBoundsNormalised, screenSpace);
		return _screenBoundsNormalised;
	}

	public bool active
	{
		get { return _active; }
		set
		{
			// changed must be taken before the write, because afterwards value and _active always
			// match.
			bool changed = value != _active;
			_active = value;
			foreach (Neuron child in this)
			{
				GUIObject guiObject = child as GUIObject;
				if (guiObject != null)
				{
					guiObject.active = value;
				}
				else if (changed)
				{
					Facades<GUILayoutFacade>.Instance.SendMessage(child, value ? GUILayoutFacade.Message.Activate : GUILayoutFacade.Message.Deactivate);
				}
			}
			if (changed && _monoScreen != null)
			{
				// DontRequireReceiver lets a screen object without these handlers pass silently.
				_monoScreen.gameObject.SendMessage(value ? "OnScreenActivated" : "OnScreenDeactivated", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public bool interactive
	{
		get { return _interactive; }
		set
		{
			// Unlike active, this sends its message on every set, even when the value is
			// unchanged, and it addresses the dock itself rather than its children.
			_interactive = value;
			Facades<GUILayoutFacade>.Instance.SendMessage(this, value ? GUILayoutFacade.Message.Interactive : GUILayoutFacade.Message.NonInteractive);
		}
	}
}
