/*
 * A timed run of its synapse children (tag "Timeline"): reset rewinds it, start fires every child
 * whose time has come and, while some remain, keeps a relay in the root's tick list so each tick
 * advances the clock by Time.deltaTime and fires the next ones.
 * <Timeline name="onKey"><synapse name="MSG" target="PATH" time="0.5"/></Timeline>
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DeepThought;

public class TimelineNeuron : Neuron
{
	private List<Synapse> _pending = new List<Synapse>();
	private float _time;
	private Relay _relay;

	public TimelineNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}

	public void reset()
	{
		Stop();
		_time = 0.0f;
		_pending = this.OfType<Synapse>().OrderBy(synapse => synapse.Time).ToList();
	}

	public void start()
	{
		// The tolerance lets a step at 0.1 s fire on the fifth 0.02 s frame despite float sums.
		while (_pending.Count > 0 && _pending[0].Time <= _time + 0.0001f)
		{
			Synapse synapse = _pending[0];
			_pending.RemoveAt(0);
			synapse.Send();
		}

		if (_pending.Count == 0)
		{
			Stop();
		}
		else if (_relay == null)
		{
			_relay = Extensions.CreateNode(getName() + "_relay",
			                               Relay.RELAY_STRING,
			                               Facades<DeepThoughtRoot>.Instance.GetTickRelayList(),
			                               string.Empty) as Relay;
			_relay.SetTarget(this);
		}
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		if (messageItem.getName() == TICK_STRING && _relay != null)
		{
			_time += Time.deltaTime;
			start();
		}
	}

	private void Stop()
	{
		if (_relay != null)
		{
			_relay.kill();
			_relay = null;
		}
	}
}
