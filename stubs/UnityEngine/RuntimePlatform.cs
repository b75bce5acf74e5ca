// Stand-in for UnityEngine.RuntimePlatform: the platforms the scripts test for, and this one.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}
}
