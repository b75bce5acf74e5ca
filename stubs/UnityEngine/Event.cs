// Stand-in for UnityEngine.Event: the GUI event that OnGUI handles; the frame loop sets `current`.
namespace UnityEngine
{
	public class Event
	{
		public EventType type = EventType.Repaint;
		public KeyCode keyCode;

		public static Event current { get; internal set; } = new Event();
	}
}
