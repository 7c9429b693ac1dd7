/*
 * Holds one combat command as serializable data: its type, display text and UnityEvent hooks for
 * checking availability, assigning, rolling and executing it. Static helpers sort command types
 * into attack and dodge groups, and HasAttackDiceRoll combines the two.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class CombatCommandSpec
{
	public CombatCommandSpec.CommandType Command;

	public string Name;

	public string Description;

	public UnityEvent IsAvailableCallback;

	public UnityEvent CanAssignCallback;

	public UnityEvent AssignCallback;

	public UnityEvent OnCombatRollCallback;

	public UnityEvent OnExecuteCallback;

	public static bool IsAttackCommand(CombatCommandSpec.CommandType command)
	{
		// Fasten counts as an attack here, while Unfasten, Heal and the other non-dodge types do
		// not.
		return command == CombatCommandSpec.CommandType.AttackCreature || command == CombatCommandSpec.CommandType.AttackHuman || command == CombatCommandSpec.CommandType.AttackPistol || command == CombatCommandSpec.CommandType.AttackWhaleboat || command == CombatCommandSpec.CommandType.Fasten || command == CombatCommandSpec.CommandType.AttackBoat;
	}

	public static bool IsDodgeCommand(CombatCommandSpec.CommandType command)
	{
		return command == CombatCommandSpec.CommandType.DodgeWhaleboat || command == CombatCommandSpec.CommandType.DodgeDeck || command == CombatCommandSpec.CommandType.DodgeSeaCreature;
	}

	public static bool HasAttackDiceRoll(CombatCommandSpec.CommandType command)
	{
		// True for nine types in all: the six attacks above plus the three dodges.
		return CombatCommandSpec.IsAttackCommand(command) || CombatCommandSpec.IsDodgeCommand(command);
	}

	/// <summary>
	/// Unity stores enum fields as their integer values, so reordering or inserting members changes
	/// the meaning of already serialized Command values.
	/// </summary>
	public enum CommandType
	{
		AttackCreature,
		AttackHuman,
		AttackWhaleboat,
		Heal,
		Fasten,
		Unfasten,
		Escape,
		Surrender,
		Right,
		TakeCover,
		DodgeWhaleboat,
		DodgeDeck,
		DodgeSeaCreature,
		ChangePositions,
		AttackPistol,
		AttackBoat,
		MiracleOintment
	}

	public enum DamageType
	{
		Normal,
		Critical,
		Instadeath,
		Miss
	}
}
