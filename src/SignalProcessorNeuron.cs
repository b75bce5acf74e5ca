using UnityEngine;

using DeepThought;

public class SignalProcessorNeuron : NeuronEx
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DeepThought.SignalProcessorNeuron"/> class.
	/// </summary>
	public SignalProcessorNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
}
