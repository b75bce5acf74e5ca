/*
 * Clips its scroll contents by rendering them through a dedicated camera. The constructor finds
 * the container (its parent), the box (the container's parent) and the ScrollContents object, then
 * subscribes to their bounds. It also creates the camera, reserves an x slot far off-screen and
 * moves the contents there. The INITIALISE_STRING message measures the scrollable area, sizes the
 * scrollbars and places the camera. After that, position changes, shift messages and dragger
 * percentages move the camera to _rootPosition + _scrollOffset, and bounds changes re-run
 * scrollbar sizing and camera placement.
 */
using UnityEngine;
using DeepThought;

public class GUIScrollArea : Neuron, IGUIClippingArea
{
	/// <summary>
	/// Compared by equality, so UpdateScrollbarXY must be passed to update both bars.
	/// </summary>
	public enum SetPercentageOptions
	{
		None				= 0,
		UpdateScrollbarX	= 1,
		UpdateScrollbarY	= 2,
		UpdateScrollbarXY	= 3
	};
	
	#region Member Variables
	
	private GUIObject		_contents			= null;
	private GUIObject		_container			= null;
	private GUIObject		_box				= null;
	private Camera			_camera				= null;
	/// <summary>
	/// Clamped and lerped so that x stays in 0..HorizontalSize and y stays in -VerticalSize..0.
	/// </summary>
	private Vector3			_scrollOffset		= Vector3.zero;
	private Vector3			_rootPosition		= Vector3.zero;
	
	private float			_globalXOffset		= 0f;
	/// <summary>
	/// Cleared while writing clamped values back to the position child, so the change notifications
	/// that this produces are not handled again.
	/// </summary>
	private bool			_refreshPosition	= true;
	
	/// <summary>
	/// Pixel rect last given to the camera, with bottom-left origin, and used for the cursor test.
	/// </summary>
	private Rect			_scrollCameraRect	= new Rect();
	private Vector2			_scrollableArea		= new Vector2();
	
	private Neuron			_positionNeuron		= null;	
	private Neuron			_inputAreas			= null;	
	
	private GUIObject		_vScroll			= null;
	private GUIDragger		_vScrollDragger		= null;
	
	private GUIObject		_hScroll			= null;
	private GUIDragger		_hScrollDragger		= null;	
	
	#endregion
	#region Properties	
	
	public Vector2 inputPositionOffset
	{
		// X includes the global slot offset because the contents were moved there.
		get { return new Vector2(_globalXOffset + _scrollOffset.x, -_scrollOffset.y); }
	}
	
	public bool cursorIsInsideArea
	{
		get 
		{
			// Input.mousePosition has a bottom-left origin, the same space as the stored pixel
			// rect.
			return _scrollCameraRect.Contains(new Vector2(Input.mousePosition.x, Input.mousePosition.y)); 
		}
	}
	
	/// <summary>
	/// How far the contents extend beyond the visible width; for example, 800 content and 300
	/// camera gives 500.
	/// </summary>
	public float HorizontalSize
	{
		get { return _scrollableArea.x - _scrollCameraRect.width; }
	}
	
	public float VerticalSize
	{
		get { return _scrollableArea.y - _scrollCameraRect.height; }
	}
	
	public float cameraHeight
	{
		get 
		{
			// With no active horizontal bar the whole box height is visible; otherwise only the
			// container's height is.
			if ( _hScroll == null || !_hScroll.active)
			{
				if ( _box != null)
				{
					Debug.LogWarning("HEIGHT");
					return _box.screenBounds.height;
				}
			}
			return _container.screenBounds.height;
		}
	}
	
	public float cameraWidth
	{
		get 
		{
			if ( _vScroll == null || !_vScroll.active)
			{
				if ( _box != null)
				{
					Debug.LogWarning("WIDTH");
					return _box.screenBounds.width; 
				}
			}
			return _container.screenBounds.width; 
		}
	}
	#endregion
	#region Scroll Methods
	
