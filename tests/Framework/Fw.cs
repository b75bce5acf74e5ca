/*
 * Shared helpers for the framework tests. They cover finding the test data folder, filling the tag
 * table the way the boot binder does, building and initialising a root with tick lists, running
 * frames, booting a full DeepThought object, and capturing console output. Recorder is registered
 * under the recorder tag so test XML can place nodes that log what reaches them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DeepThought;
using UnityEngine;

namespace Tests.Framework
{
	// A tree node that keeps the messages and changes that reach it.
	public class Recorder : NeuronEx
	{
		public List<Neuron> messages = new List<Neuron>();
		public List<string> changes = new List<string>();

		public Recorder(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
		}

		public override void onMessage(Neuron messageItem, Neuron resultItem)
		{
			// The message is recorded before the base call, so it is counted even though normal
			// handling continues.
			messages.Add(messageItem);
			base.onMessage(messageItem, resultItem);
		}

		public override bool onChange(string changePath)
		{
			changes.Add(changePath);
			return base.onChange(changePath);
		}

		public int Count(string name)
		{
			return messages.FindAll(m => m.getName() == name).Count;
		}
	}

	static class Fw
	{
		/// <summary>
		/// Found by walking up from the base directory until a tests/Framework/Data folder exists;
		/// it is null if none is found.
		/// </summary>
		public static readonly string Data = FindData(AppContext.BaseDirectory);

		static string FindData(string dir)
		{
			for (; dir != null; dir = Path.GetDirectoryName(dir))
			{
				string candidate = Path.Combine(dir, "tests", "Framework", "Data");
				if (Directory.Exists(candidate))
					return candidate;
			}
			return null;
		}

		// The tag table as the boot object's binder fills it, plus the test's recorder.
		public static void Bind()
		{
			GameObject binder = new GameObject("Binder");
			binder.AddComponent<PelrenorApplicationBinder>();
			// The binder's BindApplicationNeurons is run by message, and the object is destroyed
			// straight after. The recorder tag is added afterwards on top of the binder's table.
			binder.SendMessage("BindApplicationNeurons");
			UnityEngine.Object.DestroyImmediate(binder);
			NeuronFactoryStore.add<Recorder>("recorder");
		}

		// A root with tick lists around the given XML, initialised as the boot does it.
		public static DeepThoughtRoot Root(string inner)
		{
			DeepThoughtRoot root = (DeepThoughtRoot)Neuron.generate("<root><node name=\"tick\"/><node name=\"lateTick\"/><node name=\"events\"/>" + inner + "</root>");
			root.Initialise(null);
			return root;
		}

		public static void Run(DeepThoughtRoot root, int frames)
		{
			// Each frame advances the host, then runs Update and LateUpdate, so tick relays fire
			// before lateTick relays.
			for (int i = 0; i < frames; i++)
			{
				Host.Frame();
				root.Update();
				root.LateUpdate();
			}
		}

		// The boot object as a scene places it, with Resources read from the test data.
		public static DeepThoughtBehaviour Boot(bool createUplink, int port)
		{
			Host.ResourcesRoot = Data;
			GameObject boot = new GameObject("DeepThought");
			boot.AddComponent<PelrenorApplicationBinder>();
			DeepThoughtBehaviour behaviour = boot.AddComponent<DeepThoughtBehaviour>();
			behaviour.rootXml = Resources.Load<TextAsset>("Fw/Root");
			// Empty prefab arrays keep the boot from instantiating anything, so only the root XML
			// is built.
			behaviour.preInitialisationPrefabs = behaviour.delayedInitialisationPrefabs = behaviour.launchPrefabs = behaviour.launchPrefabs_Web = new GameObject[0];
			behaviour.createUplink = createUplink;
			behaviour.uplinkPort = port;
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
			NeuronFactoryStore.add<Recorder>("recorder");
			// Five frames let the boot component finish initialising before the test looks at the
			// tree.
			Host.Frames(5);
			return behaviour;
		}

		public static string Capture(Action action)
		{
			StringWriter output = new StringWriter();
			TextWriter old = Console.Out;
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				// Restored in finally, so a throwing action does not leave the console redirected
				// for later tests.
				Console.SetOut(old);
			}
			return output.ToString();
		}
	}
}
