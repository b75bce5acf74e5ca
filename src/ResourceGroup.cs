/*
 * Serializable named list of resource locations, where hasBeenLoaded is kept only at runtime.
 */
using UnityEngine;

[System.Serializable]
public class ResourceGroup
{
    [System.NonSerialized] public bool hasBeenLoaded = false;
    public string name;
    public string[] resourceLocations = new string[0];      // many
}
