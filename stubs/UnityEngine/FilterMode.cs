// Stand-in for UnityEngine.FilterMode (engine enum).
namespace UnityEngine
{
	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}
}
