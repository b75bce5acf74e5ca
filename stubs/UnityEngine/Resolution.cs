// Stand-in for UnityEngine.Resolution (engine value type).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
	}
}
