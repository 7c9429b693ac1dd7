/*
 * A tile trigger that makes itself the current tile of any entering object tagged Player that has
 * a CharacterMovement. The Ladder setting is not read here.
 */
using UnityEngine;

public class TileBehaviour : MonoBehaviour {	
	public enum LadderType
	{
		None,
		Left,
		Right,
		Up
	}
	
	public LadderType Ladder;
	
	void OnTriggerEnter2D (Collider2D other)
	{
		if (other.tag == "Player")
		{
			CharacterMovement cm = other.GetComponent<CharacterMovement>();
			if (cm != null)
				cm.SetCurrentTile(gameObject);
		}
	}
}
