/*
 * Lets the player drag a GUI element within a container and mirrors its position as xPercentage
 * and yPercentage fractions. The constructor resolves the dragged object and its container,
 * creates the properties with defaults and finds an optional Drag timeline. After the INITIALISE
 * message, each TICK runs the mouse handling, which starts a drag on a left press over the
 * element, moves it while the button is held and writes the fractions. When no drag is active,
 * outside changes to those properties move the element instead.
 */
using DeepThought;
using UnityEngine;

/// <summary>
/// Provides the ability to drag a GUIObject around a container.
/// </summary>
public partial class GUIDragger : Neuron
{
    private const int MOUSE_NONE = -1;
    private const int MOUSE_LEFT = 0;
    private const int MOUSE_MIDDLE = 1;
    private const int MOUSE_RIGHT = 2;

    private GUIObject _dragee;                //! The object we want to drag around the _container bounds

    private GUIObject _container;            //! The container of the _dragee
    /// <summary>
    /// Cursor position minus the element's offset when the drag began, kept so the grab point stays
    /// under the cursor.
    /// </summary>
    private Vector2 _clickOffset = Vector2.zero;
    private GUIRect _drageeBounds;

    /// <summary>
    /// Set by the insideClippingArea message; while the cursor is inside that area, its
    /// inputPositionOffset shifts the mouse position.
    /// </summary>
    private IGUIClippingArea _clippingArea;

    private TimelineNeuron _onDrag;

    private Neuron _xPercentage;
    private Neuron _yPercentage;


    /// <summary>
    /// Provides a mechanism for the dragging stimulus to report if it is currently under a drag process
    /// </summary>
    private bool _dragging;
    private bool _initialised;

    public GUIDragger(Neuron parent, CreationParameters parameters)
        : base(parent, parameters)
    {
        // set the element to be dragged
        Neuron child = tryGetChild("dragee");
        Neuron container = tryGetChild("container");
        // Without a dragee child the parent is dragged, and without a container child the dragee's
        // own parent is the container.
        if (child == null)
        {
            _dragee = getParent() as GUIObject;
        }
        else
        {
            _dragee = child.NeuronRef as GUIObject;
        }

        if (_dragee == null)
        {
            Debug.LogError("The dragee must be a GUIObject");
            return;
        }

        // set the container
        if (container == null)
        {
            _container = _dragee.getParent() as GUIObject;
        }
        else
        {
            _container = container.NeuronRef as GUIObject;
        }

        if (_container == null)
        {
            Debug.LogError("The container must be a GUIObject");
            return;
        }

        _drageeBounds = _dragee.bounds;

        // Create defaults
        Extensions.VerifyProperty(this, ENABLED_STRING, true);
        // Created with 0 when absent; the returned neurons are kept so later reads and writes skip
        // the lookup.
        _xPercentage = this.VerifyProperty("xPercentage", 0.0f);
        _yPercentage = this.VerifyProperty("yPercentage", 0.0f);

        // Create listener messages
        _onDrag = tryGetChild("Drag") as TimelineNeuron;
    }



    private void Initialise()
    {
        _initialised = true;
    }

    private void Update()
    {
        ProcessInput(_dragee.screenBounds);
    }


    /// <summary>
    /// Outside a drag, the new fraction times the drag range becomes the offset: with a range of
    /// 200 and xPercentage 0.25, the x offset becomes 50. During a drag, changes are ignored and
    /// the mouse keeps control.
    /// </summary>
    public override bool onChange(string changePath)
    {
        if (!_initialised)
        {
            return true;
        }

        if (!_dragging)
        {
            if (changePath.Contains("xPercentage"))
            {
                // if the x changed, move the object
                Vector2 dragBounds;
                GetDragBounds(out dragBounds);

                _drageeBounds.xoffset = _xPercentage.Number * dragBounds.x;
            }
            else if (changePath.Contains("yPercentage"))
            {
                // if the y changed, move the object
                Vector2 dragBounds;
                GetDragBounds(out dragBounds);

                _drageeBounds.yoffset = _yPercentage.Number * dragBounds.y;
            }
        }

        return true;
    }


    public void SetYRatio(float ratio)
    {
        _drageeBounds.height = _container.screenBounds.height * Mathf.Clamp01(ratio);
    }

    /// <summary>
    /// The clamped ratio scales the container's screen width, so on a 400-wide container 1.5 gives
    /// 400 and 0.25 gives 100; SetYRatio does the same for height.
    /// </summary>
    public void SetXRatio(float ratio)
    {
        _drageeBounds.width = _container.screenBounds.width * Mathf.Clamp01(ratio);
    }

    private void ProcessInput(Rect? bounds)
    {
        // process the mouse
        ProcessMouse(_dragee.screenBounds);
    }

    private void ProcessMouse(Rect? bounds)
    {
        Vector2 inputOffset = Vector2.zero;
        if (_clippingArea != null && _clippingArea.cursorIsInsideArea)
        {
            inputOffset = _clippingArea.inputPositionOffset;
        }
        // Unity's mouse y counts up from the bottom, so it is flipped to top-down GUI space: with
        // ScreenHeight 768, a mouse y of 700 becomes 68.
        Vector2 mousePosition = new Vector2(Input.mousePosition.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - Input.mousePosition.y) + inputOffset;

        Rect finalBounds = Rect.MinMaxRect(0, 0, 0, 0);
        if (bounds != null)
        {
            finalBounds = (Rect)bounds;
        }

        // check to see if the mouse Left down has occured inside the _dragee
        if (bounds != null && finalBounds.Contains(mousePosition) && Input.GetMouseButtonDown(MOUSE_LEFT))
        {
            _clickOffset.x = mousePosition.x - _drageeBounds.xoffset;
            _clickOffset.y = mousePosition.y - _drageeBounds.yoffset;
            _dragging = true;
        }
        else if (Input.GetMouseButton(MOUSE_LEFT) == false && _dragging == true)
        {
            _dragging = false;
        }

        if (_dragging == true)
        {
            // this is where the dragging of the content occurs
            Vector2 mouseOffset = mousePosition - _clickOffset;
            Vector2 dragBounds;
            GetDragBounds(out dragBounds);

            // Offsets are clamped to 0 through the range, and each fraction is the offset over the
            // range, so 50 of 200 gives 0.25; a range of zero or less gives 0 rather than a
            // division by it.
            _drageeBounds.xoffset = Mathf.Clamp(mouseOffset.x, 0, dragBounds.x);
            _drageeBounds.yoffset = Mathf.Clamp(mouseOffset.y, 0, dragBounds.y);

            if (dragBounds.x <= 0.0f)
            {
                _xPercentage.Number = 0.0f;
            }
            else
            {
                _xPercentage.Number = _drageeBounds.xoffset / dragBounds.x;
            }

            if( dragBounds.y <= 0.0f)
            {
                _yPercentage.Number = 0.0f;
            }
            else
            {
                _yPercentage.Number = (_drageeBounds.yoffset / dragBounds.y);
            }

            if (_onDrag != null)
            {
                // The Drag timeline restarts on every tick of a drag, even when the cursor has not
                // moved.
                _onDrag.reset();
                _onDrag.start();
            }
        }
    }

    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);
        string name = messageItem.getName();
        switch (name)
        {
            case INITIALISE_STRING:
                Initialise();
                break;
            case TICK_STRING:
                Update();
                break;
            case "insideClippingArea":
                // The message text names the clipping area neuron; the direct cast throws if that
                // neuron does not implement IGUIClippingArea.
                _clippingArea = (IGUIClippingArea)getNeuron(messageItem.Text);
                break;
            default:
                break;
        }
    }
}
