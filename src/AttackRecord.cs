using UnityEngine;

/// <summary>
/// Where and when a whale last attacked, and whom, so its AI can tell a repeated attack.
/// </summary>
[System.Serializable]
public class AttackRecord
{
	public Vector2 Position;
	public Vector2 Direction;
	public CombatEntity Target;
	public int Turn;
}
