// Stand-in for UnityEngine.ParticleSystem: keeps its emission switch and counts the particles emitted; nothing is drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;

		public int particleCount { get; private set; }

		public void Emit(int count)
		{
			particleCount += count;
		}
	}
}