	/// <summary>
	/// Scans clippingArea_0, clippingArea_1 and so on. It claims the first slot with empty text or
	/// reuses its own path, and otherwise appends a new slot. It returns (index + 1) * ScreenWidth
	/// * 10; with ScreenWidth 1024, slot 0 gives 10240 and slot 1 gives 20480, so each area gets
	/// its own region.
	/// </summary>
	private float GetGlobalXOffset()
	{
		if (_inputAreas == null)
		{
			_inputAreas = Facades<GUILayoutFacade>.Instance.getNeuron("clippingAreas", true);
		}
		
		int index = 0;
		bool deactivated = true;
		
		while( _inputAreas.tryGetChild("clippingArea_" + index) != null )
		{
			deactivated = false;
			
			Neuron n = _inputAreas.tryGetChild("clippingArea_" + index);
			if ( string.IsNullOrEmpty(n.Text))
			{
				n.Text = getPath();
				
				return ( index + 1 ) * (Facades<GUILayoutFacade>.Instance.ScreenWidth * 10f);
			}

			else if (n.Text == getPath())
			{
				return ( index + 1 ) * (Facades<GUILayoutFacade>.Instance.ScreenWidth * 10f);
			}
			
			++ index;
		}
		
		if ( deactivated)
		{
			index = 0;
		}
		
		Neuron newInput = _inputAreas.getChild( "clippingArea_" + index, true);
		newInput.Text = getPath();
		
		return ( index + 1 ) * (Facades<GUILayoutFacade>.Instance.ScreenWidth * 10f);
	}
	
	/// <summary>
	/// Since contentX already subtracts _globalXOffset, x reduces to bounds.x - ScreenWidth/2 +
	/// width/2, and y reduces to ScreenHeight/2 - height/2 - bounds.y. For example, ScreenHeight
	/// 768, height 200 and bounds.y 50 give y 234.
	/// </summary>
	private void CalculateRootPosition(float xError, float yError)
	{
		float contentX = (_contents.screenBounds.x - _globalXOffset);
		float contentY = cameraHeight - yError;
		float contentWidth = cameraWidth - xError;
		float topAdjust = Facades<GUILayoutFacade>.Instance.ScreenHeight - contentY;
		float contentRelY = topAdjust - _contents.screenBounds.y;
		
		_rootPosition = new Vector3(_globalXOffset - (Facades<GUILayoutFacade>.Instance.ScreenWidth * 0.5f) + (contentWidth * 0.5f) + contentX,
										(Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f) - (contentY * 0.5f) - topAdjust + contentRelY, 
										0f );		
	}
	
	/// <summary>
	/// The order matters: ResizeScrollbars needs the scrollable area and the bars fetched by
	/// InitialiseScrollbars.
	/// </summary>
	private void Initialise()
	{
		//first, determine the limits for the scroll
		_scrollableArea.x = _contents.screenBounds.width;
		_scrollableArea.y = _contents.screenBounds.height;
		
		GUIObject scroll = (GUIObject) _container.getParent();
		
		// Clamping to the box keeps the visible-to-scrollable ratio at or below 1.
		if ( _scrollableArea.x < scroll.screenBounds.width )
		{
			Debug.LogWarning("JDX - GUIScrollArea::Initialise - the scrollable width is smaller then the scroll box, clamping to box size.");
			_scrollableArea.x = scroll.screenBounds.width;
		}
		
		if ( _scrollableArea.y < scroll.screenBounds.height )
		{
			Debug.LogWarning("JDX - GUIScrollArea::Initialise - the scrollable width is smaller then the scroll box, clamping to box size.");
			_scrollableArea.y = scroll.screenBounds.height;
		}
		
		//our initial root position is based upon our contents relative position to the rest of the screen 
		CalculateRootPosition(0f, 0f);
		
		// initialise our scroll bars if we have any
		InitialiseScrollbars();
		
		// resize our scroll bars appropriately
		ResizeScrollbars();
		
		// finally, update our scroll camera based upon the values above
		UpdateScrollCamera();
	}
	
