using UnityEngine;

/// <summary>
/// Subclass facilitates working directly with rect of a GUIObject
/// from a GUIEditor.
/// </summary>
public class GUIRect
{
	GUIEd_Object _o;
	Rect _rect;
	
	public GUIRect(GUIEd_Object o)
	{
		_o = o;
		UpdateRect();
	}
	
	public Rect rect
	{
		get { return _rect; }
	}
	
	public void UpdateRect()
	{
		// NOTE: Could make more general for any 
		// anchor point.  At present this works
		// with top-left anchor points.
		_rect = new Rect(_o.xoffset, _o.yoffset, 
						 _o.width, _o.height);
	}
	
	public float xoffset
	{
		get { return _o.xoffset; }
		set { _o.xoffset = value; _o.PollBounds(); }
	}
	
	public float yoffset
	{
		get { return _o.yoffset; }
		set { _o.yoffset = value; _o.PollBounds(); }
	}
	
	public float width
	{
		get { return _o.width; }
		set { _o.width = value; _o.PollBounds(); }
	}
	
	public float height
	{
		get { return _o.height; }
		set { _o.height = value; _o.PollBounds(); }
	}
	
	public static Rect FullScreenBounds()
	{
		return new Rect(0f, 0f, Facades<GUILayoutFacade>.Instance.ScreenWidth, 
								Facades<GUILayoutFacade>.Instance.ScreenHeight);
	}
}
