// Stand-in for UnityEngine.YieldInstruction: base of what a coroutine yields to wait.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
