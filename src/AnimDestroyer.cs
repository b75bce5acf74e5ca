/*
 * Destroys the GameObject it is attached to when DestroyGO is called.
 */
using UnityEngine;

public class AnimDestroyer : MonoBehaviour
{
		public AnimDestroyer ()
		{
		}

		public void Awake ()
		{
	
		}
	
		public void startTimer (float time, bool doShrink)
		{

		}
	
		private void Update ()
		{

		}
	
		public void DestroyGO ()
		{
				Destroy (this.gameObject);
		}
}
