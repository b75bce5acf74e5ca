using DeepThought;

/// <summary>
/// One statistic of one player in one category; valueNeuron is the node that holds its value.
/// </summary>
public class Statistic
{
	public Neuron definition;
	public string playerName;
	public string category;
	public Neuron valueNeuron;

	public Statistic(Neuron definition, string playerName, string category)
	{
		this.definition = definition;
		this.playerName = playerName;
		this.category = category;
	}
}
