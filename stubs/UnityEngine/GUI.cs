// Stand-in for UnityEngine.GUI (immediate-mode drawing inside OnGUI; nothing is drawn).
namespace UnityEngine
{
	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}
}
