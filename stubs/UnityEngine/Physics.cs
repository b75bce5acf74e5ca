// Stand-in for UnityEngine.Physics: the physics step that the frame loop's FixedUpdate calls.
namespace UnityEngine
{
	public static class Physics
	{
		// Called by the frame loop on every fixed step; bodies and overlap callbacks come with a later issue.
		internal static void Step(float dt)
		{
		}
	}
}
