/*
 * The screen flow. Each child is a location, named after its screen dock; each child of a location
 * is a link whose value names the location it leads to. Following a link, going back or setting the
 * location tells every location-change target with an "onLocationChange" message (children
 * previousLocation, currentLocation, link). Messages "followLink" (child link) and "goBack" do the
 * same from the tree, e.g. from a button's synapse.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

public class FlowFacade : Neuron
{
	private string _currentLocation = string.Empty;
	private string _previousLocation = string.Empty;
	private List<string> _history = new List<string>();
	private List<Neuron> _targets = new List<Neuron>();

	public FlowFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<FlowFacade>.Register(this);
	}

	public string CurrentLocation
	{
		get { return _currentLocation; }
	}

	public string PreviousLocation
	{
		get { return _previousLocation; }
	}

	public void AddLocationChangeTarget(Neuron target)
	{
		if (!_targets.Contains(target))
		{
			_targets.Add(target);
		}
	}

	public void SetLocation(string location)
	{
		if (tryGetChild(location) == null)
		{
			Debug.LogError("FlowFacade: unknown location '" + location + "'");
			return;
		}
		_history.Clear();
		ChangeLocation(location, string.Empty);
	}

	public void FollowLink(string linkName)
	{
		Neuron location = tryGetChild(_currentLocation);
		Neuron link = location == null ? null : location.tryGetChild(linkName);
		if (link == null)
		{
			Debug.LogWarning("FlowFacade: no link '" + linkName + "' from location '" + _currentLocation + "'");
			return;
		}
		if (tryGetChild(link.Text) == null)
		{
			Debug.LogError("FlowFacade: link '" + linkName + "' from location '" + _currentLocation + "' leads to unknown location '" + link.Text + "'");
			return;
		}
		_history.Add(_currentLocation);
		ChangeLocation(link.Text, linkName);
	}

	public void GoBack(string linkName)
	{
		if (_history.Count == 0)
		{
			Debug.LogWarning("FlowFacade: no location to go back to from '" + _currentLocation + "'");
			return;
		}
		string location = _history[_history.Count - 1];
		_history.RemoveAt(_history.Count - 1);
		ChangeLocation(location, linkName);
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		switch (messageItem.getName())
		{
			case "followLink":
				FollowLink(messageItem.getText("link"));
				break;
			case "goBack":
				GoBack(string.Empty);
				break;
		}
	}

	private void ChangeLocation(string location, string linkName)
	{
		_previousLocation = _currentLocation;
		_currentLocation = location;
		Neuron change = Extensions.CreateMessage("onLocationChange");
		change.setValue("previousLocation", _previousLocation);
		change.setValue("currentLocation", _currentLocation);
		change.setValue("link", linkName);
		foreach (Neuron target in _targets)
		{
			target.message(change);
		}
	}
}
