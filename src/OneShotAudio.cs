/*
 * Plays a clip from its own object, optionally following a target each frame. It destroys itself
 * when a non-looping clip ends; looping sounds need Stop.
 */
using UnityEngine;

public class OneShotAudio : MonoBehaviour
{
    private Transform target;

    public void Init(AudioClip ac, Transform target, bool randomPitch, float vol, bool loop)
    {
        this.target = target;
        audio.clip = ac;
        audio.volume = vol;
        // Pitch varies between 0.9 and 1.1.
        if (randomPitch) audio.pitch = Random.RandomRange(0.9f,1.1f);
        if (target) transform.position = target.transform.position;
        audio.loop = loop;
        audio.Play();
        if (!loop) Invoke("Stop", ac.length);
    }

    public void Stop()
    {
        audio.Stop();
        GameObject.Destroy(this.gameObject);
    }

    void Update()
    {
        if (target) transform.position = target.transform.position;    
    }
}
