// Stand-in for UnityEngine.AudioReverbZone (a reverb area; nothing is heard).
namespace UnityEngine
{
	public class AudioReverbZone : Behaviour
	{
	}
}
