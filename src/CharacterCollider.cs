/*
 * Trigger box that remembers the latest collider overlapping it and exposes that through
 * isColliding.
 */
using UnityEngine;

public class CharacterCollider : MonoBehaviour {
	public Transform collidingWith;
	
	void Start () {
		gameObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;
	}
	
	private void OnTriggerEnter(Collider collider) {
		collidingWith = collider.transform;
	}
	
	private void OnTriggerStay(Collider collider) {
		collidingWith = collider.transform;
	}
	
	/// <summary>
	/// Clearing waits for the next Update, so collidingWith survives the exit frame.
	/// </summary>
	private bool exitedLastFrame;
	
	private void OnTriggerExit(Collider collider) {
		if (gameObject.name == "floorCollider") {
			transform.parent.parent.position += Vector3.right * 0.001f;
			transform.parent.parent.position -= Vector3.right * 0.001f;
		}
		exitedLastFrame = true;
	}
	
	void Update () {
		if (exitedLastFrame) {
			collidingWith = null;
			exitedLastFrame = false;
		}
	}
	
	/// <summary>
	/// Unity's object-to-bool conversion is false for null or destroyed transforms.
	/// </summary>
	public bool isColliding {get {return collidingWith;}}
}
