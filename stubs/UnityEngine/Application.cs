// Stand-in for UnityEngine.Application: a standalone player (not the editor, not a web player); calls to the hosting page are printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		static readonly List<(AsyncOperation operation, string level, bool additive)> loads = new List<(AsyncOperation, string, bool)>();

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying { get; set; } = true;

		public static bool isWebPlayer
		{
			get { return false; }
		}

		/// <summary>
		/// A fixed value, as is internetReachability below, where Unity reports the platform and
		/// network actually in use.
		/// </summary>
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static string dataPath
		{
			get { return Host.ResourcesRoot == null ? AppContext.BaseDirectory : Path.GetDirectoryName(Host.ResourcesRoot); }
		}

		public static string absoluteURL
		{
			get { return "file://" + dataPath + "/"; }
		}

		public static string srcValue
		{
			get { return ""; }
		}

		public static bool runInBackground { get; set; }

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static string loadedLevelName { get; private set; } = "";

		public static void LoadLevel(string name)
		{
			LoadLevelAsync(name);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Load(levelName, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Load(levelName, true);
		}

		static AsyncOperation Load(string levelName, bool additive)
		{
			AsyncOperation operation = new AsyncOperation();
			loads.Add((operation, levelName, additive));
			return operation;
		}

		// Scenes are not written: a load unloads what DontDestroyOnLoad does not keep and leaves the scene empty.
		internal static void FinishLoads()
		{
			foreach ((AsyncOperation operation, string level, bool additive) in loads.ToArray())
			{
				loads.RemoveAt(0);
				if (!additive)
				{
					foreach (GameObject g in GameObject.scene.ToArray())
					{
						if (g.transform.parent == null && !g.keepOnLoad)
						{
							g.DestroyNow();
						}
					}
					loadedLevelName = level;
				}
				operation.isDone = true;
			}
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			string[] values = Array.ConvertAll(args, a => a is bool ? a.ToString().ToLowerInvariant()
				: a is IConvertible && !(a is string) ? Convert.ToString(a, CultureInfo.InvariantCulture) : JsonSerializer.Serialize(a == null ? null : a.ToString()));
			Console.WriteLine("[page] " + functionName + "(" + string.Join(", ", values) + ")");
		}

		public static void ExternalEval(string script)
		{
			Console.WriteLine("[page] " + script);
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("[open] " + url);
		}

		public static void Quit()
		{
			// Only sends OnApplicationQuit to awoken behaviours and saves PlayerPrefs; the process
			// is not ended here and the call returns, unlike Unity's player, which exits.
			foreach (GameObject g in GameObject.scene.ToArray())
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.awoken)
					{
						b.Call("OnApplicationQuit");
					}
				}
			}
			PlayerPrefs.Save();
		}

		internal static void Reset()
		{
			loads.Clear();
			loadedLevelName = "";
			isPlaying = true;
		}
	}
}
