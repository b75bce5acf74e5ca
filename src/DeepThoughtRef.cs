/*
 * Creates the framework from its prefab when none exists yet, and keeps the application running in
 * the background.
 */
using UnityEngine;

public class DeepThoughtRef : MonoBehaviour {

	public GameObject deepThought;

	void Awake()
	{
		Application.runInBackground = true;
		if(FindObjectOfType( typeof(DeepThoughtBehaviour) ) == null)
			Instantiate(deepThought);
	}
}
