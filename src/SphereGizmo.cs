/*
 * Draws a solid sphere of the set colour and radius at the object's position in the editor,
 * whether or not the object is selected.
 */
using UnityEngine;

public class SphereGizmo : MonoBehaviour
{
	public Color colour = Color.red;
	public float size = 0.3f;
	
	
	void OnDrawGizmos()
	{
		Gizmos.color = colour;
		Gizmos.DrawSphere(transform.position, size);
	}
}
