using UnityEngine;

public partial class GUIDragger
{
	/// <summary>
	/// How far the dragee can move inside its container: their screen size difference, never below 0.
	/// </summary>
	private void GetDragBounds(out Vector2 dragBounds)
	{
		Rect container = _container.screenBounds;
		Rect dragee = _dragee.screenBounds;
		dragBounds = new Vector2(Mathf.Max(0f, container.width - dragee.width), Mathf.Max(0f, container.height - dragee.height));
	}
}
