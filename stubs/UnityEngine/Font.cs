// Stand-in for UnityEngine.Font (a font asset; only ever a blank placeholder here).
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
