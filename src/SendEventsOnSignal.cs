/*
 * On a signal, sends a synapse built from the configured events. The synapse is created on the
 * first signal by adding event XML, named after this object, under the eventRoot node. If the
 * lookup or creation fails, a warning is logged and the next signal tries again.
 */
using UnityEngine;
using DeepThought;

public class SendEventsOnSignal : MonoBehaviour {
	public string eventRoot = "/events";
	public GUIEd_Event[] events;
	
	private Neuron _eventRoot;
	private Synapse _event;
	
	private void AddEventsToSystem(){
		try {
			_eventRoot = Facades<DeepThoughtRoot>.Instance.getNeuron(eventRoot);	
		} catch (System.Exception) {
			_eventRoot = null;
		}
		
		if(_eventRoot == null) {
			Debug.LogWarning("Could not find event root at : " + eventRoot );
			return;
		}
		
		string eventStr = GUIEd_Event.GetEventXml(name,events);
		
		_event = _eventRoot.add(eventStr, null) as Synapse;
		
		if(_event == null){
			Debug.LogWarning("Could not create event at " + eventRoot + " with following xml string:");
			Debug.Log(eventStr);
		}
	}
	
	private void OnSignal(){
		if(_event == null) { AddEventsToSystem(); }
		if(_event == null) { Debug.LogWarning("Could not call event " + name); return; }
		_event.Send();
	}
}
