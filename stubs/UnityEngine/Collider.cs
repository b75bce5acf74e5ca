// Stand-in for UnityEngine.Collider: keeps its settings; its world bounds come from its shape and transform.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		private PhysicMaterial _material;

		public PhysicMaterial material
		{
			get
			{
				if (_material == null)
				{
					_material = new PhysicMaterial();
				}
				return _material;
			}
			set
			{
				_material = value;
			}
		}

		internal virtual Bounds localBounds
		{
			get { return new Bounds(); }
		}

		public Bounds bounds
		{
			get { return localBounds.ToWorld(transform); }
		}
	}
}
