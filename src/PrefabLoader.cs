/*
 * On a signal, spawns the prefab at the position and rotation of the named scene object. It falls
 * back to this object's transform when the name is empty or no object by that name is found.
 */
using UnityEngine;

public class PrefabLoader : MonoBehaviour {
	public GameObject prefab;
	public string spawnPoint;
	
	private void OnSignal() {
		Transform initTransform = null;
		
		if(spawnPoint != null && spawnPoint != string.Empty) {
			GameObject spawnPointObject = GameObject.Find(spawnPoint);
			if(spawnPointObject != null) {
				initTransform = spawnPointObject.transform;
			}
		}
		
		if(initTransform == null) initTransform = transform;
		
		Instantiate(prefab, initTransform.position, initTransform.rotation);
	}
}
