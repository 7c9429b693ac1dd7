/*
 * Serializable record pairing a man-on-board entity with a position, direction and jump-state
 * flags.
 */
using UnityEngine;

[System.Serializable]
public class AbandonTarget {

	public ManOnBoardCombatEntity Entity;
	public Vector3 Position;
	public Vector2 Direction;

	public bool JumpStarted;
	public bool JumpOnLeft;

	public AbandonTarget (ManOnBoardCombatEntity m, Vector3 pos, Vector2 dir) {
		Entity = m;
		Position = pos;
		Direction = dir;
		JumpStarted = false;
	}
}
