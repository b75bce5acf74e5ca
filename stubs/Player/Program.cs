// Stands in for the host's part of the engine: places the boot object as the first scene would, runs the frame loop
// and reads input lines from stdin (see README.md) until they end or "quit"; then the application quits.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program
{
	static void Main()
	{
		GameObject boot = (GameObject)Object.Instantiate(Resources.Load("DeepThought"));
		boot.name = "DeepThought";
		Host.Frame();
		for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
		{
			string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			Console.WriteLine("> " + line.Trim());
			switch (w.Length == 0 ? "" : w[0])
			{
				case "wait": Host.Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
				case "press": Input.SetKey(Key(w[1]), true); Host.Frame(); Input.SetKey(Key(w[1]), false); Host.Frame(); break;
				case "hold": Input.SetKey(Key(w[1]), true); Host.Frame(); break;
				case "release": Input.SetKey(Key(w[1]), false); Host.Frame(); break;
				case "mouse": Input.SetMouse(float.Parse(w[1]), float.Parse(w[2])); Host.Frame(); break;
				case "click": Input.SetMouseButton(0, true); Host.Frame(); Input.SetMouseButton(0, false); Host.Frame(); break;
				case "type": Input.SetString(line.Trim().Substring(5)); Host.Frame(); break;
				case "send": Send(w); break;
				case "draw": Draw(); break;
				case "": break;
				default: Console.WriteLine("? wait N | press/hold/release KEY | mouse X Y | click | type TEXT | send OBJECT METHOD [ARG] | draw | quit"); break;
			}
		}
		Application.Quit();
	}

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	// send OBJECT METHOD [ARG]: what the hosting page sends to a named object.
	static void Send(string[] w)
	{
		string[] m = w[2].Split(' ', 2);
		GameObject target = GameObject.Find(w[1]);
		if (target == null)
		{
			Console.WriteLine("no object " + w[1]);
			return;
		}
		if (m.Length > 1)
		{
			target.SendMessage(m[0], m[1]);
		}
		else
		{
			target.SendMessage(m[0]);
		}
		Host.Frame();
	}

	// What would be drawn: each active object with an enabled renderer, by path.
	static void Draw()
	{
		foreach (Renderer r in (Renderer[])Object.FindSceneObjectsOfType(typeof(Renderer)))
		{
			if (r.enabled)
			{
				string path = r.name;
				for (Transform t = r.transform.parent; t != null; t = t.parent)
				{
					path = t.name + "/" + path;
				}
				Console.WriteLine("draw " + path);
			}
		}
	}
}