	private void UpdateScrollCamera()
	{
		// Sent down to the contents on every call, before the bounds check.
		_contents.message("<Neuron name=\"insideClippingArea\" propagate=\"down\" value=\"" + getPath() + "\"/>");	
		
		if ( _container.bounds == null || _contents.bounds == null || _box == null)
		{
			return;
		}
		Debug.LogWarning("HEREEEEEEO");
		// extract needed values
		float height 	= cameraHeight;
		float width 	= cameraWidth;
		// Flips y to a bottom-left origin: with ScreenHeight 768, height 200 and bounds.y 50,
		// topAdjust is 568 and newY is 518.
		float topAdjust = Facades<GUILayoutFacade>.Instance.ScreenHeight - cameraHeight;
		float newX	 	= _contents.screenBounds.x - _globalXOffset;
		float newY	 	= topAdjust - _contents.screenBounds.y;
		
		// update our camera
        _camera.pixelRect = new Rect( newX, newY, width, height );
		Debug.LogWarning("ONE: x - " + newX + ", y - " + newY + ", width - " + width + ", height - " + height);
		Debug.LogWarning("TWO: screenheight - " + Facades<GUILayoutFacade>.Instance.ScreenHeight + ", screen width - " + Facades<GUILayoutFacade>.Instance.ScreenWidth);
		Debug.LogWarning("THREE: _globaloffset - " + _globalXOffset + ", TOP ADVUST - " + topAdjust);
		Debug.LogWarning("THREE: _scrollOffsetX - " + _scrollOffset.x + ", _scrollOffsetY - " + _scrollOffset.y);
				
        // ScreenHeight cancels out, so the size is half the pixel height (200 gives 100), which
        // makes one world unit equal one pixel.
        _camera.orthographicSize = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f * (_camera.pixelRect.height / Facades<GUILayoutFacade>.Instance.ScreenHeight);
		
		// Non-zero when the pixel rect read back differs from the one requested; the root position
		// is then recomputed with the reduced size.
		float heightError 	= height - _camera.pixelRect.height;
		float widthError	= width - _camera.pixelRect.width;

		if ( heightError != 0 || widthError != 0)
		{
			CalculateRootPosition( widthError, heightError );
		}
		
		
		_camera.transform.position = _rootPosition + _scrollOffset;
		_scrollCameraRect = new Rect( newX, newY, width, height );
	}
	
	private void InitialiseScrollbars()
	{
		_vScroll 			= getNeuronRef("vScrollBar") 			as GUIObject;
		_vScrollDragger 	= getNeuronRef("vScrollBarDragger") 	as GUIDragger;
		
		_hScroll 			= getNeuronRef("hScrollBar") 			as GUIObject;
		_hScrollDragger 	= getNeuronRef("hScrollBarDragger") 	as GUIDragger;
			
	}
	
	/// <summary>
	/// Ratio is visible over scrollable size: a box of 200 over content of 800 gives 0.25 for the
	/// dragger, and 1 or more hides the bar. The bar is used whenever its dragger exists.
	/// </summary>
	private void ResizeScrollbars()
	{
		// resize our scroll bars
		if ( _vScrollDragger != null && _box != null)
		{
			float ratio = _box.screenBounds.height / _scrollableArea.y;
			
			if ( ratio >= 1.0f )
			{
				_vScroll.active = false;
			}
			else
			{
				_vScroll.active = true;
				_vScrollDragger.SetYRatio( ratio );
			}
		}
		
		if ( _hScrollDragger != null && _box != null)
		{
			float ratio = _box.screenBounds.width / _scrollableArea.x;
			
			if ( ratio >= 1.0f )
			{
				_hScroll.active = false;
			}
			else
			{
				_hScroll.active = true;
				_hScrollDragger.SetXRatio( ratio );
			}
		}
	}
	
	private void ApplyScrollOffset()
	{
		_camera.transform.position = _rootPosition + _scrollOffset;
	}
	
