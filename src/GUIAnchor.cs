/*
 * Exposes a GUIEd_Object's anchoring settings through the IGUIAnchor interface by reading and
 * writing straight through to the wrapped object, so this adapter holds no copy and every change
 * lands on that object at once.
 */
using UnityEngine;

public class GUIAnchor : IGUIAnchor
{
	///
	/// Members
	///
	
	private GUIEd_Object	_o;
	
	public enum LockAspect
	{
		None,
		Horizontal,
		Vertical
	}
	
	///
	/// Constructors
	///
	public GUIAnchor( GUIEd_Object o )
	{
		_o = o;
	}
	
	///
	/// Interface Properties
	///
	public new bool left
	{
		get { return _o.left; }
		set { _o.left = value; }
	}

	public new bool top
	{
		get { return _o.top; }
		set { _o.top = value; }
	}

	public new bool right
	{
		get { return _o.right; }
		set { _o.right = value; }
	}

	public new bool bottom
	{
		get { return _o.bottom; }
		set { _o.bottom = value; }
	}
	
	public new bool horizontal
	{
		// Reads true only when both left and right are anchored; setting assigns the same value to
		// both sides, and vertical below does the same for top and bottom.
		get { return _o.left && _o.right; }
		set { _o.left = _o.right = value; }
	}
	
	public new bool vertical
	{
		get { return _o.top && _o.bottom; }
		set { _o.top = _o.bottom = value; }
	}		
	
	public new float lockratio
	{
		get { return _o.lockratio; }
		set { _o.lockratio = value; }
	}

	public new LockAspect lockaspect
	{
		get { return _o.lockaspect; }
		set { _o.lockaspect = value; }
	}			
	
	public new AnchorMode anchorModeH
	{
		get { return _o.anchorModeH; }
		set { _o.anchorModeH = value; }
	}
	
	public new AnchorMode anchorModeV
	{
		get { return _o.anchorModeV; }
		set { _o.anchorModeV = value; }
	}			
}
