/*
 * Strips a prefab instance down to its visuals when it starts, in edit mode as well as in play. It
 * destroys every other MonoBehaviour and every collider on the object and its active children,
 * deletes child objects named Jumper_Clutch_Posed, and finally destroys itself. Each pass walks
 * its array from the end and skips entries that are already null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PrefabStripper script
/// 
/// This is a script designed to be placed in a prefab. It destroys the MonoBehaviours
/// of the prefab in the editor. This will harness the performance of all script-less prefabs.
/// 
/// On instantiate, it will also destroy itself, which adds an additional level of lightweightness.
/// </summary>
[ExecuteInEditMode()]
public class PrefabStripper : MonoBehaviour
{
    //_____________________________________________________________________________________________
    //
    #region MONO BEHAVIOUR METHODS
    //
    //_____________________________________________________________________________________________

    void Start()
    {
        // This prefab Stripper will destroy all MonoBehaviours (other than itself)
        // attached to this prefab and all its child prefabs.
        MonoBehaviour[] scripts = this.GetComponentsInChildren<MonoBehaviour>();
        for (int i = scripts.Length - 1; i >= 0; i--)
        {
            if (scripts[i] == null)
                continue;

            // Skipping itself keeps this component alive until the last line, where it removes
            // itself.
            if (scripts[i] == this)
                continue;

            // DestroyImmediate is used because deferred Destroy is not allowed in edit mode.
            DestroyImmediate(scripts[i]);
        }
        scripts = null;

        // Set extents on renderes (since in the case of Skinned Meshes, the local bounding isn't automatically calculated)
        SkinnedMeshRenderer[] smr = this.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = smr.Length - 1; i >= 0; i--)
        {
            if (smr[i] == null)
                continue;

            // ugh, have to hardcode in something that's larger than our model! This is important so the character's bbox is always 
            // perfectly accounted for on cull, even when sharing atlases.
            smr[i].bounds.extents.Set( 1, 1, 1 );
        }
        smr = null;

        // Destroy all colliders on the prefabs
        Collider[] colliders = this.GetComponentsInChildren<Collider>();
        for (int i = colliders.Length - 1; i >= 0; i--)
        {
            if (colliders[i] == null)
                continue;

            DestroyImmediate(colliders[i]);
        }
        colliders = null;

        // Matching objects are collected first and destroyed in a separate pass, so nothing is
        // destroyed while the transform array is still being scanned.
        Transform[] trans = this.GetComponentsInChildren<Transform>();
        List<GameObject> go = new List<GameObject>();

        for (int i = trans.Length - 1; i >= 0; i--)
        {
            if (trans[i] == null)
                continue;

            if (trans[i].gameObject.name == "Jumper_Clutch_Posed")
            {
                go.Add(trans[i].gameObject);
            }
        }
        for (int i = go.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(go[i]);
        }
        trans = null;

        // Afterwards the object carries no scripts, so stripping never repeats for this instance.
        DestroyImmediate(this);
    }

    //_____________________________________________________________________________________________
    //
    #endregion
    #region END OF CLASS
    //
    //_____________________________________________________________________________________________
    #endregion
}
