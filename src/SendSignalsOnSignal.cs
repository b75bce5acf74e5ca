/*
 * Relays any signal it receives by sending its own signals in turn.
 */
using UnityEngine;

public class SendSignalsOnSignal : MonoBehaviour {
	public SignalSender signals;
	
	private void OnSignal() {
		signals.SendSignals(this);
	}
}
