// Stand-in for UnityEngine.Time: game time advanced by the host one frame at a time.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		static double realNow;
		static float delta;
		internal static bool inFixedStep;

		public static float time
		{
			get { return (float)now; }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : delta; }
		}

		public static float fixedDeltaTime
		{
			get { return 0.02f; }
		}

		public static float timeScale { get; set; } = 1f;

		public static float realtimeSinceStartup
		{
			get { return (float)realNow; }
		}

		internal static int frameCount { get; private set; }

		internal static void Advance(double frameTime)
		{
			frameCount++;
			realNow += frameTime;
			delta = (float)(frameTime * timeScale);
			now += frameTime * timeScale;
		}

		// Due times are kept as doubles, so five 0.02 s frames do make 0.1 s.
		internal static bool Reached(double due)
		{
			return now >= due - 1e-6;
		}

		internal static void Reset()
		{
			now = realNow = 0;
			delta = 0f;
			frameCount = 0;
			timeScale = 1f;
			inFixedStep = false;
		}
	}
}
