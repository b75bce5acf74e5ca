// Stand-in for UnityEngine.ParticleSystem: keeps its emission switch; no particles exist.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;

		public void Emit(int count)
		{
		}
	}
}
