/*
 * Names every combat ability, with display text and a flag for whether it has a dice face; the
 * records are serializable so they can be edited as data.
 */
using UnityEngine;
using System;

[Serializable]
public class CombatAbilitySpec
{

    /// <summary>
    /// A Special dice face stores one of these as its int Value and prints its name, so members are
    /// identified by position: inserting or reordering them changes what stored values mean.
    /// </summary>
    [Serializable]
    public enum AbilityType
    {
        /// <summary>
        /// NoAbility is the first member, so it is what the default value of a field, or a face
        /// Value of 0, maps to.
        /// </summary>
        NoAbility,

        ThickSkin,
        Charge,
        SharpTeeth,

        DeepDiver,
        BeyondNature,
        Unstoppable,
        Breach,

        GiantOfTheSea,
        ForceOfNature,

        BubbleNetSpiral,

        FastingCreature,

        PeduncleThrow,

        OpportunisticAttack,
        ThickHead,

        Lobtail,

        ExperiencedMigrant,

        ParasiticArmor,
        CallousHead,

        TailSlap,

        MaternalInstinct,

        CrashDive,

        ArcticExplorer,

        Lunge,

        ThePowerOfLove,

        MassiveSkull,

        LearningPath,
        GroupHunting,
        Spyhop,

        PowerfulGrip,
        SpiritOfTheWolf,
        WinterSoldier,

        Tusk,
        Fencing,
        Joust,

        Ambush,
        Bite,
        BloodFrenzy,
        DeadlyJaws,

        Boarding,
        CoveringFire,
        NoQuarter,
        SharpenedSpears,
        TillTheLastGasp,
        WarriorTrance,

        FrenzyOfRaven,
        WarChant,
        MiracleOintment,
        AncestorsProtection,
        BackToLife,

        PointingThePrey,
        NoFear,
        SixthSense,

        Fastener,

        PerfectShot,
        ThinkingTwice,
        HeadShot,
        QuickTurn,

        EvasiveManeuver,
        SmoothHelmsman,

        Bandages,
        FirstAid,
        NearDeathExperience,

        DeRerumAnimalia,

        Strong,
        Weak,
        Swimmer,
        NonSwimmer,

        KahekiliSpear,
        GardinerRevolver,
        HaidaOars,
        WascoNecklace,
        RavenMedallion,
        RavenSpear,

        TheDevilsTouch,

        MilitaryTraining
    }

    public AbilityType Ability;
    public string Name;
    public string Description;
    public bool HasDiceFace;

}
