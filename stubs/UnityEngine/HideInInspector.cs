// Stand-in for UnityEngine.HideInInspector (an editor hint; nothing here reads it).
namespace UnityEngine
{
	public sealed class HideInInspector : System.Attribute
	{
	}
}
