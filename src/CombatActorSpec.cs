/*
 * Classifies combat actor types into groups such as crew, boats, humans and sea creatures, and
 * holds per-type dice settings. The static predicates compare against fixed sets of enum members,
 * so a new ActorType belongs to no group until it is added to the matching checks.
 */
using UnityEngine;
using System;

[Serializable]
public class CombatActorSpec
{
    /// <summary>
    /// The grouping comments below mirror the static predicates; as with other serialized enums,
    /// member order fixes the stored int values.
    /// </summary>
    [Serializable]
    public enum ActorType
    {
        //CrewMembers
        Captain,
        Harpooner,
        Sailor,
        Scientist,
        Craftsman,
        CabinBoy,

        //Boats
        Whaleboat,

        //Crew-hostiles
        Pirate,

        //Indigenous people
        IndigenousWarrior,
        IndigenousShaman,
        IndigenousRower,
        IndigenousBoat,

        //Sea Creatures
        SpermWhale,
        BlueWhale,
        HumpbackWhale,
        GrayWhale,
        SouthernRightWhale,
        BowheadWhale,
        KillerWhale,
        Narwhal,
        Shark,

        //Government-hostiles
        Guard,
    }

    [Serializable]
    public enum CombatPosition
    {
        /// <summary>
        /// Bow and Rudder are used to find the child actor of a boat seated in that position.
        /// </summary>
        Bow,
        Oars,
        Rudder,
        Deck,
        Escaped,
        AtSea
    }

    public ActorType Actor;
    public string Name;
    public int BaseCombatDiceFaces;
    public DiceMultiplier CombatDiceMultiplier;
    public int BaseHealDiceFaces;
    public DiceMultiplier HealDiceMultiplier;

    [Serializable]
    public enum DiceMultiplier
    {
        None,
        Hunting,
        Science,
        Level,
        Size
    }

    public static bool IsCrewMember(ActorType actor)
    {
        return actor == ActorType.Captain ||
               actor == ActorType.Harpooner ||
               actor == ActorType.Sailor ||
               actor == ActorType.Scientist ||
               actor == ActorType.Craftsman ||
               actor == ActorType.CabinBoy;
    }

    public static bool IsWhaleboat(ActorType actor)
    {
        return actor == ActorType.Whaleboat;
    }

    public static bool IsPirate(ActorType actor)
    {
        return actor == ActorType.Pirate;
    }

    public static bool IsGuard(ActorType actor)
    {
        return actor == ActorType.Guard;
    }

    public static bool IsIndigenous(ActorType actor)
    {
        // IndigenousBoat is not counted here; it is a boat, matched by IsIndigenousBoat.
        return actor == ActorType.IndigenousRower ||
               actor == ActorType.IndigenousShaman ||
               actor == ActorType.IndigenousWarrior;
    }

    public static bool IsHuman(ActorType actor)
    {
        // A human is any crew member, pirate, guard, warrior, shaman or rower; boats and sea
        // creatures are not.
        return IsCrewMember(actor) ||
               IsPirate(actor) ||
               IsGuard(actor) ||
               IsIndigenous(actor);
    }

    public static bool IsEnemyOnBoard(ActorType actor)
    {
        // Pirates and guards only; indigenous actors and crew are excluded.
        return IsPirate(actor) ||
               IsGuard(actor);
    }

    public static bool IsIndigenousBoat(ActorType actor)
    {
        return actor == ActorType.IndigenousBoat;
    }

    public static bool IsBoat(ActorType actor)
    {
        // Covers both whaleboats and indigenous boats, unlike IsWhaleboat.
        return IsWhaleboat(actor) ||
               IsIndigenousBoat(actor);
    }

    public static bool IsSeaCreature(ActorType actor)
    {
        return actor == ActorType.SpermWhale ||
               actor == ActorType.BlueWhale ||
               actor == ActorType.HumpbackWhale ||
               actor == ActorType.GrayWhale ||
               actor == ActorType.SouthernRightWhale ||
               actor == ActorType.BowheadWhale ||
               actor == ActorType.KillerWhale ||
               actor == ActorType.Narwhal ||
               actor == ActorType.Shark;
    }

    public static ActorType FromClass(CrewClassDB.ClassType classType)
    {
        switch (classType)
        {
            case CrewClassDB.ClassType.CabinBoy: return ActorType.CabinBoy;
            case CrewClassDB.ClassType.Craftsman: return ActorType.Craftsman;
            case CrewClassDB.ClassType.Harpooner: return ActorType.Harpooner;
            case CrewClassDB.ClassType.Sailor: return ActorType.Sailor;
            case CrewClassDB.ClassType.Scientist: return ActorType.Scientist;
            // Any class not listed, Captain included, maps to Captain, so an unmapped new class
            // also becomes a captain.
            default: return ActorType.Captain;
        }
    }
}
