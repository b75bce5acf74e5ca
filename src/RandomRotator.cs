/*
 * Adds a random rotation once on start, of up to amount degrees on each axis.
 */
using UnityEngine;

public class RandomRotator : MonoBehaviour {
	public float amount = 10;

	private void Start() {
		transform.eulerAngles += Random.onUnitSphere * amount;
	}
}
