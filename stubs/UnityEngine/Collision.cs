// Stand-in for UnityEngine.Collision (what a collision callback is told about the other object).
namespace UnityEngine
{
	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}
}
