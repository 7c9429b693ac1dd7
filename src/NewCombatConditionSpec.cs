/*
 * Describes a combat condition: its modifiers, its begin-turn and end-turn effects, and its name
 * and description. It also declares the prerequisite kinds and the list of condition types.
 */
using System.Collections.Generic;
[System.Serializable]
public class NewCombatConditionSpec
{
	public ConditionType Condition;
	public List<NewCombatActorSpec.ActorCategory> Targets_OLD;
	public List<NewCombatActorSpec.ActorType> TargetActors_OLD;
	public NewCombatModifier[] Modifiers;
	public NewCombatEffectWithTarget[] BeginTurnEffects;
	public NewCombatEffectWithTarget[] EndTurnEffects;
	public PrerequisiteType Prerequisite_OLD;
	public int PrerequisiteParameter_OLD;
	public PrerequisiteType PickingCondition_OLD;
	public int PickingConditionParameter_OLD;
	public string Name;
	public string Description;

	/// <summary>
	/// Also used as the type of PickingCondition_OLD.
	/// </summary>
	public enum PrerequisiteType { NoPrerequisite, ShipInModifier, OnlyForced }

	public enum ConditionType
	{
		ClearWaters,
		ColdWaters,
		SeaIce,
		IceShard,
		FreakWave,
		Whirlpool,
		TallWave,
		FairWind,
		AdverseWind,
		SlightSea,
		Shoals,
		PointyRock,
		Rocks,
		FogBank,
		ThickFog,
		Mirage,
		Lightning,
		HeavyDrizzle,
		DirtyWaters,
		Seagulls,
		AgainstTheSun,
		DistantCall,
		ClearSky,
		UnexpectedRoll,
		StrayBullet,
		UnexpectedWave,
		Shoals_Canoe,
		UnfavorableCurrent}
}
