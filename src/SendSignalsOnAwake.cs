/*
 * Sends its signals as soon as the object awakes.
 */
using UnityEngine;

public class SendSignalsOnAwake : MonoBehaviour {
	public SignalSender signals;
	private void Awake() {
		signals.SendSignals(this);
	}
}