	private bool ClampPosition()
	{
		Vector3 old 	= _scrollOffset;
		
		_scrollOffset.x = Mathf.Clamp( _scrollOffset.x, 0f, HorizontalSize );
		_scrollOffset.y = Mathf.Clamp( _scrollOffset.y, -VerticalSize, 0f );
		
		// True when clamping changed the offset, which tells onChange to write the clamped values
		// back.
		return (_scrollOffset != old);
	}
	
	public void SetYPercentage(float percentage, SetPercentageOptions options)
	{
		// Percentage 0 gives -VerticalSize and 1 gives 0; with VerticalSize 600, 0.25 gives -450.
		// The dragger receives the inverse.
		_scrollOffset.y = Mathf.Lerp(-VerticalSize, 0f, Mathf.Clamp01(percentage));
		ApplyScrollOffset();
		
		if ( options == SetPercentageOptions.UpdateScrollbarY || options == SetPercentageOptions.UpdateScrollbarXY)
		{
			if ( _vScrollDragger != null)
				_vScrollDragger.setValue("yPercentage", 1-percentage);	
		}
	}
	
	private void SetYPercentageFromDragger(GUIDragger dragger)
	{
		if (dragger == null)
		{
			Debug.LogWarning(getName() + " cannot set percentange from a null dragger");
			return;
		}
		float percentage;
        dragger.getChild("yPercentage").GetRefValue(out percentage);
		
		// The dragger value is inverted back, and None avoids writing the value back to the
		// dragger.
		SetYPercentage(1-percentage, SetPercentageOptions.None);
	}
	
	public void SetXPercentage(float percentage, SetPercentageOptions options)
	{
		// Reversed compared with y: percentage 0 gives HorizontalSize and 1 gives 0.
		_scrollOffset.x = Mathf.Lerp (HorizontalSize, 0f, Mathf.Clamp01(percentage));
		ApplyScrollOffset();
		
		if ( options == SetPercentageOptions.UpdateScrollbarX || options == SetPercentageOptions.UpdateScrollbarXY)
		{
			if ( _hScrollDragger != null)
				_hScrollDragger.setValue("xPercentage", 1-percentage);							
		}
	}
	
	private void SetXPercentageFromDragger(GUIDragger dragger)
	{
		if (dragger == null)
		{
			Debug.LogWarning("GUIScrollArea::SetXPercentageFromDragger - " + getName() + " cannot set percentage from a null dragger");
			return;
		}
		float percentage;
        dragger.getChild("xPercentage").GetRefValue(out percentage);
		
		SetXPercentage(1-percentage, SetPercentageOptions.None);
	}
	
	/// <summary>
	/// Inverts each lerp: with VerticalSize 600, offset -450 and a step of +50, the clamped offset
	/// is -400 and the percentage is 1 - 400/600 = 0.333, which lerps back to -400. A zero size is
	/// skipped to avoid dividing by zero.
	/// </summary>
	public void ShiftPosition(Vector3 direction)
	{
		if (direction.y != 0f && VerticalSize > 0f)
		{
			float newPercentage = 1 - Mathf.Abs(Mathf.Clamp(_scrollOffset.y + direction.y, -VerticalSize, 0f) / VerticalSize); 
			SetYPercentage(newPercentage, SetPercentageOptions.UpdateScrollbarY);
		}	
			
		if (direction.x != 0f && HorizontalSize > 0f)
		{
			float newPercentage = 1 - Mathf.Abs(Mathf.Clamp(_scrollOffset.x + direction.x, 0f, HorizontalSize) / HorizontalSize); 
			SetXPercentage(newPercentage, SetPercentageOptions.UpdateScrollbarX);
			Debug.Log("Horiz: " + HorizontalSize + ", Offset: " + _scrollOffset.x + ", Percent: " + newPercentage);
		}
	}
	
	#endregion
	#region Message Methods
	
