// Stand-in for UnityEngine.PhysicMaterialCombine (engine enum).
namespace UnityEngine
{
	public enum PhysicMaterialCombine
	{
		Average = 0,
		Minimum = 2,
		Maximum = 3
	}
}
