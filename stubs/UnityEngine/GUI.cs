// Stand-in for UnityEngine.GUI (immediate-mode drawing inside OnGUI; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		// Stand-in only: the textures drawn in the latest frame that drew any, in order.
		public static readonly List<(Rect position, Texture image)> drawn = new List<(Rect, Texture)>();
		static int drawnFrame = -1;

		public static void DrawTexture(Rect position, Texture image)
		{
			if (drawnFrame != Time.frameCount)
			{
				drawn.Clear();
				drawnFrame = Time.frameCount;
			}
			drawn.Add((position, image));
		}
	}
}
