// Stand-in for UnityEngine.ForceMode (engine enum).
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		VelocityChange = 2
	}
}
