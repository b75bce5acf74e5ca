// Stand-in for UnityEngine.Touch (one finger on the screen, as Input hands it out).
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}
}
