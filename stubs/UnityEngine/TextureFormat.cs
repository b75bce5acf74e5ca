// Stand-in for UnityEngine.TextureFormat (engine enum).
namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}
}
