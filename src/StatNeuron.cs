using DeepThought;

/// <summary>
/// A saved value node (XML tag "stat"); it keeps its value like any Neuron.
/// </summary>
public class StatNeuron : Neuron
{
	public StatNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
}
