/*
 * Loads the scene named Main as soon as this component starts.
 */
using UnityEngine;

public class SceneChanger : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Application.LoadLevel("Main");
	}
}
