// Stand-in for UnityEngine.Screen (the player window); the host may resize it with SetResolution.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 600;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }

		public static Resolution[] resolutions
		{
			get { return new Resolution[] { new Resolution { width = 960, height = 600 }, new Resolution { width = 1920, height = 1080 } }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
