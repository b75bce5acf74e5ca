// Stand-in for UnityEngine.MeshFilter: holds the mesh a renderer would draw.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
				{
					sharedMesh = new Mesh();
					sharedMesh.owner = this;
				}
				else if (sharedMesh.owner != this)
				{
					sharedMesh = new Mesh(sharedMesh);
					sharedMesh.owner = this;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
			}
		}
	}
}
