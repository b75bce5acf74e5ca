// Stand-in for UnityEngine.SleepTimeout (engine constants).
namespace UnityEngine
{
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
