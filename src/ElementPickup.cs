/*
 * A pickup that bobs around its spawn point and plays a smoke effect tinted with its colour when
 * it starts. Any collider entering its trigger makes it report itself to the level controller and
 * destroy itself.
 */
using UnityEngine;

public class ElementPickup : MonoBehaviour {
	public EElement type;
	public Color tintColour;
	public int xpToGive;
	Vector3 initPos;
	Vector3 wobbleOffset;
	float wobbleSpeed = 2f;
	float wobbleAmount = 0.2f;
	
	// Use this for initialization
	void Start () {
		initPos = transform.position;
	
		// Each axis gets a random phase between 0 and π, so that pickups don't bob in step.
		wobbleOffset = new Vector3(Random.value * Mathf.PI, Random.value * Mathf.PI, Random.value * Mathf.PI);
		updatePos();
		
		Transform trans = ResourceLoader.Instantiate("Effects/Transform Smoke").transform;
		trans.position = transform.position;
		trans.renderer.material.SetColor("_TintColor", tintColour);
	}
	
	void OnTriggerEnter (Collider collider) {
		LevelController.Instance.elementCollected(this);
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		updatePos();
	}
	
	void updatePos () {
		// Each axis swings by up to 0.2 units about the start point, with a period of 2π/2, which
		// is about 3.14 seconds.
		transform.position = initPos +
			Vector3.right * Mathf.Sin(Time.time * wobbleSpeed + wobbleOffset.x) * wobbleAmount +
				Vector3.up * Mathf.Sin(Time.time * wobbleSpeed + wobbleOffset.y) * wobbleAmount +
				Vector3.forward * Mathf.Sin(Time.time * wobbleSpeed + wobbleOffset.z) * wobbleAmount;
	}
}
