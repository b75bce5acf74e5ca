// Stand-in for UnityEngine.ExecuteInEditMode (an editor hint; nothing here reads it).
namespace UnityEngine
{
	public sealed class ExecuteInEditMode : System.Attribute
	{
	}
}
