// Stand-in for UnityEngine.PlayMode (engine enum).
namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}
}
