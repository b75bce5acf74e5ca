/*
 * Destroys its object when the time set by StartTimer has passed; with doShrink the object shrinks
 * to nothing over that time.
 */
using UnityEngine;

public class TimedDestroyer : MonoBehaviour
{
	private float _time;
	private float _timeLeft;
	private bool _doShrink;
	private Vector3 _scale;

	public void StartTimer(float seconds, bool doShrink)
	{
		_time = seconds;
		_timeLeft = seconds;
		_doShrink = doShrink;
		_scale = transform.localScale;
	}

	void Update()
	{
		_timeLeft -= Time.deltaTime;
		if (_doShrink)
		{
			transform.localScale = _scale * Mathf.Clamp01(_timeLeft / _time);
		}
		if (_timeLeft <= 0)
		{
			Destroy(gameObject);
		}
	}
}
