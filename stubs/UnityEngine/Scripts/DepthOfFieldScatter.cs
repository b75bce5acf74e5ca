// Stand-in for the outside DepthOfFieldScatter camera image effect (switched on and off only).
using UnityEngine;

public class DepthOfFieldScatter : MonoBehaviour
{
}
