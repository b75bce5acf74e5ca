/*
 * Spins and moves its object every frame by the rates set in the inspector.
 */
using UnityEngine;

public class TimeScaleIndependantTransformer : MonoBehaviour {
	public Vector3 rotation;
	public Vector3 position;
	
	void Update () {
		// fixedDeltaTime is a fixed step, so each frame adds the same amount whatever the
		// timeScale or frame length.
		transform.eulerAngles = transform.eulerAngles + (rotation * Time.fixedDeltaTime);
		transform.position = transform.position + (position * Time.fixedDeltaTime);
	}
}
