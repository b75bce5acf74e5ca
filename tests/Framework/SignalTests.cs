/*
 * Tests signal components built from Fw prefabs. Signals run after a delay and reach receivers, a
 * spawn point and a tree event on a recorder. A trigger signals only for the Player layer.
 * SendEventsOnSignal builds its event sequence under the events node once and warns when its event
 * root is missing. An additive load signals when it is done, and a scene change keeps only objects
 * marked to survive loads. As in the resource tests, the resources root is swapped to Fw.Data and
 * restored in Dispose.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Framework
{
	public class SignalTests : IDisposable
	{
		readonly string resources;

		public SignalTests()
		{
			Host.Reset();
			resources = Host.ResourcesRoot;
			Fw.Bind();
			Host.ResourcesRoot = Fw.Data;
		}

		public void Dispose()
		{
			Host.ResourcesRoot = resources;
		}

		/// <summary>
		/// Counts scene objects whose names start with "Piece", the clones of the spawned prefab.
		/// </summary>
		static int Pieces()
		{
			return Array.FindAll((GameObject[])Object.FindSceneObjectsOfType(typeof(GameObject)), g => g.name.StartsWith("Piece")).Length;
		}

		[Fact]
		public void SignalsRunFromAwakeThroughReceiversToSpawnsAndTreeEvents()
		{
			Recorder target = (Recorder)Fw.Root("<recorder name=\"target\"/>").getChild("target");
			GameObject spawnPoint = new GameObject("SpawnHere");
			spawnPoint.transform.position = new Vector3(5, 1, 0);
			GameObject signals = (GameObject)Object.Instantiate(Resources.Load("Fw/Signals"));

			// Nothing has spawned after three frames. By the end there is exactly one piece, at
			// the SpawnHere position, and the recorder has a single hit with power 3.
			Host.Frames(3);
			int early = Pieces();
			Host.Frames(4);
			// Signalling Relay by hand still leaves only one piece and one hit in total.
			signals.transform.Find("Relay").gameObject.SendMessage("OnSignal");
			Host.Frame();

			Assert.Equal(0, early);
			Assert.Equal(1, Pieces());
			Assert.Equal(new Vector3(5, 1, 0), GameObject.Find("Piece(Clone)").transform.position);
			Assert.Equal(1, target.Count("hit"));
			Assert.Equal(3f, target.messages.Find(m => m.getName() == "hit").getNumber("power"));
		}

		[Fact]
		public void TriggerSignalsOnlyForItsLayerAndEventsAreBuiltOnce()
		{
			DeepThought.Neuron root = Fw.Root("<recorder name=\"target\"/>");
			GameObject zone = (GameObject)Object.Instantiate(Resources.Load("Fw/Zone"));
			GameObject enemy = new GameObject("Enemy");
			enemy.layer = LayerMask.NameToLayer("Enemy");
			GameObject player = new GameObject("Player");
			player.layer = LayerMask.NameToLayer("Player");
			GameObject events = new GameObject("OnHit");
			SendEventsOnSignal sender = events.AddComponent<SendEventsOnSignal>();
			sender.events = new[] { new GUIEd_Event { target = "/target", message = "hit", arguments = new GUIEd_EventArg[0] } };

			// OnTriggerEnter is sent with each collider. The Enemy-layer collider spawns nothing
			// and the Player-layer one spawns one piece.
			zone.SendMessage("OnTriggerEnter", enemy.AddComponent<BoxCollider>());
			int afterEnemy = Pieces();
			zone.SendMessage("OnTriggerEnter", player.AddComponent<BoxCollider>());
			// Two signals send two hits, but the events node gains only one child, a Sequence
			// named after the OnHit object. The sequence is built once and reused.
			events.SendMessage("OnSignal");
			events.SendMessage("OnSignal");

			Assert.Equal(0, afterEnemy);
			Assert.Equal(1, Pieces());
			Assert.Equal(2, ((Recorder)root.getChild("target")).Count("hit"));
			Assert.Equal(1, root.getChild("events").numChildren);
			Assert.IsType<Sequence>(root.getNeuron("events/OnHit"));
		}

		[Fact]
		public void EventsWithNoEventRootWarnAndSendNothing()
		{
			Fw.Root("<recorder name=\"target\"/>");
			GameObject events = new GameObject("OnHit");
			SendEventsOnSignal sender = events.AddComponent<SendEventsOnSignal>();
			// No node exists at "/missing", so the events have nowhere to be built.
			sender.eventRoot = "/missing";
			sender.events = new[] { new GUIEd_Event { target = "/target", message = "hit", arguments = new GUIEd_EventArg[0] } };

			// Both warnings are logged, and the second one names the GameObject.
			string log = Fw.Capture(() => events.SendMessage("OnSignal"));

			Assert.Contains("[warning] Could not find event root at : /missing", log);
			Assert.Contains("[warning] Could not call event OnHit", log);
		}

		[Fact]
		public void AdditiveLoadSignalsWhenDoneAndSceneChangerKeepsOnlyWhatSurvivesLoads()
		{
			GameObject keeper = new GameObject("Keeper");
			keeper.AddComponent<DontDestroyOnLoad>();
			GameObject scenes = (GameObject)Object.Instantiate(Resources.Load("Fw/Scenes"));

			// The load is not finished during the signal: there are no pieces right after it and
			// one after a frame.
			scenes.SendMessage("OnSignal");
			int before = Pieces();
			Host.Frame();
			int loaded = Pieces();
			// Within two frames of adding SceneChanger, "Main" is loaded. The keeper with
			// DontDestroyOnLoad survives, while the scenes object and the loaded piece are
			// destroyed.
			scenes.AddComponent<SceneChanger>();
			Host.Frames(2);

			Assert.Equal(0, before);
			Assert.Equal(1, loaded);
			Assert.Equal("Main", Application.loadedLevelName);
			Assert.True(keeper != null);
			Assert.True(scenes == null);
			Assert.Equal(0, Pieces());
		}
	}
}
