/*
 * The four corner colours of a GUIObject, kept in its GUIEd_Object. A set pushes the change to the
 * element at once, as play mode polls the GUIEd_Object only while it animates.
 */
using UnityEngine;

public class GUIVertexColours
{
	private GUIEd_Object _o;

	public GUIVertexColours(GUIEd_Object o)
	{
		_o = o;
	}

	public Color topLeft
	{
		get { return _o.topLeft; }
		set
		{
			_o.topLeft = value;
			_o.PollVertexColors();
		}
	}

	public Color topRight
	{
		get { return _o.topRight; }
		set
		{
			_o.topRight = value;
			_o.PollVertexColors();
		}
	}

	public Color bottomLeft
	{
		get { return _o.bottomLeft; }
		set
		{
			_o.bottomLeft = value;
			_o.PollVertexColors();
		}
	}

	public Color bottomRight
	{
		get { return _o.bottomRight; }
		set
		{
			_o.bottomRight = value;
			_o.PollVertexColors();
		}
	}
}
