/*
 * Runs a pickup that hovers with a small random wobble. It counts as collected once something
 * stays in its trigger after a short delay, and it removes itself after a timeout. Start records
 * the rest position and schedules Remove, and Update recomputes the wobble each frame. Remove runs
 * on collection or on the timer, spawns a tinted smoke effect and destroys the object.
 */
using UnityEngine;

public class PizzaSlicePickup : MonoBehaviour {
	public EElement type;
	public Color tintColour;
	public int xpToGive;
	
	private float wobbleSpeed = 2;
	private float wobbleAmount = 0.2f;
	private const float TIMEOUT = 5;
	private const float ACTIVATE_DELAY = 0.5f;
	
	private Vector3 initPos;
	private Vector3 wobbleOffset;
	private float spawnTime;
	private bool collected;

	private void Start() {
		initPos = transform.position;
		// Each axis gets a random phase in [0, π], so pickups spawned together wobble out of step.
		wobbleOffset = new Vector3(Random.value * Mathf.PI, Random.value * Mathf.PI, Random.value * Mathf.PI);
		updatePos();
		
		spawnTime = Time.time;
		
		Invoke("Remove", TIMEOUT);
	}
	
	private void OnTriggerStay(Collider collider) {
		// Contacts are ignored for half a second after spawning: a slice spawned at t=10 can be
		// collected from t=10.5.
		if(Time.time < spawnTime + ACTIVATE_DELAY || collected) return;
		collected = true;

		LevelController.Instance.PizzaSliceCollected();
		
		foreach(ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>()) {
			particleSystem.enableEmission = false;
			// Particle systems are detached with emission off and destroyed two seconds later, so
			// the particles already emitted stay on screen after the pickup is gone.
			particleSystem.transform.parent = transform.parent;
			Object.Destroy(particleSystem.gameObject, 2);
		}
		
		Remove();
	}
	
	private void Update() {
		updatePos();
	}
	
	private void updatePos() {
		transform.position = initPos
			+ Vector3.right * Mathf.Sin(Time.time * wobbleSpeed + wobbleOffset.x) * wobbleAmount
			+ Vector3.up * Mathf.Sin(Time.time * wobbleSpeed + wobbleOffset.y) * wobbleAmount
			+ Vector3.forward * Mathf.Sin(Time.time * wobbleSpeed + wobbleOffset.z) * wobbleAmount;
	}
	
	private void Remove() {
		Transform t = ResourceLoader.Instantiate("Effects/Transform Smoke").transform;
		t.position = transform.position;
		t.renderer.material.SetColor("_TintColor", tintColour);
		// Clears the pending timed Remove when Remove runs because of a collection.
		CancelInvoke("Remove");
		Object.Destroy(gameObject);
	}
}
