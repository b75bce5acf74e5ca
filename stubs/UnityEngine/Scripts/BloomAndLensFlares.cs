// Stand-in for the outside BloomAndLensFlares camera image effect: only the settings the camera code sets.
using UnityEngine;

public class BloomAndLensFlares : MonoBehaviour
{
	public float bloomIntensity = 1f;
	public float bloomThreshhold = 0.5f;
}
