/*
 * Sends itself as a message to its target node when it receives "send". Any other message is
 * dropped. Time is read from a "time" child, defaulting to 0.
 */
using UnityEngine;
using DeepThought;

public class Synapse : NeuronEx
{
	public Synapse(Neuron parent, CreationParameters parameters) : base(parent, parameters) {}
	
	public virtual void Send()
	{
		Neuron relayNode = Reference;
		if (relayNode != null)
		{
			relayNode.message(this);
		}
	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		if (messageItem.getName() == "send")
			Send();
	}
	
	public float Time
	{
		get
		{
			Neuron timeNeuron = tryGetChild("time");
			if (timeNeuron == null)
				return 0.0f;
			return timeNeuron.Number;
		}
	}
	
	public virtual void Terminate() {}
}
