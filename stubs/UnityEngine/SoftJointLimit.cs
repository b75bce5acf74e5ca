// Stand-in for UnityEngine.SoftJointLimit (engine value type).
namespace UnityEngine
{
	public struct SoftJointLimit
	{
	}
}
