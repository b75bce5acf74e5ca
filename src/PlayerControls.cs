/*
 * Base for touch control areas. It holds the PlayerController they write input into, and
 * OnScreenActivated is an empty hook for subclasses.
 */
using UnityEngine;

public class PlayerControls : MonoBehaviour
{
	public PlayerController controller;
	
	protected virtual void OnScreenActivated()
	{
	}
}
