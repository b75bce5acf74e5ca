// Stand-in for UnityEngine.PhysicMaterial (surface friction and bounce settings).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float bounciness;
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public PhysicMaterialCombine frictionCombine;
		public PhysicMaterialCombine bounceCombine;
	}
}
