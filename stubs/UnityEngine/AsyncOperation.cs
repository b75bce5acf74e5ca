// Stand-in for UnityEngine.AsyncOperation: a background operation (a level load) that a coroutine can wait for.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
