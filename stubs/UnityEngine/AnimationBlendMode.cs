// Stand-in for UnityEngine.AnimationBlendMode (engine enum).
namespace UnityEngine
{
	public enum AnimationBlendMode
	{
		Blend = 0
	}
}
