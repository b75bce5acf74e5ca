// Stand-in for UnityEngine.AnimationClip: a named clip with a length in seconds (a placeholder clip, with no data, lasts one second).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
	}
}
