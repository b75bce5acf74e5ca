using System.Reflection;
using DeepThought;
using UnityEngine;

namespace Tests.Game
{
	// Places a level as its scene would: the facades from a small tree, the loader, ground and walls, the controller prefab.
	static class Play
	{
		public static Neuron root;

		public static void Facades(bool flow)
		{
			TrackingFacade.StaticInitialise();
			NeuronFactoryStore.add<AudioFacade>("AudioFacade");
			NeuronFactoryStore.add<FlowFacade>("FlowFacade");
			NeuronFactoryStore.add<PlayerDataFacade>("PlayerDataFacade");
			NeuronFactoryStore.add<LevelDataFacade>("LevelDataFacade");
			NeuronFactoryStore.add<StatNeuron>("stat");
			Unregister<FlowFacade>();
			Unregister<PlayerDataFacade>();
			Unregister<LevelDataFacade>();
			root = Neuron.generate("<root><TrackingFacade name=\"trackingFacade\"><DebugTracker name=\"debug\"/></TrackingFacade><AudioFacade name=\"audioFacade\"/>" +
				(flow ? "<FlowFacade name=\"flowFacade\"><node name=\"Game\"><node name=\"Pause\" value=\"Pause\"/><node name=\"Results\" value=\"Results\"/></node><node name=\"Pause\"/><node name=\"Results\"/></FlowFacade>" : "") +
				"</root>");
			if (flow)
			{
				Facades<FlowFacade>.Instance.SetLocation("Game");
			}
		}

		// Facades<T> keeps one collection per T; emptying it is the reset a test needs for a facade the level must not find.
		public static void Unregister<T>() where T : class
		{
			((System.Collections.IList)typeof(Facades<T>).GetField("facades", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		}

		public static GameObject Box(string name, Vector3 center, Vector3 size, string layer = "Level")
		{
			GameObject g = new GameObject(name);
			g.layer = LayerMask.NameToLayer(layer);
			g.transform.position = center;
			g.AddComponent<BoxCollider>().size = size;
			return g;
		}

		// Level 3 (new) or 1 (classic): ground from x -20 to 20 with its top at y 0, walls at both ends.
		public static LevelController Level(int n, bool flow = false, bool quiet = true)
		{
			Facades(flow);
			Application.LoadLevel("level" + n);
			Host.Frame();
			LevelLoader loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
			loader.levelToLoad = n;
			loader._level = n == 1 ? ELevel.CLASSIC : ELevel.NEW;
			Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 10));
			Box("WallLeft", new Vector3(-20.5f, 5, 0), new Vector3(1, 12, 10));
			Box("WallRight", new Vector3(20.5f, 5, 0), new Vector3(1, 12, 10));
			LevelController level = ResourceLoader.Instantiate("LevelControllers/LevelController_" + n).GetComponent<LevelController>();
			if (quiet)
			{
				// No enemy waves or bandanas unless a test asks for them: its own spawns stay the only ones.
				Host.Frame();
				level.maxEnemySpawnInterval = level.minEnemySpawnInterval = 1e6f;
				level.transform.Find("ElementSpawner").gameObject.SetActive(false);
			}
			return level;
		}

		// Runs frames until the player has spawned and landed (its spin over and input unlocked).
		public static Character Player()
		{
			for (int i = 0; i < 500 && !(LevelController.Instance.player && !LevelController.Instance.player.controller.isLocked); i++)
			{
				Host.Frame();
			}
			return LevelController.Instance.player;
		}

		public static CharacterStateMachine.EState State(Character c)
		{
			return (CharacterStateMachine.EState)c.sm.currentStateId;
		}

		public static void Hold(KeyCode key, int frames)
		{
			Input.SetKey(key, true);
			Host.Frames(frames);
			Input.SetKey(key, false);
		}
	}
}
