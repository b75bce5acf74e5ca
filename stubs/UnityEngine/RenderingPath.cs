// Stand-in for UnityEngine.RenderingPath (engine enum).
namespace UnityEngine
{
	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		Forward = 1
	}
}
