// Stand-in for UnityEngine.MeshRenderer (draws the MeshFilter's mesh; here nothing is drawn).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
