/*
 * Sends its signals as soon as the object awakes, like SendSignalsOnAwake.
 */
using UnityEngine;

public class SendSignalsOnAwakeCheckPlatform : MonoBehaviour {
	public SignalSender signals;
	
	public static bool IS_LOW_MEMORY_MODE = false;
	
	private void Awake() {		
		signals.SendSignals(this);
	}
}
