// Stand-in for UnityEngine.TrailRenderer (a trail behind a moving object; here nothing is drawn).
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
	}
}
