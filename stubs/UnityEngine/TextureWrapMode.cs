// Stand-in for UnityEngine.TextureWrapMode (engine enum).
namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}
}
