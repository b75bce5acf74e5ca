// Stand-in for UnityEngine.Random (engine random numbers).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _random = new System.Random();

		public static int seed
		{
			set { _random = new System.Random(value); }
		}

		public static float value
		{
			get { return (float)_random.NextDouble(); }
		}

		public static float Range(float min, float max)
		{
			// NextDouble stays below 1, so max is never returned, unlike Unity's inclusive float
			// Range.
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			return max > min ? _random.Next(min, max) : min;
		}

		public static float RandomRange(float min, float max)
		{
			return Range(min, max);
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)System.Math.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}
	}
}
