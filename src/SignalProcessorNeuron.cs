using UnityEngine;

using DeepThought;
using DeepThought.Encryption;
using DeepThought.Compression;
using DeepThought.Serialisation;

public class SignalProcessorNeuron : NeuronEx
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DeepThought.SignalProcessorNeuron"/> class.
	/// </summary>
	public SignalProcessorNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
}
