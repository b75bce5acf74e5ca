// Stand-in for UnityEngine.Cursor (the mouse pointer image; nothing is shown).
namespace UnityEngine
{
	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
		}
	}
}
