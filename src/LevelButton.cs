/*
 * Carries only a level number, set per button in the inspector.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
	public int levelNumber;
}
