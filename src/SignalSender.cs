/*
 * Fans a signal out to every receiver by starting each receiver's delayed send as a coroutine on
 * the sending behaviour; with onlyOnce set, every call after the first returns at once.
 */
using System;
using UnityEngine;

/**
 * Sends signals which can co-ordinate various actions between GameObjects.
 * Can be configured to only fire once or be used repeatedly.
 */

[System.Serializable]
public class SignalSender
{
	public bool onlyOnce;
	public ReceiverItem[] receivers;
	
	private bool hasFired;
	
	public void SendSignals(MonoBehaviour sender)
	{
		// signals can repeated or can only be sent once
		if(hasFired && onlyOnce)
			return;
		
		for(int i=0;i < receivers.Length; ++i)
		{
			sender.StartCoroutine(receivers[i].SendWithDelay(sender));
		}

		hasFired = true;
	}
}
