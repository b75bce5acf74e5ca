/*
 * Builds one Statistic for each pair of statistic definition and category for a single player,
 * whose name is taken from the root node's name. Each statistic's value node is found under the
 * player root, then the category, then the statistic's name.
 */
using System.Collections.Generic;
using DeepThought;

public class PlayerStatistics
{
   	public string playerName;
   	public List<Statistic> playerStatistics;
   	public Neuron playerStatsRootNeuron;

	public PlayerStatistics(Neuron playerStatsRootNeuron, List<Neuron> allStatisticsDefinitions)
    {
    	this.playerStatsRootNeuron = playerStatsRootNeuron;
    	playerName = playerStatsRootNeuron.getName();
        playerStatistics = new List<Statistic>();
		foreach(Neuron statDefinition in allStatisticsDefinitions)
		{
			Neuron categoriesNeuron = statDefinition.getChild("categories");
            List<Neuron> categories = new List<Neuron>();
            categoriesNeuron.getChildren(categories);
            foreach(Neuron category in categories)
            {
				Statistic statistic = new Statistic(statDefinition, playerName, category.getName());
				Neuron playerCategoryNeuron = Extensions.VerifyProperty(playerStatsRootNeuron, category.getName());
				// For definition "score" in category "easy", the value node sits at player root,
				// then "easy", then "score".
				statistic.valueNeuron = Extensions.VerifyProperty(playerCategoryNeuron, statDefinition.getName());
				
				playerStatistics.Add(statistic);
            }
		}
    }
}
