// Stand-in only (no Unity counterpart): the host's side of the engine - reset, the frame loop and where Assets/Resources is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Runs one fixed-length frame at a time in Unity's order: fixed steps and physics, Update,
	/// coroutines and invokes, LateUpdate, OnGUI, end-of-frame coroutines, then delayed destroys.
	/// </summary>
	public static class Host
	{
		/// <summary>
		/// Every frame advances game time by exactly this many seconds, unlike Unity, where a
		/// frame's deltaTime follows the real time the frame took.
		/// </summary>
		public const double FrameTime = 0.02;
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static readonly List<(Object target, double time)> destroys = new List<(Object, double)>();
		internal static int endOfFrames;
		static float fixedTime;
		static string resourcesRoot;

		public static string ResourcesRoot
		{
			get { return resourcesRoot ?? (resourcesRoot = FindResources(AppContext.BaseDirectory) ?? FindResources(Directory.GetCurrentDirectory())); }
			set
			{
				resourcesRoot = value;
				Resources.ClearCache();
			}
		}

		static string FindResources(string dir)
		{
			for (; dir != null; dir = Path.GetDirectoryName(dir))
			{
				string candidate = Path.Combine(dir, "Assets", "Resources");
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
			}
			return null;
		}

		public static void Reset()
		{
			foreach (GameObject g in GameObject.scene.ToArray())
			{
				g.DestroyNow();
			}
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			fixedTime = 0f;
			Time.Reset();
			Physics.Reset();
			Input.Reset();
			Application.Reset();
			PlayerPrefs.Reset();
			Resources.ClearCache();
			Random.seed = 0;
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		public static void Frame()
		{
			Time.Advance(FrameTime);
			Input.NextFrame();
			Application.FinishLoads();
			RunStarts();
			for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime * 0.999f; fixedTime -= Time.fixedDeltaTime)
			{
				Time.inFixedStep = true;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			Broadcast("Update");
			Animation.Advance(Time.deltaTime);
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Resume(false);
			}
			foreach ((MonoBehaviour owner, string method, double time) invoke in invokes.ToArray())
			{
				if (Time.Reached(invoke.time) && invokes.Remove(invoke) && invoke.owner && !invoke.owner.Receive(invoke.method, MonoBehaviour.NoArgument))
				{
					Debug.LogError("Trying to Invoke method: " + invoke.owner.GetType().Name + "." + invoke.method + " couldn't be called.");
				}
			}
			Broadcast("LateUpdate");
			// OnGUI gets no Layout events here, unlike Unity, which sends a Layout pass before the
			// other GUI events.
			foreach (Event e in Input.Events())
			{
				Event.current = e;
				Broadcast("OnGUI");
			}
			endOfFrames++;
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Resume(true);
			}
			foreach ((Object target, double time) destroy in destroys.ToArray())
			{
				if (Time.Reached(destroy.time) && destroys.Remove(destroy))
				{
					destroy.target.DestroyNow();
				}
			}
		}

		// Start runs once, before the first Update, also for behaviours added by another Start.
		static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour b in Behaviours())
				{
					if (!b.started && b.awoken)
					{
						b.started = any = true;
						System.Collections.IEnumerator routine = b.Call("Start") as System.Collections.IEnumerator;
						if (routine != null)
						{
							b.StartCoroutine(routine);
						}
					}
				}
			}
		}

		static void Broadcast(string methodName)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started)
				{
					b.Call(methodName);
				}
			}
		}

		// Enabled, living behaviours on active scene objects, the latest made first, checked again as each one's turn comes.
		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject g in Enumerable.Reverse(GameObject.scene.ToArray()))
			{
				foreach (Component c in Enumerable.Reverse(g.components.ToArray()))
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.destroyed && b.enabled && g.activeInHierarchy)
					{
						yield return b;
					}
				}
			}
		}
	}
}
