// Stand-in for UnityEngine.WrapMode (engine enum).
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		ClampForever = 8
	}
}
