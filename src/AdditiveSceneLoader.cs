/*
 * On a signal, loads the named scene additively in the background. When loading finishes it sends
 * the onLoadComplete signals from this component.
 */
using UnityEngine;
using System.Collections;

public class AdditiveSceneLoader : MonoBehaviour {
	
	public string levelName;
	public SignalSender onLoadComplete;
	
	private void OnSignal() {
		Debug.Log("Adding scene: " + levelName);
		StartCoroutine(LoadLevel());
	}
	
	private IEnumerator LoadLevel() {
		AsyncOperation levelLoader = Application.LoadLevelAdditiveAsync(levelName);
		yield return levelLoader;
		onLoadComplete.SendSignals(this);
	}
}
