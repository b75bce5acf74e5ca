using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Facades
{
	public class AchievementsTests
	{
		public AchievementsTests()
		{
			Host.Reset();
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
			achievements.RegisterNotificationObject(listener);

			for (int i = 0; i < 5; i++)
			{
				statistics.modifyStat("mainMenu", "clicks", 1f);
			}
			Assert.Equal(0.5f, clicker.Progress, 3);
			Assert.False(clicker.HasCompleted);

			for (int i = 0; i < 5; i++)
			{
				statistics.modifyStat("mainMenu", "clicks", 1f);
			}
			Assert.True(clicker.HasCompleted);
			Assert.True(root.getBoolean("AchievementsFacade/currentPlayer/mainMenu/clicker"));
			Assert.NotEqual("0", root.getText("AchievementsFacade/currentPlayer/mainMenu/clicker/completedTimestamp"));
			Assert.Equal(1f, root.getNumber("StatisticsFacade/currentPlayer/mainMenu/points"));
			Assert.Contains("OnAchievementComplete mainMenu.clicker", heard);
			Assert.Same(clicker, achievements.GetAchievementsByTag("menu")[0]);
			Assert.Same(clicker, achievements.GetAchievementsByCategory("mainMenu")[0]);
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
			Facades<AchievementsFacade>.Instance.AddSaveData(saved);

			Assert.True(clicker.HasCompleted);
			Assert.Equal(stamp, clicker.ValueNode.getText("completedTimestamp"));
			Assert.Equal(0f, root.getNumber("StatisticsFacade/currentPlayer/mainMenu/points"));
			Assert.Null(Facades<AchievementsFacade>.Instance.GetAchievementByKey("mainMenu.nothing"));
		}
	}

	public class AchievementListener : MonoBehaviour
	{
		public List<string> heard;

		void OnAchievementComplete(Achievement achievement)
		{
			heard.Add("OnAchievementComplete " + achievement.Category + "." + achievement.Key);
		}
	}
}
