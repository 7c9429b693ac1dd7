/*
 * A serializable pairing of a special combat rule with an end-phase Unity event.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class CombatSpecialRuleSpec
{
	public enum SpecialRule { KeepEnemySlotsFilled, StartEnemySlotsFilled, ForceEllwoodOnPlayerSide, NoRule }

	public SpecialRule Rule;
	public UnityEvent EndPhaseCallback;
}
