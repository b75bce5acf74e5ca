/*
 * Tests saving and loading player data through the save facade. Each test points PlayerPrefs at a
 * fresh temporary file, resets the host and fixes the title save key. The first two tests build a
 * tree that includes the Save markup, record stats, and then either rebuild and load from local
 * storage or clear the local copy and load from a server payload. The last two boot the shipped
 * tree, quit, reset and boot again to check what survives a quit.
 */
using System;
using System.IO;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Facades
{
	public class SaveDataTests : IDisposable
	{
		/// <summary>
		/// The targets map each save name to the tree path whose data is stored and restored.
		/// loadAllCallback names the node that hears the load-complete message, which is the probe
		/// that Build creates.
		/// </summary>
		const string Save = "<SaveDataFacade name=\"SaveDataFacade\"><node name=\"targets\">"
			+ "<node name=\"playerStats\" value=\"/PlayerDataFacade/playerStats\"/><node name=\"upgrades\" value=\"/PlayerDataFacade/upgrades\"/>"
			+ "<node name=\"custom\" value=\"/custom\"/></node><node name=\"loadAllCallback\" value=\"/probe\"/></SaveDataFacade>";

		public SaveDataTests()
		{
			// Each test gets its own PlayerPrefs file, so saved keys never carry over between
			// tests; Dispose deletes the file.
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "facades-tests-" + Guid.NewGuid().ToString("N") + ".json");
			Host.Reset();
			// Stored keys are built from this prefix, the target name and a local suffix, as the
			// key asserted after SaveAll shows.
			SaveDataFacade.TITLE_SAVE_KEY = "pelrenor2012";
		}

		public void Dispose()
		{
			File.Delete(PlayerPrefs.filePath);
		}

		DeepThoughtRoot root;

		PlayerDataFacade Build()
		{
			root = FacadeTree.Build("<probe name=\"probe\"/><overridable name=\"custom\" value=\"a\"/><AudioFacade name=\"AudioFacade\"/>"
				+ FacadeTree.Tracking + FacadeTree.LevelData + FacadeTree.PlayerData + Save);
			return Facades<PlayerDataFacade>.Instance;
		}

		[Fact]
		public void SaveAllThenLoadAllInANewRunRestoresTheLiveNodes()
		{
			// Lets the overridable tag used in Build create the Overridable class below, which
			// records the node it is overridden with.
			NeuronFactoryStore.add<Overridable>("overridable");
			PlayerDataFacade player = Build();
			player.RecordLevelStats(2, 7, 1, 3f);
			player.SetUpgradeStat(player.lives, 1, 2);
			Facades<SaveDataFacade>.Instance.SaveAll();
			Assert.Contains("pelrenor2012_playerStats_local", SaveDataFacade.GetTitleSaveKeys());

			// Resetting and building again gives fresh nodes, so the values checked below can only
			// come from what SaveAll stored.
			Host.Reset();
			player = Build();
			// Kept so that Assert.Same can show LoadAll writes into the existing lives node rather
			// than replacing it.
			Neuron lives = player.lives;
			Facades<SaveDataFacade>.Instance.LoadAll();

			Assert.Equal(7, player.GetCumulativeKillsForWorld(2));
			Assert.Same(lives, player.lives);
			Assert.Equal(1, lives.Value.Int);
			Assert.Equal(2f, lives.getNumber("grade"));
			// The custom target is restored by calling Override on the live node; the recorded
			// text is the saved node's type, a space and its name.
			Assert.Equal("overridable custom", ((Overridable)root.getNeuron("custom")).overriddenWith);
			Probe probe = (Probe)root.getNeuron("probe");
			Assert.Contains(SaveDataFacade.SAVE_DATA_FACADE_LOADALL_COMPLETE, probe.heard);
		}

		[Fact]
		public void ServerDataGoesIntoTheLocalStoreAndTheGame()
		{
			PlayerDataFacade player = Build();
			player.RecordLevelStats(1, 11, 0, 0f);
			Facades<SaveDataFacade>.Instance.Save("playerStats");
			string server = Facades<SaveDataFacade>.Instance.SerializeForServer();
			Neuron serverData = Neuron.generate(server);
			Assert.True(Facades<SaveDataFacade>.Instance.ServerDataMatchesLocalSave(serverData));

			// With the local copy cleared, the final check that local data is not empty can only
			// pass if LoadFromServerData writes it back.
			SaveDataFacade.ClearLocalSaveData(SaveDataFacade.LOCAL_KEY, "playerStats");
			Assert.DoesNotContain("pelrenor2012_playerStats_local", SaveDataFacade.GetTitleSaveKeys() ?? new string[0]);
			// Changes kills after the server snapshot was taken, so a result of 11 rather than a
			// running total shows the server data replaced the live value.
			player.RecordLevelStats(1, 5, 0, 0f);
			Assert.Null(SaveDataFacade.ValidateServerData(null));
			Facades<SaveDataFacade>.Instance.LoadFromServerData(serverData);

			Assert.Equal(11, player.GetCumulativeKillsForWorld(1));
			Assert.NotEqual("", SaveDataFacade.GetLocalSaveData(SaveDataFacade.LOCAL_KEY, "playerStats"));
		}

		[Fact]
		public void SoundSwitchedOffInTheProgramStaysOffAfterAQuit()
		{
			FacadeTree.Boot().getNeuron("PlayerDataFacade").message(Extensions.CreateMessage("toggleSfx"));
			// The switch is checked after a quit, a host reset and a fresh boot, with no explicit
			// save in between.
			Application.Quit();
			Host.Reset();
			FacadeTree.Boot();
			Assert.False(Facades<AudioFacade>.Instance.sfxEnabled);
		}

		[Fact]
		public void AQuitBeforeAnyStatisticChangesLeavesASaveTheNextStartLoadsWhole()
		{
			FacadeTree.Boot();
			Application.Quit();
			Host.Reset();
			// Output of the second boot is captured to check that it logs no error and reaches the
			// post-load step.
			StringWriter log = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(log);
			FacadeTree.Boot();
			Console.SetOut(stdout);
			Assert.DoesNotContain("[error]", log.ToString());
			Assert.Contains("Pelrenor UA: OnPostLoad", log.ToString());
		}
	}

	public class Overridable : Neuron, IOverridable
	{
		public string overriddenWith;

		public Overridable(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
		}

		public void Override(Neuron node)
		{
			overriddenWith = node.getType() + " " + node.getName();
		}
	}
}
