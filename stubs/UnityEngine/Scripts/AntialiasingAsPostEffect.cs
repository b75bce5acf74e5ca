// Stand-in for the outside AntialiasingAsPostEffect camera image effect (switched on and off only).
using UnityEngine;

public class AntialiasingAsPostEffect : MonoBehaviour
{
}
