// Stand-in for UnityEngine.MeshFilter: holds the mesh a renderer would draw.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			set
			{
				sharedMesh = value;
			}
		}
	}
}
