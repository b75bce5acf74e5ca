/*
 * Sets every animation state to a normalized offset and speed, then starts playback once delay
 * seconds have passed.
 */
using UnityEngine;

public class AnimationOffsetter : MonoBehaviour {

	public float delay;
	public float offset;
	bool doing = false;
	float startTime;

	public float timescale = 1f;

	// Use this for initialization
	void Start () {
		Do();
	}
	
	/// <summary>
	/// Calling Do again restarts the delay from the current time.
	/// </summary>
	public void Do()
	{
		doing = true;
		startTime = Time.time;
		animation.Stop();
		foreach (AnimationState state in animation) {
			state.normalizedTime = offset;
			state.speed = timescale;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (doing && Time.time >= startTime + delay)
		{
			animation.Play();
			doing = false;
		}
	}
}
