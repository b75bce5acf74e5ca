// Stand-in for UnityEngine.EventType (engine enum).
namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7
	}
}
