/*
 * Holds combat configuration as public, Unity-serialized fields on a component: arrays of spec
 * objects for actors, commands, statuses, abilities, outcomes, random conditions and special
 * rules, followed by numeric bonuses, thresholds, multipliers, chances and enemy point values.
 */
using UnityEngine;

public class CombatSpecs : MonoBehaviour
{
	/// <summary>
	/// Actor specs are split over three arrays: a general one plus separate whale and enemy arrays.
	/// </summary>
	public CombatActorSpec[] ActorSpecs;
	public CombatWhaleActorSpec[] WhaleActorSpecs;
	public CombatEnemyActorSpec[] EnemyActorSpecs;

	public CombatCommandSpec[] CommandSpecs;
	
    public CombatActorStatus[] StatusSpecs;

	public CombatAbilitySpec[] AbilitySpecs;

	public CombatOutcomeCondition[] OutcomeSpecs;
	public CombatRandomCondition[] ConditionSpecs;

	/// <summary>
	/// Each entry pairs a SpecialRule value with an end-phase UnityEvent.
	/// </summary>
	public CombatSpecialRuleSpec[] SpecialRuleSpecs;

	public float BleedingDamageMultiplier;

	public int BubbleNetSpiralAttackBonus;
	public int LearningPathAttackBonus;
	public int GroupHuntingAttackBonus;
	public int BloodFrenzyAttackBonus;
	public int PointingThePreyAttackBonus;
	public int FastenDefenseBonus;
	public int CoverDefenseBonus;
	public int ThickSkinDefenseBonus;
	public int EvasiveManeuverDefenseBonus;

	public int FastingCreatureRollBonus;
	public int ExperienceMigrantRollBonus;
	public int ThePowerOfLoveRollBonus;
	public int MaternalInstinctRollBonus;
	public int ArcticExplorerRollBonus;
	public int SpyhopRollBonus;
	public int BoardingRollBonus;
	public int WarChantRollBonus;
	/// <summary>
	/// Unlike the float damage multipliers below, this multiplier is an int.
	/// </summary>
	public int AmbushRollMultiplier;

	public float SharpTeethDamageMultiplier;
	public float BandagesDamageMultiplierBonus;
	public float ThickHeadDamageMultiplierBonus;
	public float StrongDamageMultiplierBonus;
	public float WeakDamageMultiplierBonus;
	public float WarriorTranceDamageMultiplier;
	public int ParasiticArmorAttackThreshold;
	public int MassiveSkullAttackThreshold;
	public int PowerfulGripAttackThreshold;
	public int WarriorTranceAttackThreshold;
	public int FencingDefenseThreshold;
	public int HaidaOarsDefenseThreshold;
	public int DeepDiverDefenseThreshold;

	public float BackToLifeHealthMultiplier;
	public float RavenMedallionIgnoreDamageChance;

	public float LightningChance;
	public int LightningDamage;
	public int ColdWatersDamage;

	/// <summary>
	/// The min and max values form a float range for challenge rating.
	/// </summary>
	public float MinChallengeRating;
	public float MaxChallengeRating;
	public int SeaCreaturesEnemyPoints;
	public int PiratesEnemyPoints;
	public int WarCanoesEnemyPoints;

	/// <summary>
	/// These thresholds are floats, unlike the int attack and defense thresholds above.
	/// </summary>
	public float AIOintment1InjuredHPRatioThreshold;
	public float AIOintment2InjuredHPRatioThreshold;
}
