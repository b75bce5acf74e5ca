/*
 * A ladder trigger: a character that enters it starts climbing (Character.LadderHit). top and
 * bottom are the world heights where the climb ends.
 */
using UnityEngine;

public class Ladder : MonoBehaviour
{
	public float top;
	public float bottom;

	void OnTriggerEnter(Collider collider)
	{
		Character character = collider.GetComponentInChildren<Character>();
		if (character)
		{
			character.LadderHit(this);
		}
	}
}