	public override bool onChange(string changePath) 		
	{
		// receive a position message
		if ( _refreshPosition && changePath.Contains("position"))
		{
			// Position changes copy into the offset, clamp it and move the camera.
			_scrollOffset.x = _positionNeuron.getNumber("x");
			_scrollOffset.y = _positionNeuron.getNumber("y");
			
			bool shifted = ClampPosition();
			ApplyScrollOffset();

			if (shifted)
			{
				// Write-back happens only after clamping moved the offset, with the guard cleared
				// to prevent re-entry.
				_refreshPosition = false;
				_positionNeuron.setValue("x", _scrollOffset.x);
				_positionNeuron.setValue("y", _scrollOffset.y);
				_refreshPosition = true;
			}
		}
		
		// receive a bounds change message
		if ( changePath.Contains("bounds"))
		{
			Debug.LogWarning(getName() + " got notification of a bounds change");
			ResizeScrollbars();
			UpdateScrollCamera();
		}
		return true; 
	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
    { 
        base.onMessage(messageItem, resultItem);
		
		
		string name = messageItem.getName();
		
		switch (name)
        {
			case "shiftY":
			{
				ShiftPosition( new Vector3( 0f, messageItem.Number, 0f ) );
				break;
			}
			case "shiftX":
			{
				ShiftPosition( new Vector3( messageItem.Number, 0f, 0f ) );	
				break;
			}
			case "setYPercentageFromDragger":
			{
				SetYPercentageFromDragger(messageItem.NeuronRef as GUIDragger);
				break;
			}
			case "setXPercentageFromDragger":
			{
				SetXPercentageFromDragger(messageItem.NeuronRef as GUIDragger);
				break;
			}	
			//this ensures that initialisation is delayed until all objects within the scroll area are loaded
			case INITIALISE_STRING:
			{
				Initialise();
				break;
			}
			default:
				break;
        }
	}
	
	#endregion
	#region MonoBehaviour Methods	
	
	private void Update()		
	{
	}
	
	#endregion
	#region Constructor
		
	public GUIScrollArea( Neuron parent, CreationParameters parameters) : base(parent, parameters)	
	{
		// Everything below relies on the container, so construction stops early without it.
		_container = getParent() as GUIObject;
		if ( _container == null) 
		{
			Debug.LogError("A GUIScrollArea must have a GUIObject container defined as a parent. )");
			return;
		}
		
		_container.AddChangeRef("bounds", this);
		
		_box = _container.getParent() as GUIObject;
		
		// Resolved relative to the container, so ScrollContents sits beside the box.
		_contents = _container.getNeuron("../../ScrollContents") as GUIObject;
		if ( _contents == null) 
		{
			Debug.LogError("A GUIScrollArea must have scroll contents ( named 'ScrollContents' ) defined on the same level as the Scroll Box");
			return;
		}
		_contents.AddChangeRef("bounds", this);
		
		_scrollableArea			= new Vector2();
		// Position handling is suppressed while the position child and its x and y are being
		// created.
		_refreshPosition		= false;

		// check the position of the scroll
		_positionNeuron	= getChild("position", true);
		_positionNeuron.VerifyProperty("x", 0f);
		_positionNeuron.VerifyProperty("y", 0f);

		_refreshPosition = true;
		
		this.VerifyProperty(ENABLED_STRING, true);
		
		// set up the camera
		Neuron cameraNeuron = Facades<GUIRenderFacade>.Instance.AddCamera ( getName() + "scrollCamera" );
		_camera = Facades<GUIRenderFacade>.Instance.GetCamera ( cameraNeuron.getName() );
		// Nothing is cleared, so this camera draws over what is already on screen.
		_camera.clearFlags = CameraClearFlags.Nothing;
		
		_globalXOffset = GetGlobalXOffset();
		_camera.transform.position = new Vector3( _globalXOffset, 0f, -1f);
		
		// necessary because of the scrollcontents/scrollbox nonsense
		float contentOffset = _contents.bounds.xoffset + _globalXOffset;
		_contents.bounds.xoffset = contentOffset;
	}
	
	#endregion
}
