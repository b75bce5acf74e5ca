// Stand-in for the outside MeleeWeaponTrail script (a trail behind a swung weapon): its colours and its emit switch.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public bool Emit = true;
	public Color[] _colors = new Color[2];
}
