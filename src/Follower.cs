/*
 * Keeps the object one unit above a target transform. Once the target is gone, the object shrinks
 * and then destroys itself.
 */
using UnityEngine;

public class Follower : MonoBehaviour {

	public float followSpeed;
	[HideInInspector]
	public Transform target;

	// Use this for initialization
	protected virtual void Start () {
		// The target must already be set before Start runs.
		transform.position = target.position;
		if (gameObject.GetComponent<Projectile>()) { gameObject.GetComponent<Projectile>().source = target.collider; }
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		if (!target) {
			// Scale drops by 1 every 0.3 seconds, so a scale of 1 falls below zero after about 0.3
			// seconds.
			transform.localScale -= Vector3.one * Time.deltaTime/0.3f;
			if (transform.localScale.x < 0) {
				Destroy(gameObject);
			}
			return;
		}
		
		transform.position = target.position + Vector3.up;
				
	}
}
