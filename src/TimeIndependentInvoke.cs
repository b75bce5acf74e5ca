/*
 * Component with empty Start and Update, so it has no behaviour.
 */
using UnityEngine;

public class TimeIndependentInvoke : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
