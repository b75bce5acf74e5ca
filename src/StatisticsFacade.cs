using System.Collections.Generic;
using DeepThought;

/// <summary>
/// Keeps the player's statistics as value nodes at currentPlayer/&lt;category&gt;/&lt;stat&gt;, where achievement
/// requirements observe them. Each child of "statisticDefinitions" names a statistic and lists its categories
/// in a "categories" child; its nodes are made when the facade is built, so it must come before
/// AchievementsFacade in the XML.
/// </summary>
public class StatisticsFacade : Neuron
{
	public StatisticsFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<StatisticsFacade>.Register(this);

		List<Neuron> definitions = new List<Neuron>();
		Neuron definitionsNode = tryGetChild("statisticDefinitions");
		if (definitionsNode != null)
		{
			definitionsNode.getChildren(definitions);
		}
		foreach (Statistic statistic in new PlayerStatistics(getChild("currentPlayer", true), definitions).playerStatistics)
		{
			statistic.valueNeuron.Number = 0;
		}
	}

	/// <summary>
	/// Adds amount to the statistic, creating its node if no definition made it.
	/// </summary>
	public void modifyStat(string category, string stat, float amount)
	{
		getChild("currentPlayer", true).VerifyProperty(category).VerifyProperty(stat).Number += amount;
	}
}
