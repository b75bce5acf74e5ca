/*
 * Placed on a camera, finds the framework object once at Start and forwards every post-render
 * callback to its root node, when one exists.
 */
using UnityEngine;

public sealed class DeepThoughtCameraPostRender : MonoBehaviour
{
    private DeepThoughtBehaviour deepThought;

    private void Start()
    {
        deepThought = FindObjectOfType(typeof(DeepThoughtBehaviour)) as DeepThoughtBehaviour;
    }

    private void OnPostRender()
    {
        if (deepThought != null && deepThought.RootNeuron != null)
        {
            deepThought.RootNeuron.PostRender();
        }
    }
}
