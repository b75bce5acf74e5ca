/*
 * Forwards every message it receives to the node its "target" child points at. An optional "limit"
 * comma list restricts which message names pass.
 */
using System;
using UnityEngine;
using DeepThought;

public class Relay : NeuronEx
{
	public const string RELAY_STRING = "relay";
	
	private Neuron _limit;
	
	public Relay(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		_limit = tryGetChild("limit");
	}
	
	public void Send(Neuron messageItem)
	{
		Neuron relayNode = Reference;
		if (relayNode != null)
		{
			relayNode.message(messageItem);
		}
	}
	
	/// <summary>
	/// Returns true only when a non-empty limit list exists and the name matches none of its
	/// entries exactly. With "tick,send", "log" is ignored; with no limit, everything passes.
	/// </summary>
	private bool IgnoreMessage(string message)
	{
		if (_limit == null)
			return false;
		
		string limit = _limit.Text;
		if (limit == null || limit == string.Empty)
			return false;
		
		string[] limits = limit.Split(new char[] { ',' });
		foreach (string limit_ in limits)
		{
			if (limit_ == message)
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Replaces NeuronEx handling completely, so initialise or log messages are forwarded rather
	/// than acted on here.
	/// </summary>
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		if (IgnoreMessage(messageItem.getName()))
		{
			return;
		}
		Send(messageItem);
	}
	
	public void SetTarget(Neuron target)
	{
		setValue(TARGET_STRING, target);
	}
}
