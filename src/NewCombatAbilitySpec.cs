/*
 * Serializable definition of one combat ability: its enum identity, display name and description,
 * a dice face paired with a list of enemy encounters, generic modifiers, and effects with targets
 * that belong to end of turn.
 */
using UnityEngine;
using System;

[Serializable]
public class NewCombatAbilitySpec
{
    /// <summary>
    /// Unity stores enum fields as integers, so inserting a member anywhere but the end shifts the
    /// stored value of every later member in existing data.
    /// </summary>
    public enum AbilityType
    {
        Fasten,
        PainMaster,
        Blind,
        CoveringFire,
        Cannon,
        Grenade,
        Rebalance,
        TechnicalSupport,
        EvasiveManeuver,
        PerfectBalancing,
        ConfusingManeuver,
        EmergencyKit,
        Bandages,
        Resuscitation,
        InVivoTesting,

        DeRerumAnimalia,
        KahekiliSpear,
        GardinerRevolver,
        HaidaOars,
        WascoNecklace,
        RavenMedallion,
        RavenSpear,
        ThickSkin,
        BeyondNature,
        Unstoppable,
        FastingCreature,
        ExperiencedMigrant,
        MaternalBond,
        MassiveSkull,
        
        LearningPath,
        SpiritOfTheWolf,
        PowerOfLove,

        DeadlyJaws,
        Boarding,
        DevilsTouch,
        NoMercy,
        SharpenedSpears,
        FrenzyOfRaven,
        HolyHands,

        Strong,
        Weak,
        Swimmer,
        NonSwimmer,

        NoAbility
    }

    public enum DiceSideType
    {
        NoDice,
        Always,
        OnlyOnSea,
        OnlyOnDeck
    }

    public AbilityType Ability;

    public string Name;
    public string Description;

    public NewCombatDice.FaceType DiceSide;
    public EnemiesDB.EnemyType[] DiceSideEncounters;

    // We can associate this modifier with an ability for convenience.
    // But in the end the modifier is just generic.
    public NewCombatModifier[] BasicModifiers;

    public NewCombatEffectWithTarget[] EndTurnEffects;

    /// <summary>
    /// Parameterless constructor leaves every field at its default: Ability starts as Fasten, the
    /// zero-valued first member, and the strings and arrays stay null until set.
    /// </summary>
    public NewCombatAbilitySpec(){}
}
