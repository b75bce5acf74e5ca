// Stand-in for UnityEngine.CursorMode (engine enum).
namespace UnityEngine
{
	public enum CursorMode
	{
		Auto
	}
}
