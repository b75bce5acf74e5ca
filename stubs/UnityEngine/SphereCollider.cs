// Stand-in for UnityEngine.SphereCollider (a sphere in the object's local space).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Bounds localBounds
		{
			get { return new Bounds(center, Vector3.one * (radius * 2f)); }
		}
	}
}
