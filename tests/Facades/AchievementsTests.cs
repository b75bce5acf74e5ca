/*
 * Tests achievements driven by statistics, either in a facade tree built from XML or in the fully
 * booted program. The shipped definitions are used unless Host.ResourcesRoot points at the test
 * data folder, and Dispose always clears it again. Each test gets its own PlayerPrefs file, so
 * saves made by a quit are seen only by the boot that follows in the same test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Facades
{
	public class AchievementsTests : IDisposable
	{
		public AchievementsTests()
		{
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "facades-tests-" + Guid.NewGuid().ToString("N") + ".json");
			Host.Reset();
		}

		public void Dispose()
		{
			Host.ResourcesRoot = null;
			File.Delete(PlayerPrefs.filePath);
		}

		[Fact]
		public void ClicksCompleteTheShippedAchievementAndAddItsReward()
		{
			DeepThoughtRoot root = FacadeTree.Build(FacadeTree.Statistics + "<AchievementsFacade name=\"AchievementsFacade\"/>");
			StatisticsFacade statistics = Facades<StatisticsFacade>.Instance;
			AchievementsFacade achievements = Facades<AchievementsFacade>.Instance;
			Achievement clicker = achievements.GetAchievementByKey("mainMenu.clicker");
			List<string> heard = new List<string>();
			GameObject listener = new GameObject("listener");
			listener.AddComponent<AchievementListener>().heard = heard;
			// Completion is sent by name to registered objects, and AchievementListener picks it
			// up.
			achievements.RegisterNotificationObject(listener);

			for (int i = 0; i < 5; i++)
			{
				statistics.modifyStat("mainMenu", "clicks", 1f);
			}
			// Five of the needed ten clicks give Progress 0.5.
			Assert.Equal(0.5f, clicker.Progress, 3);
			Assert.False(clicker.HasCompleted);

			for (int i = 0; i < 5; i++)
			{
				statistics.modifyStat("mainMenu", "clicks", 1f);
			}
			Assert.True(clicker.HasCompleted);
			// Completion marks the player's node true, stamps a time, adds the reward of 1 point
			// and notifies listeners.
			Assert.True(root.getBoolean("AchievementsFacade/currentPlayer/mainMenu/clicker"));
			Assert.NotEqual("0", root.getText("AchievementsFacade/currentPlayer/mainMenu/clicker/completedTimestamp"));
			Assert.Equal(1f, root.getNumber("StatisticsFacade/currentPlayer/mainMenu/points"));
			Assert.Contains("OnAchievementComplete mainMenu.clicker", heard);
			Assert.Same(clicker, achievements.GetAchievementsByTag("menu")[0]);
			Assert.Same(clicker, achievements.GetAchievementsByCategory("mainMenu")[0]);
		}
		[Fact]
		public void MasterRuleCountsMetRequirementsAndBadDefinitionsAreSkipped()
		{
			string dir = AppContext.BaseDirectory;
			// Walks up from the test binary folder until the solution file is found, so the data
			// folder is found wherever the tests run from.
			while (!File.Exists(Path.Combine(dir, "Game.slnx")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			Host.ResourcesRoot = Path.Combine(dir, "tests", "Facades", "Data");
			// Adds a title statistic for mainMenu before points, so the achievement's reward can
			// write a title.
			DeepThoughtRoot root = FacadeTree.Build(FacadeTree.Statistics.Replace("<node name=\"points\">", "<node name=\"title\"><node name=\"categories\"><node name=\"mainMenu\"/></node></node><node name=\"points\">")
				+ "<AchievementsFacade name=\"AchievementsFacade\"/>");
			StatisticsFacade statistics = Facades<StatisticsFacade>.Instance;
			Achievement anyTwo = Facades<AchievementsFacade>.Instance.GetAchievementByKey("mainMenu.anyTwo");

			// The definition without a category is not loaded, while the others still are.
			Assert.Null(Facades<AchievementsFacade>.Instance.GetAchievementByKey("mainMenu.noCategory"));
			Assert.Equal(3, anyTwo.Requirements.Count);
			statistics.modifyStat("mainMenu", "clicks", 2f);
			Assert.True(anyTwo.GetRequirement("twoClicks").HasCompleted);
			Assert.False(anyTwo.GetRequirement("fewClicks").HasCompleted);
			// With twoClicks met and the other two requirements unmet, Progress is 0.5.
			Assert.Equal(0.5f, anyTwo.Progress, 3);
			statistics.modifyStat("mainMenu", "clicks", 1f);
			statistics.modifyStat("mainMenu", "points", 1f);
			// One of the two points needed gives this requirement Progress 0.5.
			Assert.Equal(0.5f, anyTwo.GetRequirement("points").Progress, 3);
			Assert.False(anyTwo.HasCompleted);

			statistics.modifyStat("mainMenu", "points", 1f);
			Assert.True(anyTwo.HasCompleted);
			Assert.Equal("champion", root.getText("StatisticsFacade/currentPlayer/mainMenu/title"));
		}

		[Fact]
		public void SavedAchievementsMergeIntoANewTreeWithoutRewardingAgain()
		{
			FacadeTree.Build(FacadeTree.Statistics + "<AchievementsFacade name=\"AchievementsFacade\"/>");
			Facades<StatisticsFacade>.Instance.modifyStat("mainMenu", "clicks", 10f);
			string saved = Facades<AchievementsFacade>.Instance.getCurrentPlayerAchievementsAsString();
			string stamp = Facades<AchievementsFacade>.Instance.GetAchievementByKey("mainMenu.clicker").ValueNode.getText("completedTimestamp");

			Host.Reset();
			DeepThoughtRoot root = FacadeTree.Build(FacadeTree.Statistics + "<AchievementsFacade name=\"AchievementsFacade\"/>");
			Achievement clicker = Facades<AchievementsFacade>.Instance.GetAchievementByKey("mainMenu.clicker");
			// Merging the saved state marks clicker complete and keeps the saved stamp, without
			// paying the points reward a second time.
			Facades<AchievementsFacade>.Instance.AddSaveData(saved);

			Assert.True(clicker.HasCompleted);
			Assert.Equal(stamp, clicker.ValueNode.getText("completedTimestamp"));
			Assert.Equal(0f, root.getNumber("StatisticsFacade/currentPlayer/mainMenu/points"));
			// A key that was not defined does not become an achievement.
			Assert.Null(Facades<AchievementsFacade>.Instance.GetAchievementByKey("mainMenu.nothing"));
		}

		[Fact]
		public void ClicksInTheBootedProgramCompleteTheAchievementAndItsRow()
		{
			DeepThoughtRoot root = FacadeTree.Boot();
			for (int i = 0; i < 10; i++)
			{
				// Each press and release takes a frame each, so ten pairs make the ten clicks
				// clicker needs.
				Input.SetMouseButton(0, true);
				Host.Frame();
				Input.SetMouseButton(0, false);
				Host.Frame();
			}
			Assert.Equal(1f, root.getNumber("StatisticsFacade/currentPlayer/mainMenu/points"));
			Assert.Equal("AchievementUI/achiunlocked", root.getText("GUILayoutFacade/root/Achievements/clicker/CompletedIcon/image"));
		}

		[Fact]
		public void StatisticsAndAchievementsComeBackAfterAQuitWithTheirRowAndWithoutASecondReward()
		{
			FacadeTree.Boot();
			Facades<StatisticsFacade>.Instance.modifyStat("mainMenu", "clicks", 10f);
			string stamp = Facades<AchievementsFacade>.Instance.GetAchievementByKey("mainMenu.clicker").ValueNode.getText("completedTimestamp");
			Application.Quit();
			Host.Reset();
			DeepThoughtRoot root = FacadeTree.Boot();

			Assert.Equal(10f, root.getNumber("StatisticsFacade/currentPlayer/mainMenu/clicks"));
			// Points stay at 1 after the reload, so the reward was not paid again.
			Assert.Equal(1f, root.getNumber("StatisticsFacade/currentPlayer/mainMenu/points"));
			Assert.Equal(stamp, Facades<AchievementsFacade>.Instance.GetAchievementByKey("mainMenu.clicker").ValueNode.getText("completedTimestamp"));
			Assert.Equal("100%", root.getText("GUILayoutFacade/root/Achievements/clicker/AchievementProgress/textid"));
			Assert.Equal("AchievementUI/achiunlocked", root.getText("GUILayoutFacade/root/Achievements/clicker/CompletedIcon/image"));
		}
	}

	public class AchievementListener : MonoBehaviour
	{
		/// <summary>
		/// The test supplies this list and reads the entries after completion.
		/// </summary>
		public List<string> heard;

		void OnAchievementComplete(Achievement achievement)
		{
			heard.Add("OnAchievementComplete " + achievement.Category + "." + achievement.Key);
		}
	}
}
