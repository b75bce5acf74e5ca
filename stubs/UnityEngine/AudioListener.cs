// Stand-in for UnityEngine.AudioListener (the ears of the scene).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
	}
}
