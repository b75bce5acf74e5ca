// Stand-in for UnityEngine.Input: keyboard, mouse and virtual-button state, set by the host through the Set* methods.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds the key and mouse state the host reports; NextFrame snapshots it at the start of each
	/// frame, so every query gives the same answer for the whole frame.
	/// </summary>
	public static class Input
	{
		// Unity's default input axes: negative keys, positive keys. The project's own input settings are not in the checkout;
		// "Jump" takes UpArrow and W (the keys the game reads as "up"), since Space is the game's attack key.
		static readonly Dictionary<string, (KeyCode[], KeyCode[])> axes = new Dictionary<string, (KeyCode[], KeyCode[])>
		{
			{ "Horizontal", (new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D }) },
			{ "Vertical", (new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W }) },
			{ "Jump", (new KeyCode[0], new[] { KeyCode.UpArrow, KeyCode.W }) },
			{ "Submit", (new KeyCode[0], new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space }) },
			{ "Cancel", (new KeyCode[0], new[] { KeyCode.Escape }) },
			{ "Fire1", (new KeyCode[0], new[] { KeyCode.LeftControl, KeyCode.Mouse0 }) }
		};
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		static HashSet<KeyCode> frameHeld = new HashSet<KeyCode>();
		static HashSet<KeyCode> frameDown = new HashSet<KeyCode>();
		static HashSet<KeyCode> frameUp = new HashSet<KeyCode>();
		static string typed = "";
		static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get; private set; }

		public static string inputString { get; private set; } = "";

		public static bool anyKey
		{
			get { return frameHeld.Count > 0; }
		}

		public static bool GetKey(KeyCode key)
		{
			return frameHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return frameDown.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return frameUp.Contains(KeyCode.Mouse0 + button);
		}

		public static float GetAxisRaw(string axisName)
		{
			(KeyCode[] negative, KeyCode[] positive) = Axis(axisName);
			return (Array.Exists(positive, GetKey) ? 1f : 0f) - (Array.Exists(negative, GetKey) ? 1f : 0f);
		}

		public static bool GetButton(string buttonName)
		{
			return Array.Exists(Axis(buttonName).Item2, GetKey);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return Array.Exists(Axis(buttonName).Item2, frameUp.Contains);
		}

		public static int touchCount
		{
			get { return touches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		static (KeyCode[], KeyCode[]) Axis(string name)
		{
			(KeyCode[], KeyCode[]) axis;
			if (!axes.TryGetValue(name, out axis))
			{
				throw new ArgumentException("Input Button " + name + " is not setup.");
			}
			return axis;
		}

		// Stand-in only: what the host reports; it shows in the next frame.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down ? held.Add(key) : held.Remove(key))
			{
				(down ? pressed : released).Add(key);
			}
		}

		public static void SetMouse(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0f);
		}

		public static void SetMouseButton(int button, bool down)
		{
			SetKey(KeyCode.Mouse0 + button, down);
		}

		public static void SetString(string text)
		{
			typed += text;
		}

		// The GUI events of this frame: a key press or release each, then the repaint.
		internal static List<Event> Events()
		{
			List<Event> events = new List<Event>();
			foreach (KeyCode k in frameDown)
			{
				events.Add(new Event { type = EventType.KeyDown, keyCode = k });
			}
			foreach (KeyCode k in frameUp)
			{
				events.Add(new Event { type = EventType.KeyUp, keyCode = k });
			}
			// Mouse buttons give no GUI event here, unlike Unity, which sends MouseDown and
			// MouseUp events to OnGUI.
			events.RemoveAll(e => e.keyCode >= KeyCode.Mouse0);
			events.Add(new Event());
			return events;
		}

		internal static void NextFrame()
		{
			frameDown = new HashSet<KeyCode>(pressed);
			frameUp = new HashSet<KeyCode>(released);
			frameHeld = new HashSet<KeyCode>(held);
			frameHeld.UnionWith(pressed);
			pressed.Clear();
			released.Clear();
			inputString = typed;
			typed = "";
		}

		internal static void Reset()
		{
			held.Clear();
			pressed.Clear();
			released.Clear();
			typed = "";
			touches.Clear();
			NextFrame();
			mousePosition = Vector3.zero;
		}
	}
}
