using System;
using UnityEngine;

/// <summary>
/// A combat that a quest starts: the enemy, the victory condition, special rules, conditions,
/// unique characters and forced or excluded enemy levels.
/// </summary>
[System.Serializable]
public class QuestCombat
{
	public QuestsSpecsDB.QuestType QuestType;
	public int QuestNumber;
	public int CombatNumber;
	public CombatActorSpec.ActorType EnemyType;
	public NewCombatActorSpec.ActorType EnemyType2;
	public CombatOutcomeCondition.VictoryType Victory;
	public NewCombatOutcomeSpec.VictoryType Victory2;
	public int VictoryParameter;
	public float ChallengeRating;
	public CombatSpecialRuleSpec.SpecialRule[] SpecialRules;
	public NewCombatSpecialRuleSpec.SpecialRule[] SpecialRules2;
	public bool ForceRandomCondition;
	public NewCombatConditionPot.ConditionPot ForcedRandomCondition2;
	public UniqueCharactersDB.CharacterID[] SpecialCharactersID;
	public int[] ForcedEnemyLevels;
	public int[] LevelsToExclude;
}
