/*
 * Loads prefabs from Resources by path and caches them, so each one is loaded only once. It also
 * creates and destroys copies of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceLoader
{
		static Dictionary<string, GameObject> prefabRefs = new Dictionary<string, GameObject> ();
	
		public static GameObject GetPrefabRef (string path)
		{
				GameObject g;
				prefabRefs.TryGetValue (path, out g);
				// if we haven't found the template, try to find it with resource loader
				if (!g) {
						g = (GameObject)Resources.Load (path, typeof (GameObject));
						if (g) {
								prefabRefs.Add (path, g);
						}
				}
				return g;
		}
	
		public static GameObject Instantiate (string path)
		{
				return (GameObject)MonoBehaviour.Instantiate (GetPrefabRef (path));
		}
	
		public static GameObject Instantiate (string path, Vector3 position, Quaternion rotation)
		{
				return (GameObject)MonoBehaviour.Instantiate (GetPrefabRef (path), position, rotation);
		}
	
		public static void Recycle (GameObject item)
		{
				// Recycle destroys the object outright; nothing is pooled.
				MonoBehaviour.Destroy (item);
		}
	
	
}
