/*
 * Extends the base node with config-driven setup and message handling. At construction it copies
 * named values from another node ("inherit") and deletes named children there ("remove"). It keeps
 * a list of (change, listener) pairs and forwards matching change paths to each listener, prefixed
 * with its own name. On initialise it can place a relay node in a list held by the registered
 * root, so messages sent there reach this node. It also handles number, observer and logging
 * messages, and passes anything else to the base class.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

public class NeuronEx : Neuron
{
	public NeuronEx(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		// Inheritance runs before removal, so a value can be copied from a sibling that the remove
		// list then kills.
		InheritParameters(tryGetChild("inherit"));
		RemoveParentParameters(tryGetChild("remove"));
	}
	
	/// <summary>
	/// The "inherit" child's text is a comma list of names, matched exactly with no trimming. For
	/// each name found on the source node (the "inheritPath" reference, or else the parent), its
	/// text is stored as this node's own value of that name. For example, "speed,colour" copies the
	/// parent's speed and colour; names the source lacks are skipped.
	/// </summary>
	void InheritParameters(Neuron parameters)
	{
		if (parameters == null)
			return;
		
		Neuron parent;
		Neuron inheritPath = tryGetChild("inheritPath");
		if (inheritPath == null)
			parent = getParent();
		else
			parent = inheritPath.NeuronRef;
		
		string[] nodes = parameters.Text.Split(new char[] { ',' });
		foreach (string node in nodes)
		{
			Neuron inheritParameter = parent.tryGetChild(node);
			if (inheritParameter != null)
			{
				setValue(node, inheritParameter.Text);
			}
		}
	}
	
	/// <summary>
	/// Uses the same comma-list format as InheritParameters, but on "remove"/"removePath". Each
	/// matching child of the source is renamed with a "__killed__" prefix plus this node's name,
	/// then killed.
	/// </summary>
	void RemoveParentParameters(Neuron parameters)
	{
		if (parameters == null)
			return;
		
		Neuron parent;
		Neuron removePath = tryGetChild("removePath");
		if (removePath == null)
			parent = getParent();
		else
			parent = removePath.NeuronRef;
		
		string[] nodes = parameters.Text.Split(new char[] { ',' });
		foreach (string node in nodes)
		{
			Neuron removeChild = parent.tryGetChild(node);
			if (removeChild != null)
			{
				removeChild.setName("__killed__" + getName());
				removeChild.kill();
			}
		}
	}
	
	/// <summary>
	/// One change subscription. A null change matches every path; identity compares the change text
	/// and the listener reference.
	/// </summary>
	protected struct ChangeNotifyPair
	{
		internal string change;
		internal Neuron toNotify;
		
		internal ChangeNotifyPair(string change_, Neuron toNotify_)
		{
			change = change_;
			toNotify = toNotify_;
		}
		
		internal bool Matches(string change_, Neuron toNotify_)
		{
			return (change_ == change && toNotify_ == toNotify);
		}
	}
	
	protected List<ChangeNotifyPair> _registeredOnChangeList;
	
	/// <summary>
	/// Adds a pair only if the same pair is not already present, so repeat calls do not cause
	/// duplicate notifications.
	/// </summary>
	public void AddChangeRef(string change, Neuron toNotify)
	{
		if (_registeredOnChangeList == null)
			_registeredOnChangeList = new List<ChangeNotifyPair>();
		
		if (FindOnChangeFor(change, toNotify) < 0)
			_registeredOnChangeList.Add(new ChangeNotifyPair(change, toNotify));
	}
	
	public void RemoveChangeRef(string change, Neuron toNotify)
	{
		int index = FindOnChangeFor(change, toNotify);
		if (index >= 0)
			_registeredOnChangeList.RemoveAt(index);
	}
	
	int FindOnChangeFor(string change, Neuron toNotify)
	{
		if (_registeredOnChangeList == null)
			return -1;
		
		return _registeredOnChangeList.FindIndex(delegate(ChangeNotifyPair pair) {
			return pair.Matches(change, toNotify);
		});
	}
	
	/// <summary>
	/// Matching is a substring test, so change "pos" fires for "a/pos" and "position". Each hop
	/// prepends this node's name, so "x" becomes "b/x" and then "a/b/x" further up. The method
	/// always returns false.
	/// </summary>
	public override bool onChange(string changePath)
	{
		if (_registeredOnChangeList != null)
		{
			foreach (ChangeNotifyPair pair in _registeredOnChangeList)
			{
				if (pair.change == null || changePath.Contains(pair.change))
				{
					string nChangePath = getName() + "/" + changePath;
					pair.toNotify.onChange(nChangePath);
				}
			}
		}
		return false;
	}
	
	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		switch(messageItem.getName())
		{
		// This does nothing unless a DeepThoughtRoot has been registered. The relay child's text
		// names a list under that root, and a relay with this node's name is created there,
		// pointing back at this node.
		case INITIALISE_STRING:
			if (Facades<DeepThoughtRoot>.Instance == null)
				return;
			
			Neuron relay = tryGetChild("relay");
			if (relay != null)
			{
				Neuron relayList = Facades<DeepThoughtRoot>.Instance.tryGetChild(relay.Text);
				if (relayList != null)
				{
					Relay node = Extensions.CreateNode(getName(), "relay", relayList, null) as Relay;
					node.SetTarget(this);
				}
				else
				{
					Debug.LogWarning("Could not find relay list: " + relay.Text);
				}
			}
			break;
		case "setNumber":
			float number;
			// The float comes from the message's own reference value, not from a child node.
			messageItem.GetRefValue(out number);
			Number = number;
			break;
		case "addObserver":
			getValue().addObserver(messageItem.NeuronRef);
			break;
		case "log":
			Debug.Log("[" + getName() + "]: " + messageItem.Text);
			break;
		case "warning":
			Debug.LogWarning("[" + getName() + "]: " + messageItem.Text);
			break;
		case "error":
			Debug.LogError("[" + getName() + "]: " + messageItem.Text);
			break;
		default:
			base.onMessage(messageItem, resultItem);
			break;
		}
	}
	
	/// <summary>
	/// Gives the "target" child's referenced node, or null when that child or its reference is
	/// absent.
	/// </summary>
	public Neuron Reference
	{
		get
		{
			Neuron targetNeuron = tryGetChild(TARGET_STRING);
			try
			{
				return targetNeuron.NeuronRef;
			}
			catch (System.Exception e) {} // Don't worry about lack of reference
			return null;
		}
	}
}
