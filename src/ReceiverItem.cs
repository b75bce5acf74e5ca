/*
 * One target of a SignalSender: after its delay, sends its action, with the sending behaviour as
 * its argument, to its receiver object.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ReceiverItem
{
	public GameObject receiver;
	public string action = "OnSignal";
	public float delay;

	public IEnumerator SendWithDelay(MonoBehaviour sender)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		if (receiver)
		{
			receiver.SendMessage(action, sender);
		}
	}
}
