/*
 * Animates a glowing aura: each frame it scrolls the texture, eases the scale toward a target
 * diameter, fades a white flash on a child material and mutes its audio when sound effects are
 * off. CharacterHit restarts the flash, and OnTriggerStay pushes bodies on the Collateral layer.
 */
using UnityEngine;

public class SenseiAura : MonoBehaviour 
{
	private const float uvSpeedIncr = 0f;
	private const float radiusIncr = 0f;
	private const float whiteFadeTime = 1f;
	
	private float uvSpeed = 0.3f;
	private float desiredRadius;
	private Material flash;
	private float white;
	
	private Vector3 scaleVelocity = new Vector3();
	
	private Vector2 uvTranslate = new Vector2(2f, 1f);
	private const float radiusIncreaseEase = 0.15f;
	
	private float collisionTimer;
	
	private AudioFacade audioFacade;
	
	// Use this for initialization
	void Start () 
	{
		flash = transform.FindChild("flash").gameObject.renderer.material;
		desiredRadius = transform.localScale.x * 0.5f;
		
		audioFacade = Facades<AudioFacade>.Instance;
	}
	
	void CharacterHit() 
	{
		uvSpeed += uvSpeedIncr;
		desiredRadius += radiusIncr;
		white = 0.5f;
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		renderer.material.mainTextureOffset = uvTranslate * Time.time * uvSpeed;
		
		transform.localScale = 
			Vector3.right * Mathf.SmoothDamp(transform.localScale.x, desiredRadius * 2, ref scaleVelocity.x, radiusIncreaseEase, 999, Time.fixedDeltaTime) + 
			Vector3.up * Mathf.SmoothDamp(transform.localScale.y, desiredRadius * 2, ref scaleVelocity.y, radiusIncreaseEase, 999, Time.fixedDeltaTime) + 
			Vector3.forward * Mathf.SmoothDamp(transform.localScale.z, desiredRadius * 2, ref scaleVelocity.z, radiusIncreaseEase, 999, Time.fixedDeltaTime);
		
		if(white > 0)
		{
			// The flash drops by twice the frame time each frame, so a value of 0.5 fades out in
			// about a quarter of a second.
			white -= (Time.deltaTime / 0.5f);
			
			flash.SetFloat("_Blend", white);
		}
		
		audio.volume = audioFacade.sfxEnabled ? 1 : 0;
	}
	
	void OnTriggerStay(Collider c)
	{
		
		collisionTimer += Time.deltaTime;
		
		if(c.gameObject.layer == LayerMask.NameToLayer("Collateral"))
		{
			// reset timer
			collisionTimer = 0;

			// force object away
			Vector3 hitPoint = transform.position + (c.transform.position - transform.position).normalized * desiredRadius * 0.5f;
			// The velocity change points from the body to a point half the target radius out from
			// the centre, so bodies nearer the centre are pushed outward and farther ones are
			// pulled in.
			c.rigidbody.AddForceAtPosition((hitPoint - c.transform.position)* 1, hitPoint, ForceMode.VelocityChange);
		}
	}
}
