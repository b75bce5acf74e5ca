/*
 * Boots the DeepThought prefab from Resources, drives the host frame by frame, and then checks the
 * facades, the log and the program's statics that the boot leaves behind. The constructor gives
 * each test its own PlayerPrefs file, resets the host and puts the boot statics back to their
 * starting values. It also captures console output in log, so tests can assert on logged lines.
 * Dispose undoes the static flags, the save key and the console redirection, then deletes the
 * prefs file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DeepThought;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Boot
{
	// The program's start: the DeepThought prefab from Assets/Resources, its root XML and screens, run frame by frame.
	public class BootTests : IDisposable
	{
		/// <summary>
		/// Field initialisers run before the constructor body, so this holds the path from before
		/// the constructor replaced it, and Dispose puts it back.
		/// </summary>
		readonly string defaultPrefs = PlayerPrefs.filePath;
		readonly StringWriter log = new StringWriter();
		readonly TextWriter stdout = Console.Out;
		/// <summary>
		/// Saved so Dispose can restore whatever value the key had when this test began.
		/// </summary>
		readonly string titleSaveKey = SaveDataFacade.TITLE_SAVE_KEY;

		public BootTests()
		{
			// xUnit makes a new instance for every test, so each test saves to and loads from a
			// file no other test has touched.
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "boot-tests-" + Guid.NewGuid() + ".json");
			Host.Reset();
			// These are static fields of the program's types, which keep their values across test
			// instances in one process, so they are reset here; otherwise a second boot would
			// start with IsLoadFinished already true.
			SetStatic(typeof(DeepThoughtBehaviour), "_isLoadFinished", false);
			SetStatic(typeof(DeepThoughtBehaviour), "_disableSaveOnExit", false);
			SetStatic(typeof(DeepThoughtBehaviour), "assetsLoaded", 0);
			SetStatic(typeof(DeepThoughtBehaviour), "totalAssetsToLoad", 0);
			SetStatic(typeof(LoadingBarGUITexture), "shownAlready", false);
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
			Console.SetOut(log);
		}

		public void Dispose()
		{
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
			// A boot turns local server emulation on (asserted in the first test), so it is turned
			// off again for the test classes that follow.
			LEGOIDFacade.EMULATE_SERVER_LOCALLY = false;
			SaveDataFacade.TITLE_SAVE_KEY = titleSaveKey;
			Console.SetOut(stdout);
			File.Delete(PlayerPrefs.filePath);
			PlayerPrefs.filePath = defaultPrefs;
		}

		/// <summary>
		/// GetField returns null for a wrong name, so a misspelled field fails here with a
		/// NullReferenceException.
		/// </summary>
		static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		}

		/// <summary>
		/// Returns the component on the loaded prefab asset itself, so tests that edit it change
		/// the template for every later Instantiate.
		/// </summary>
		static DeepThoughtBehaviour Prefab()
		{
			return ((GameObject)Resources.Load("DeepThought")).GetComponent<DeepThoughtBehaviour>();
		}

		static DeepThoughtBehaviour Boot()
		{
			DeepThoughtBehaviour boot = ((GameObject)Object.Instantiate(Prefab().gameObject)).GetComponent<DeepThoughtBehaviour>();
			// Sixty frames is the budget the tests give the load to finish.
			Host.Frames(60);
			return boot;
		}

		/// <summary>
		/// Counts OnSignal calls, which the load-complete signal reaches by method name on the
		/// receiver's game object.
		/// </summary>
		class Listener : MonoBehaviour
		{
			public int signals;

			void OnSignal()
			{
				signals++;
			}
		}

		[Fact]
		public void BootShowsTheFirstScreenOfTheFlow()
		{
			Listener listener = new GameObject("listener").AddComponent<Listener>();
			// Set on the prefab before instantiating, so the copy carries the receiver.
			Prefab().onDeepThoughtLoadComplete.receivers = new[] { new ReceiverItem { receiver = listener.gameObject } };
			DeepThoughtBehaviour boot = ((GameObject)Object.Instantiate(Prefab().gameObject)).GetComponent<DeepThoughtBehaviour>();
			float progress = 0f;
			// Steps frames one at a time so that every frame can check LoadProgress never goes
			// down.
			for (int i = 0; i < 60; i++)
			{
				Host.Frame();
				Assert.True(DeepThoughtBehaviour.LoadProgress >= progress);
				progress = DeepThoughtBehaviour.LoadProgress;
			}

			Assert.True(DeepThoughtBehaviour.IsLoadFinished);
			Assert.Equal(1f, DeepThoughtBehaviour.LoadProgress);
			// Reads the loading bar's private last progress by reflection and compares it to three
			// decimal places.
			Assert.Equal(1f, (float)typeof(LoadingBarGUITexture).GetField("_lastProgress", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<LoadingBarGUITexture>()), 3);
			Assert.Equal(1, listener.signals);
			Assert.Same(boot.RootNeuron, Facades<DeepThoughtRoot>.Instance);
			Assert.Equal("Intro", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.True(Facades<GUILayoutFacade>.Instance.GetDock("Intro").active);
			Assert.False(Facades<GUILayoutFacade>.Instance.GetDock("LevelSelect").active);
			Assert.True(GameObject.Find("Intro(Clone)/playBtn/image anchor/image").renderer.enabled);
			Assert.Equal("PLAY", Facades<LocalisationFacade>.Instance.GetString("Intro.play"));
			Assert.Equal("Level 3", Facades<LevelDataFacade>.Instance.GetLevelName(3));
			Assert.True(LEGOIDFacade.EMULATE_SERVER_LOCALLY);
			// The double space comes from the empty location before the first change.
			Assert.Contains("Flow Location Has Changed From  to Intro", log.ToString());
			Assert.DoesNotContain("[error]", log.ToString());

			// Pressing Return on the Intro screen moves the flow to LevelSelect on the next frame.
			Input.SetKey(KeyCode.Return, true);
			Host.Frame();
			Assert.Equal("LevelSelect", Facades<FlowFacade>.Instance.CurrentLocation);
		}

		[Fact]
		public void BootHoldsUntilLocalisationIsIn()
		{
			string root = Prefab().rootXml.text;
			// Cuts out the first <xml ...>...</xml> element, where 6 is the length of "</xml>":
			// with "<xml " at 10 and "</xml>" at 40, it removes 40 + 6 - 10 = 36 characters,
			// indices 10 to 45.
			typeof(TextAsset).GetProperty("text").SetValue(Prefab().rootXml, root.Remove(root.IndexOf("<xml "), root.IndexOf("</xml>") + 6 - root.IndexOf("<xml ")));
			Assert.NotNull(Boot().RootNeuron);
			// Without that element the root is built, but the load pauses and never shows a
			// screen.
			Assert.True(DeepThoughtBehaviour.HAS_PAUSED);
			Assert.False(DeepThoughtBehaviour.IsLoadFinished);
			Assert.Null(Object.FindObjectOfType<GUIEd_Screen>());
		}

		[Fact]
		public void ASecondBootObjectIsDestroyed()
		{
			DeepThoughtBehaviour boot = Boot();
			// The first boot object survives the level change, and the copy made after it is gone
			// one frame later.
			Application.LoadLevel("Blank");
			Host.Frame();
			GameObject copy = (GameObject)Object.Instantiate(Prefab().gameObject);
			Host.Frame();

			// UnityEngine.Object overloads ==, so a destroyed object compares equal to null even
			// though the reference itself is not null; Assert.Null would not see this.
			Assert.True(copy == null);
			Assert.True(boot != null);
			Assert.Single(Object.FindSceneObjectsOfType(typeof(DeepThoughtBehaviour)));
			Assert.True(Facades<GUILayoutFacade>.Instance.GetDock("Intro").active);
		}

		[Fact]
		public void AnUntrustedPageAddressStopsTheBoot()
		{
			GameObject other = new GameObject("scene object");
			// With this one-entry domain list, the boot logs ILLEGAL DOMAIN, removes other scene
			// objects and builds no root.
			Prefab().trustedDomains = new[] { "example.com" };
			DeepThoughtBehaviour boot = Boot();

			Assert.Contains("ILLEGAL DOMAIN", log.ToString());
			Assert.True(other == null);
			Assert.Null(boot.RootNeuron);
			Assert.False(DeepThoughtBehaviour.IsLoadFinished);
		}

		[Fact]
		public void QuitSavesAndTheNextStartLoadsIt()
		{
			Boot();
			Facades<PlayerDataFacade>.Instance.getNeuron("playerStats/worlds/world1/cumulativeKills").Number = 7;
			Application.Quit();
			Assert.Contains("TRACKING: END SESSION", log.ToString());

			// The prefs file path is unchanged by Reset, so this second boot reads what the quit
			// saved.
			Host.Reset();
			Boot();
			Assert.Equal(7f, Facades<PlayerDataFacade>.Instance.getNumber("playerStats/worlds/world1/cumulativeKills"));

			Facades<PlayerDataFacade>.Instance.getNeuron("playerStats/worlds/world1/cumulativeKills").Number = 9;
			// Sets the flag that makes the following Quit skip saving, so 9 is lost and the saved
			// 7 comes back.
			DeepThoughtBehaviour.DebugQuitWithoutSaving();
			Application.Quit();
			Host.Reset();
			Boot();
			Assert.Equal(7f, Facades<PlayerDataFacade>.Instance.getNumber("playerStats/worlds/world1/cumulativeKills"));
		}

		[Fact]
		public void CreateUplinkAddsTheInspectorLink()
		{
			// Port 0 lets the OS pick a free port, which is read back and given to the prefab.
			TcpListener inspector = new TcpListener(IPAddress.Loopback, 0);
			inspector.Start();
			Prefab().createUplink = true;
			Prefab().uplinkPort = ((IPEndPoint)inspector.LocalEndpoint).Port;
			DeepThoughtBehaviour boot = Boot();

			Assert.IsType<DtUplink.UplinkFacade>(boot.RootNeuron.tryGetChild("uplinkFacade"));
			// Blocks until the booted uplink connects; ReadToEnd returns only when the uplink
			// closes the stream.
			using (TcpClient link = inspector.AcceptTcpClient())
			{
				Assert.StartsWith("<root", new StreamReader(link.GetStream()).ReadToEnd());
			}
			inspector.Stop();
		}
	}
}
