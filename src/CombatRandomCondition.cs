/*
 * Serializable data for one random combat condition: which condition it is, a single effect with
 * an integer parameter, and a prerequisite plus a separate picking condition. The prerequisite and
 * the picking condition both use PrerequisiteType values, each with its own integer parameter.
 * Name and EffectDescription hold display text.
 */
using UnityEngine;

[System.Serializable]
public class CombatRandomCondition
{
    public enum ConditionType
    {
        CalmWaters,
        Fog,
        SeaSmoke,
        Rocks,
        LightningStorm,
        Shoals,
        Darkness,
        AgainstTheWind,
        FairWind,
        ClearWater,
        DirtyWater,
        Icebergs,
        SlightSea,
        Seagulls,
        RoughWaters,
        Storm,
        ColdWaters,
        PerilousSeabed,
        UnknownPlace,
    }

    public enum ConditionEffectType
    {
        NoEffect,
        HumanAttacksBonus,
        CreaturesOffensiveRollsBonus,
        LightningChance,
        CreaturesSpecialDiceSideNotWorking,
        HumanSpecialDiceNotWorking,
        HumansDamageBonusPerc,
        WhaleboatRollsAgainstCreatureBonus,
        WhaleboatDefenseBonus,
        WhaleboatAttackCreatureBonus,
        DamageOnFallingInSea,
        PlayerSpecialDiceNotWorking
    }

    public enum PrerequisiteType
    {
        NoPrerequisite,
        ShipInModifier,
        OnlyForced
    }

    public ConditionType Condition;

    public ConditionEffectType Effect;
    /// <summary>
    /// Its meaning depends on the chosen Effect.
    /// </summary>
    public int EffectParameter;
    public PrerequisiteType Prerequisite;
    public int PrerequisiteParameter;

    public PrerequisiteType PickingCondition;
    public int PickingConditionParameter;

    public string Name;
	public string EffectDescription;
}
