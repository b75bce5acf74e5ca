using System;
using System.IO;
using System.Reflection;
using DeepThought;
using UnityEngine;

namespace Tests.Game
{
	// Places a level as its scene would: the facades from a small tree, the loader, ground and walls, the controller prefab.
	static class Play
	{
		public static Neuron root;

		const string Worlds = "<node name=\"world\"><node name=\"cumulativeKills\" value=\"0\"/><node name=\"cumulativePickups\" value=\"0\"/><node name=\"cumulativeTimePlayed\" value=\"0\"/><node name=\"bestStreak\" value=\"0\"/></node>";
		const string Medals = "<node name=\"Bronze\" value=\"10\"/><node name=\"Silver\" value=\"20\"/><node name=\"Gold\" value=\"30\"/>";

		// With data: the player's data (xp 100 for level 2, then 150 more) and the medal table for levels 1 and 3, both initialised.
		public static void Facades(bool flow, bool data = false)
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
			Unregister<GUILayoutFacade>();
			root = Neuron.generate("<root><TrackingFacade name=\"trackingFacade\"><DebugTracker name=\"debug\"/></TrackingFacade><AudioFacade name=\"audioFacade\"/>" +
				(flow ? "<FlowFacade name=\"flowFacade\"><node name=\"Game\"><node name=\"Pause\" value=\"Pause\"/><node name=\"Results\" value=\"Results\"/></node><node name=\"Pause\"/><node name=\"Results\"/></FlowFacade>" : "") +
				(data ? "<PlayerDataFacade name=\"playerData\">" +
				"<node name=\"playerStats\"><node name=\"totalxp\" value=\"0\"/><node name=\"worlds\">" + Worlds + Worlds + Worlds + "</node></node>" +
				"<node name=\"upgrades\"><stat name=\"damage\" value=\"1\"/><stat name=\"lives\" value=\"0\"/><stat name=\"speed\" value=\"0\"/></node>" +
				"<node name=\"xpPerLevel\"><node name=\"start\" value=\"100\"/><node name=\"increment\" value=\"50\"/></node>" +
				"<node name=\"localSettings\"><stat name=\"music\" value=\"true\"/><stat name=\"sfx\" value=\"true\"/></node></PlayerDataFacade>" +
				"<LevelDataFacade name=\"levelData\"><node name=\"levels\"><node name=\"level1\">" + Medals + "</node><node name=\"level3\">" + Medals + "</node></node></LevelDataFacade>" : "") +
				"</root>");
			if (data)
			{
				root.getChild("playerData").message(Extensions.CreateMessage(Neuron.INITIALISE_STRING));
				root.getChild("levelData").message(Extensions.CreateMessage(Neuron.INITIALISE_STRING));
			}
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
		public static LevelController Level(int n, bool flow = false, bool quiet = true, bool data = false)
		{
			Facades(flow, data);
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

		public static StringWriter log;
		static TextWriter stdout;
		static string prefs;

		// The program as a player starts it: booted from the DeepThought prefab, LevelSelect's play button, Loading;
		// once the level's scene is in, its ground, walls and controller are placed as the scene holds them. End() undoes it.
		public static LevelController Booted(int n)
		{
			prefs = PlayerPrefs.filePath;
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid() + ".json");
			Host.Reset();
			Time.timeScale = 1f;
			stdout = Console.Out;
			Console.SetOut(log = new StringWriter());
			Tests.Facades.FacadeTree.Boot();
			Hold(KeyCode.Return, 1);
			Click("playBtn" + (n == 1 ? 1 : 2), "LevelSelect");
			// The stand-in's scenes are empty: once the load is asked for, the scene's objects are placed to come with it
			// (the next frame finishes the load, starts them and follows Complete to the Game screen).
			System.Collections.IList loads = (System.Collections.IList)typeof(Application).GetField("loads", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			for (int i = 0; i < 200 && loads.Count == 0; i++)
			{
				Host.Frame();
			}
			GameObject[] scene = { Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 10)), Box("WallLeft", new Vector3(-20.5f, 5, 0), new Vector3(1, 12, 10)),
				Box("WallRight", new Vector3(20.5f, 5, 0), new Vector3(1, 12, 10)), ResourceLoader.Instantiate("LevelControllers/LevelController_" + n) };
			Array.ForEach(scene, UnityEngine.Object.DontDestroyOnLoad);
			return scene[3].GetComponent<LevelController>();
		}

		public static void End()
		{
			Console.SetOut(stdout);
			File.Delete(PlayerPrefs.filePath);
			PlayerPrefs.filePath = prefs;
		}

		// Moves the mouse onto the object, then presses and releases the left button.
		public static void Click(string path, string screen)
		{
			Rect b = GUIObject.Find(path, screen).screenBounds;
			Input.SetMouse(b.center.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - b.center.y);
			Host.Frame();
			Input.SetMouseButton(0, true);
			Host.Frame();
			Input.SetMouseButton(0, false);
			Host.Frame();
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
