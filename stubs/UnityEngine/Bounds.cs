// Stand-in for UnityEngine.Bounds (engine value type).
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Bounds, it has no public center, Contains or Encapsulate, and adds ToWorld,
	/// which boxes the eight transformed corners.
	/// </summary>
	public struct Bounds
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			_center = center;
			_extents = size * 0.5f;
		}

		public Vector3 extents { get { return _extents; } }
		public Vector3 size { get { return _extents * 2f; } }
		public Vector3 min { get { return _center - _extents; } }
		public Vector3 max { get { return _center + _extents; } }

		internal Bounds ToWorld(Transform transform)
		{
			Vector3 lo = transform.TransformPoint(min), hi = lo;
			for (int corner = 1; corner < 8; corner++)
			{
				Vector3 p = transform.TransformPoint(new Vector3((corner & 1) == 0 ? min.x : max.x, (corner & 2) == 0 ? min.y : max.y, (corner & 4) == 0 ? min.z : max.z));
				lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
				hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		public override string ToString()
		{
			return "Center: " + _center + ", Extents: " + _extents;
		}
	}
}
