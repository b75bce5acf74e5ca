/*
 * Runs a list of timed steps in order. Send collects steps, fires those already due, and if any
 * remain, places a relay in the root's tick list. Each tick then advances the timer and fires the
 * next due steps. Terminate stops the run and removes that relay.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

public class Sequence : Synapse
{
	private List<Neuron> _synapses;
	private int _currentSynapse;
	private Neuron _timer;
	private bool _active;
	private Relay _relay;
	
	public Sequence(Neuron parent, CreationParameters parameters) : base(parent, parameters) {}
	
	public override void Send()
	{
		// load synapses (XML Loaded Synapse)
		_synapses = new List<Neuron>();
		// Takes at most one step per direct child: the first grandchild whose type is "synapse".
		foreach (Neuron neuron in this)
		{
			if (neuron.numChildren > 0)
			{
				foreach (Neuron child in neuron)
				{
					if (child.getType() == "synapse")
					{
						_synapses.Add(child);
						break;
					}
				}
			}
		}
		
		// reset; a run still going stops first, so its relay is killed
		Terminate();
		_currentSynapse = -1;
		_timer = null;
		_active = true;
		_relay = null;
		
		// first run
		MoveNext();
		// MoveNext runs first so the index goes from -1 to 0. With no steps it terminates at once,
		// Tick returns immediately and no relay is created.
		Tick();
		
		if (_active)
		{
			Neuron tickRelayList = Facades<DeepThoughtRoot>.Instance.GetTickRelayList();
			_relay = Extensions.CreateNode(getName() + "_relay",
			                               Relay.RELAY_STRING,
			                               tickRelayList,
			                               string.Empty) as Relay;
			_relay.SetTarget(this);
		}
	}
	
	void MoveNext()
	{
		_currentSynapse++;
		if (_synapses == null || _currentSynapse == _synapses.Count)
		{
			Terminate();
			return;
		}
	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		if (messageItem.getName() == TICK_STRING)
		{
			setValue("timer", Timer + UnityEngine.Time.deltaTime);
			_timer = tryGetChild("timer");
			Tick();
		}
	}
	
	/// <summary>
	/// Sends the current step and advances while Timer has reached its time, so several steps can
	/// fire in one call. MoveNext's terminate ends the loop after the last step.
	/// </summary>
	void Tick()
	{
		if (!_active)
			return;
		
		Synapse synapse = _synapses[_currentSynapse] as Synapse;
		float time = synapse.Time;
		
		while (Timer >= time && _active)
		{
			synapse.Send();
			MoveNext();
			if (_active)
			{
				synapse = _synapses[_currentSynapse] as Synapse;
				time = synapse.Time;
			}
		}
	}
	
	public float Timer
	{
		get { return (_timer == null)? 0.0f : _timer.Number; }
	}
	
	/// <summary>
	/// Clearing _active first stops Tick from indexing past the end of the list. Killing the relay
	/// stops further tick messages.
	/// </summary>
	public override void Terminate()
	{
		_active = false;
		if (_relay != null)
		{
			_relay.kill();
			_relay = null;
		}
	}
}
