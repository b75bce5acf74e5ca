// Stand-in for UnityEngine.Renderer: keeps its materials and flags; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public bool useLightProbes;

		public Material material
		{
			get
			{
				if (sharedMaterial != null && sharedMaterial.owner != this)
				{
					Material instance = new Material(sharedMaterial);
					instance.name = sharedMaterial.name + " (Instance)";
					instance.owner = this;
					sharedMaterial = instance;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
			}
		}

		internal virtual Mesh boundsMesh
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Mesh mesh = boundsMesh;
				return (mesh != null ? mesh.bounds : new Bounds()).ToWorld(transform);
			}
		}

		/// <summary>
		/// True here when any corner of the world bounds lies in the view of a camera whose mask
		/// includes the layer; Unity reports whether any camera, shadows included, drew the
		/// renderer.
		/// </summary>
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy)
				{
					return false;
				}
				Bounds box = bounds;
				foreach (Camera camera in Camera.allCameras)
				{
					if ((camera.cullingMask & (1 << gameObject.layer)) == 0)
					{
						continue;
					}
					for (int corner = 0; corner < 8; corner++)
					{
						Vector3 p = new Vector3((corner & 1) == 0 ? box.min.x : box.max.x, (corner & 2) == 0 ? box.min.y : box.max.y, (corner & 4) == 0 ? box.min.z : box.max.z);
						Vector3 v = camera.WorldToViewportPoint(p);
						if (v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && v.z >= camera.nearClipPlane && v.z <= camera.farClipPlane)
						{
							return true;
						}
					}
				}
				return false;
			}
		}
	}
}
