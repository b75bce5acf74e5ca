/*
 * Flashes an object white by driving the "_Blend" float on every child mesh material that has it.
 * HitFlash starts a blend of 0.7 that fades out, while whiteOverride holds the blend at 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Flasher : MonoBehaviour {
	
	public bool whiteOverride = false;
	
	private const float FADE_OUT_TIME = 0.2f;
	
	private float hitWhiteAmt = 0;
	private float appliedBlend = 0;

	List<Material> materials = new List<Material>();
	
	// Use this for initialization
	void Start () {
		foreach (SkinnedMeshRenderer rend in gameObject.GetComponentsInChildren<SkinnedMeshRenderer>()){
			if (rend.material.HasProperty("_Blend")) {
				materials.Add(rend.material);
			}
		}
		
		foreach (MeshRenderer rend in gameObject.GetComponentsInChildren<MeshRenderer>()) {
			if (rend.material.HasProperty("_Blend")) {
				materials.Add(rend.material);
			}
		}
	}
	
	public void HitFlash () {
		hitWhiteAmt = 0.7f;
	}
	
	// Update is called once per frame
	void Update () {
		// Work stops only when both the wanted blend and the last applied blend are zero, so one
		// extra frame still writes the final 0.
		if (blendAmount <= 0 && appliedBlend <= 0) { return; }
		
		// The blend fades at 1/0.2 per second, so a 0.7 flash lasts about 0.14 seconds.
		hitWhiteAmt = Mathf.Clamp01(hitWhiteAmt - Time.deltaTime/ FADE_OUT_TIME);

		foreach (Material mat in materials) {
			mat.SetFloat("_Blend", blendAmount);
		}
		appliedBlend = blendAmount;
	}
	
	
	float blendAmount {
		get {
			return whiteOverride ? 1 : hitWhiteAmt;
		}
	}
}
