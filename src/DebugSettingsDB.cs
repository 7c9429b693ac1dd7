using System;
using UnityEngine;

/// <summary>
/// Settings of the debug panel kept with the static data: the events on the hotkeys and the
/// custom test combat, and whether every modifier is shown.
/// </summary>
[System.Serializable]
public class DebugSettingsDB
{
	public string[] HotkeyEventsID;
	public CombatActorSpec.ActorType CustomCombatEnemyType;
	public NewCombatActorSpec.ActorType CustomCombatEnemyType2;
	public bool CustomCombatSingleEnemy;
	public EnemiesDB.EnemyAge CustomCombatEnemyAge;
	public int CustomCombatEnemyLevel;
	public bool CustomCombatForceRandomCondition;
	public NewCombatConditionPot.ConditionPot CustomCombatRandomCondition2;
	public bool ShowAllModifiers;
}
