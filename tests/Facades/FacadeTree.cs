/*
 * Builds facade trees for tests, or boots the whole program, and holds XML fragments for the
 * facades and a recording Probe. Build runs the binder's BindApplicationNeurons by message so the
 * facade tags map to their classes, registers probe, generates the tree under a root tag and
 * initialises it. Boot resets the boot statics, instantiates the prefab and runs 60 frames.
 */
using System.Reflection;
using DeepThought;
using UnityEngine;

namespace Tests.Facades
{
	// Builds facades as the program does: the binder registers the tags, the XML makes the tree, initialise goes down.
	static class FacadeTree
	{
		public static DeepThoughtRoot Build(string facadesXml)
		{
			GameObject boot = new GameObject("boot");
			boot.AddComponent<PelrenorApplicationBinder>();
			boot.SendMessage("BindApplicationNeurons");
			NeuronFactoryStore.add<Probe>("probe");
			// Every fragment is wrapped in a root tag, which the binder maps to DeepThoughtRoot.
			DeepThoughtRoot root = Neuron.generate("<root>" + facadesXml + "</root>") as DeepThoughtRoot;
			root.Initialise(null);
			return root;
		}

		// Starts the program as the host does: the boot object from Assets/Resources, run until its load is done.
		public static DeepThoughtRoot Boot()
		{
			foreach (string f in new[] { "_isLoadFinished", "_disableSaveOnExit", "assetsLoaded", "totalAssetsToLoad" })
			{
				// Names starting with '_' are flags reset to false, and the rest are counters
				// reset to 0; the cast makes the conditional's type object, so 0 is boxed as an
				// int.
				typeof(DeepThoughtBehaviour).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, f[0] == '_' ? (object)false : 0);
			}
			typeof(LoadingBarGUITexture).GetField("shownAlready", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			Object.Instantiate(Resources.Load("DeepThought"));
			Host.Frames(60);
			// Returns the root that the boot registered, not a value from the instantiated object.
			return Facades<DeepThoughtRoot>.Instance;
		}

		public const string Statistics = "<StatisticsFacade name=\"StatisticsFacade\"><node name=\"statisticDefinitions\">"
			+ "<node name=\"clicks\"><node name=\"categories\"><node name=\"mainMenu\"/></node></node>"
			+ "<node name=\"points\"><node name=\"categories\"><node name=\"mainMenu\"/></node></node>"
			+ "</node></StatisticsFacade>";

		public const string Tracking = "<TrackingFacade name=\"TrackingFacade\"><DebugTracker name=\"debug\"/>"
			+ "<node name=\"scoreTiers\"><node name=\"low\" value=\"0\"/><node name=\"high\" value=\"100\"/></node></TrackingFacade>";

		public const string LevelData = "<LevelDataFacade name=\"LevelDataFacade\"><node name=\"levels\">"
			+ "<node name=\"level1\" Bronze=\"10\" Silver=\"20\" Gold=\"30\"/>"
			+ "<node name=\"level2\" Bronze=\"15\" Silver=\"30\" Gold=\"45\"/>"
			+ "<node name=\"level3\" Bronze=\"20\" Silver=\"40\" Gold=\"60\"/>"
			+ "</node></LevelDataFacade>";

		/// <summary>
		/// The same zeroed totals are used for each of the three worlds.
		/// </summary>
		const string World = "cumulativeKills=\"0\" cumulativePickups=\"0\" cumulativeTimePlayed=\"0\" bestStreak=\"0\"";

		/// <summary>
		/// The xpPerLevel start and increment set how much xp each level needs, which
		/// PlayerDataTests relies on.
		/// </summary>
		public const string PlayerData = "<PlayerDataFacade name=\"PlayerDataFacade\">"
			+ "<node name=\"playerStats\"><node name=\"worlds\"><node name=\"world1\" " + World + "/><node name=\"world2\" " + World + "/>"
			+ "<node name=\"world3\" " + World + "/></node><node name=\"totalxp\" value=\"0\"/></node>"
			+ "<node name=\"upgrades\"><stat name=\"damage\" value=\"0\" grade=\"0\"/><stat name=\"lives\" value=\"0\" grade=\"0\"/>"
			+ "<stat name=\"speed\" value=\"0\" grade=\"0\"/></node>"
			+ "<node name=\"xpPerLevel\" start=\"100\" increment=\"50\"/>"
			+ "<node name=\"localSettings\"><stat name=\"music\" value=\"true\"/><stat name=\"sfx\" value=\"true\"/></node>"
			+ "</PlayerDataFacade>";
	}

	// A node that keeps the names of the messages it gets.
	public class Probe : Neuron
	{
		/// <summary>
		/// Holds the names of received messages in order; onMessage records them and does not call
		/// the base handler.
		/// </summary>
		public readonly System.Collections.Generic.List<string> heard = new System.Collections.Generic.List<string>();
		/// <summary>
		/// Kept so tests can read values carried by the latest message, such as a validation
		/// result.
		/// </summary>
		public Neuron last;

		public Probe(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
		}

		public override void onMessage(Neuron messageItem, Neuron resultItem)
		{
			heard.Add(messageItem.getName());
			last = messageItem;
		}
	}
}
