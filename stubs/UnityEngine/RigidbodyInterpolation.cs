// Stand-in for UnityEngine.RigidbodyInterpolation (engine enum).
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None,
		Interpolate
	}
}
