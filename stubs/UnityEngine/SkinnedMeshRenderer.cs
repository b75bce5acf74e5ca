// Stand-in for UnityEngine.SkinnedMeshRenderer (draws a skinned mesh; here nothing is drawn).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		internal override Mesh boundsMesh
		{
			get { return sharedMesh; }
		}
	}
}
