// Stand-in for UnityEngine.AnimationPlayMode (engine enum).
namespace UnityEngine
{
	public enum AnimationPlayMode
	{
		Stop = 0
	}
}
