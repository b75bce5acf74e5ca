/*
 * The pointer input of one GUIObject (its parent), ticked through its relay. Each tick hit-tests
 * the mouse, or the touch inside the element if there is one, against the element's top-left
 * screen bounds and fires Over, Leave, Press, Held and Release. Held fires every tick of a press
 * while the pointer is inside, or anywhere when the element has dragOnHeld; with leaveOnDrag,
 * dragging a press out fires Leave and drops the press. Nothing fires while the element is
 * inactive, its editor object's GameObject is inactive in the hierarchy, it has been told
 * "noninteractive", or the GUILayoutFacade is not interactive.
 */
using UnityEngine;
using DeepThought;

public class GUIInputButton : NeuronEx
{
	private GUIObject _guiObject;
	private GUIEd_Object _editorObject;
	private IGUIClippingArea _clippingArea;
	private bool _interactive = true;
	private bool _over;
	private bool _pressed;
	private bool _touchInsideBounds;
	private Vector2 _inputPosition;

	public GUIInputButton(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		_guiObject = getParent() as GUIObject;
	}

	public bool touchInsideBounds
	{
		get { return _touchInsideBounds; }
	}

	public Vector2 currentInputPosition_Object
	{
		get
		{
			Rect bounds = _guiObject.screenBounds;
			return new Vector2(_inputPosition.x - bounds.x, _inputPosition.y - bounds.y);
		}
	}

	public void SetEditorObject(GUIEd_Object editorObject)
	{
		_editorObject = editorObject;
	}

	public void ResetState(bool active)
	{
		_over = false;
		_pressed = false;
		_touchInsideBounds = false;
		_editorObject.ObjectStateChanged(active ? "Enable" : "Disable");
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		switch (messageItem.getName())
		{
			case TICK_STRING:
				Update();
				break;
			case "interactive":
				_interactive = true;
				break;
			case "noninteractive":
				_interactive = false;
				break;
			case "insideClippingArea":
				_clippingArea = getNeuron(messageItem.Text) as IGUIClippingArea;
				break;
		}
	}

	private void Update()
	{
		// A screen removed at run time leaves its relay behind.
		if (_editorObject == null)
			return;

		Rect bounds = _guiObject.screenBounds;
		bool began;
		bool down = ReadInput(bounds, out began);
		bool inside = bounds.Contains(_inputPosition);
		_touchInsideBounds = down && inside;

		if (!_guiObject.active || !_editorObject.gameObject.activeInHierarchy || !_interactive || !Facades<GUILayoutFacade>.Instance.interactive)
		{
			_over = false;
			_pressed = false;
			return;
		}

		if (_pressed)
		{
			if (!down)
			{
				_pressed = false;
				Fire("Release", _editorObject.OnRelease, _editorObject.onReleaseSignals);
			}
			else if (inside || _guiObject.getBoolean("dragOnHeld"))
			{
				Fire("Held", _editorObject.OnMouseHeld, _editorObject.onHeldSignals);
			}
			else if (_guiObject.getBoolean("leaveOnDrag"))
			{
				_pressed = false;
				_over = false;
				Fire("Leave", _editorObject.OnMouseOut, _editorObject.onLeaveSignals);
			}
			return;
		}

		if (inside != _over)
		{
			_over = inside;
			if (inside)
				Fire("Over", _editorObject.OnMouseOver, _editorObject.onOverSignals);
			else
				Fire("Leave", _editorObject.OnMouseOut, _editorObject.onLeaveSignals);
		}
		if (_over && began)
		{
			_pressed = true;
			Fire("Press", _editorObject.OnPress, _editorObject.onPressSignals);
		}
	}

	private bool ReadInput(Rect bounds, out bool began)
	{
		_inputPosition = ToGuiSpace(Input.mousePosition.x, Input.mousePosition.y);
		bool down = Input.GetMouseButton(0);
		began = Input.GetMouseButtonDown(0);
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			_inputPosition = ToGuiSpace(touch.position.x, touch.position.y);
			down = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
			began = touch.phase == TouchPhase.Began;
			if (bounds.Contains(_inputPosition))
				break;
		}
		return down;
	}

	private Vector2 ToGuiSpace(float x, float y)
	{
		Vector2 position = new Vector2(x, Facades<GUILayoutFacade>.Instance.ScreenHeight - y);
		if (_clippingArea != null && _clippingArea.cursorIsInsideArea)
		{
			position += _clippingArea.inputPositionOffset;
		}
		return position;
	}

	private void Fire(string state, GUIEd_Object.ButtonEvent handler, SignalSender signals)
	{
		_editorObject.ObjectStateChanged(state);
		handler();
		if (signals != null && signals.receivers != null)
		{
			signals.SendSignals(_editorObject);
		}
		Sequence sequence = tryGetChild("on" + state) as Sequence;
		if (sequence != null)
		{
			sequence.Send();
		}
	}
}
