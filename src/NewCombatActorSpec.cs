/*
 * Per-battle state for a combatant, the fixed per-type and per-level definition behind it, and an
 * inspector helper that generates or patches those definitions. NewCombatActor holds mutable
 * battle data such as HP, dice, action points, modifiers and active abilities. NewCombatActorSpec
 * holds the stats, deck, abilities and AI behaviours for one actor type at one level, plus static
 * helpers for type checks, colours and crew class mapping. NewCombatActorSpecFiller exposes
 * context-menu commands that read its own per-level lists and write new or changed entries into
 * the shared Specs.ActorSpecs and Specs.CommandSpecs arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Mutable record for one combatant in a battle; ID, IDRef, IDUniqueCharacter, IDParentActor and
/// RollIndex all start at -1 until assigned.
/// </summary>
[Serializable]
public class NewCombatActor
{
    public int ID = -1;
    public NewCombatActorSpec.ActorType Actor;
    public NewCombatManager.CombatSide Side;
    public string Name = string.Empty;
    public int Level = 0;
    public int IDRef = -1;

    public int IDUniqueCharacter = -1;      // If it's negative the actor is Unique only in the context of the battle session.

    // used for subordinates
    public int IDParentActor = -1;

    public NewCombatManager.CombatPosition Position_OLD;
    public int HP = 0;

    public List<NewCombatDice> Dices = new List<NewCombatDice>();
    /// <summary>
    /// Index into Dices; it defaults to 0, the first die once one has been added.
    /// </summary>
    public int SelectedDice = 0;

    public int RollIndex = -1;

    public List<NewCombatCommandSpec.CommandType> CommandsUsedCurrentDeck = new List<NewCombatCommandSpec.CommandType>() { };
    public int RerollCount_OLD = 0;
    public int ActionPointsLeft = 0;
    public List<NewCombatModifier> Modifiers = new List<NewCombatModifier>() { };

    public List<NewCombatAbility> ActiveAbilities = new List<NewCombatAbility>() { };

    /// <summary>
    /// Only an actor whose IDParentActor is still exactly -1 may issue commands; any other value,
    /// including 0 or other negatives, returns false.
    /// </summary>
    public bool CanIssueCommand()
    {
        return IDParentActor == -1;
    }
}

/// <summary>
/// Fixed definition of one actor type at one level; several specs can share an ActorType and differ
/// only by Level, as the filler below creates one spec per level.
/// </summary>
[Serializable]
public class NewCombatActorSpec
{
    public enum ActorType
    {
        Captain,
        Harpooner,
        Sailor,
        Scientist,
        Craftsman,
        CabinBoy,
        Whaleboat,
        Pirate,
        IndigenousWarrior,
        IndigenousShaman,
        IndigenousRower,
        IndigenousBoat,

        SpermWhale,
        BlueWhale,
        HumpbackWhale,
        GrayWhale,
        SouthernRightWhale,
        BowheadWhale,
        KillerWhale,
        Narwhal,

        Shark,
        Guard
    }

    public enum ActorCategory
    {
        Man,
        CrewMember,
        Indigenous,
        PirateGuard,
        Boat,

        SeaCreature,
        Whale,
        Shark
    }

    public ActorType Actor;
    public ActorCategory[] Categories;

    // We can associate this modifier with an ability for convenience.
    // But in the end the modifier is just generic.
    public NewCombatModifier[] BasicModifiers;

    // Common
    public string DefaultName;
    public int Level;
    public int LootLevel;
    public int ActionPoints;
    public int HPMax;

    //JUST FOR SEA CREATURES, USE IT TO GENERATE WHALES RANDOM DICES
    public NewCombatDiceFace[] BaseDiceFaces_OLD;
    public NewCombatDeck Deck;

    public List<NewCombatAbilitySpec.AbilityType> Abilities;

    // AI
    public NewCombatAI.AICommandChoiceBehaviour AICommandSpecialRule_OLD;
    public NewCombatAI.AIInspirationChoiceBehaviour AIInspirationBehaviour_OLD;
    public NewCombatAI.AITargetChoiceBehaviour[] AITargetSpecialRules_OLD;
    public NewCombatAI.AITargetChoiceBehaviour AIGroupBehaviour;
    public NewCombatAI.AITargetChoiceBehaviour AIRound1Behaviour;
    public NewCombatAI.AITargetChoiceBehaviour AIRound1PlusBehaviour;

    public int Blubber;
    public int Meat;

    public int BaseDamage;

    public int Ek;

    ///////////
    /// METHODS
    ///////////

    public static bool IsSeaCreature(ActorType actor)
    {
        // Decides by ActorType alone: the eight whale types and Shark return true, while every
        // human, boat and Guard returns false. GetDicePointsFromLevel checks the Categories array
        // instead, so the two disagree for a spec whose categories do not match its type.
        return
            actor == ActorType.SpermWhale ||
            actor == ActorType.BlueWhale ||
            actor == ActorType.HumpbackWhale ||
            actor == ActorType.GrayWhale ||
            actor == ActorType.SouthernRightWhale ||
            actor == ActorType.BowheadWhale ||
            actor == ActorType.KillerWhale ||
            actor == ActorType.Narwhal ||
            actor == ActorType.Shark;
    }

    /// <summary>
    /// Returns a hex RGBA string for Harpooner, Sailor, Scientist and Craftsman only; every other
    /// actor type, including Captain and CabinBoy, falls through to the #000000ff string.
    /// </summary>
    public static string GetStringColorFromActor(ActorType actor)
    {
        switch(actor)
        {
            case ActorType.Harpooner:
                {
                    return "#ce0000ff";
                }
            case ActorType.Sailor:
                {
                    return "#0000ceff";
                }
            case ActorType.Scientist:
                {
                    return "#00702eff";
                }
            case ActorType.Craftsman:
                {
                    return "#da9a00ff";
                }
        }
        return "#000000ff";
    }

    /// <summary>
    /// Specs whose Categories include SeaCreature get 0 at every level; all others get level minus
    /// one, so level 1 gives 0 and level 4 gives 3. Categories must be set, because LINQ Contains
    /// on a null array throws.
    /// </summary>
    public int GetDicePointsFromLevel(int level)
    {
        if(Categories.Contains(ActorCategory.SeaCreature))
        {
            return 0;
        }

        return level - 1;
    }

    /// <summary>
    /// Maps the five crew class types to their matching actor types; any other ClassType value
    /// falls back to Captain.
    /// </summary>
    public static ActorType FromClass(CrewClassDB.ClassType classType)
    {
        switch(classType)
        {
            case CrewClassDB.ClassType.CabinBoy:
                return ActorType.CabinBoy;
            case CrewClassDB.ClassType.Craftsman:
                return ActorType.Craftsman;
            case CrewClassDB.ClassType.Harpooner:
                return ActorType.Harpooner;
            case CrewClassDB.ClassType.Sailor:
                return ActorType.Sailor;
            case CrewClassDB.ClassType.Scientist:
                return ActorType.Scientist;
        }

        return ActorType.Captain;
    }
}

/// <summary>
/// MonoBehaviour whose context-menu commands, run from the inspector, edit the Specs data. Its
/// per-level lists (HPs, BaseDamages, LootLevels, Meats, Blubbers, Decks) are read by a zero-based
/// index, so entry i describes the i-th generated spec.
/// </summary>
public class NewCombatActorSpecFiller : MonoBehaviour
{
    public NewCombatSpecs Specs;

    public bool HasUnique;
    public NewCombatActorSpec.ActorType Actor;
    public string ActorName;
    public List<NewCombatActorSpec.ActorCategory> Categories;
    public List<int> BaseDamages;
    public List<int> HPs;
    public List<int> Meats;
    public List<int> Blubbers;
    public List<int> LootLevels;
    public NewCombatAI.AITargetChoiceBehaviour AIGroupBehaviour;
    public NewCombatAI.AITargetChoiceBehaviour AIRound1Behaviour;
    public NewCombatAI.AITargetChoiceBehaviour AIRound1PlusBehaviour;
    public NewCombatAI.AIInspirationChoiceBehaviour[] AIInspirationBehaviours;
    public NewCombatDiceFace[] BaseDice;
    public LevelAbility[] Abilities;
    public NewCombatDeck[] Decks;
    public NewCombatCommandPrerequisite Prerequisite;
    public NewCombatCommandSpec.CommandType[] Commands;

    public int Ek;

    ///////////
    /// METHODS
    ///////////

    [ContextMenu("Fill Ek")]
    void FillEk()
    {
        // Sets Ek on every spec of the chosen Actor across all levels; the specs are class
        // instances held in Specs.ActorSpecs, so changing them through the filtered list edits
        // them in place.
        List<NewCombatActorSpec> spec = Specs.ActorSpecs.Where(s => s.Actor == Actor).ToList();

        spec.ForEach(a => a.Ek = Ek);
    }

    [ContextMenu("Dump Actor Specs With No Ek")]
    void DumpActorSpecsWithNoEk()
    {
        // Logs the actor type once per spec whose Ek is still 0, so an actor with several level
        // specs shows up several times.
        foreach (var s in Specs.ActorSpecs)
        {
            if (s.Ek == 0)
            {
                Debug.Log(s.Actor.ToString());
            }
        }
    }

    [ContextMenu("Fix Sea Creatures Decks")]
    void FixSeaCreaturesDecks()
    {
        // Deck index i is matched to the spec with Level == i, which fits the zero-based levels
        // FillSeaCreatures writes; a level with no spec is skipped, and only the first match per
        // level is replaced.
        for (int i = 0; i < Decks.Length; ++i)
        {
            var spec = Specs.ActorSpecs.FirstOrDefault(s => s.Actor == Actor && s.Level == i);

            if (spec == null)
                continue;

            spec.Deck = new NewCombatDeck(Decks[i]);
        }
    }

    [ContextMenu("Fill Sea Creatures")]
    void FillSeaCreatures()
    {
        // Generates levels 0 to 4, or 0 to 5 when HasUnique is set; LootLevels, HPs, Meats,
        // Blubbers, BaseDamages and Decks each need at least that many entries, or indexing
        // throws.
        int maxNumber = HasUnique ? 6 : 5;

        List<NewCombatActorSpec> actorSpecs = new List<NewCombatActorSpec>();
        for (int i = 0; i < maxNumber; ++i)
        {
            NewCombatActorSpec temp = new NewCombatActorSpec();
            temp.Actor = Actor;
            temp.DefaultName = ActorName;
            temp.Categories = Categories.ToArray();
            temp.Level = i;
            temp.LootLevel = LootLevels[i];

            temp.ActionPoints = 1;
            temp.HPMax = HPs[i];
            temp.Meat = Meats[i];
            temp.Blubber = Blubbers[i];
            temp.BaseDamage = BaseDamages[i];

            temp.AIGroupBehaviour = AIGroupBehaviour;
            temp.AIRound1Behaviour = AIRound1Behaviour;
            temp.AIRound1PlusBehaviour = AIRound1PlusBehaviour;

            // Abilities accumulate by level: an entry with MinLevel 2 goes to levels 2, 3 and 4
            // (and 5 with HasUnique), but never to 0 or 1.
            temp.Abilities = Abilities
                .Where(a => i >= a.MinLevel)
                .Select(a => a.Ability)
                .ToList();
            temp.Deck = Decks[i];

            actorSpecs.Add(temp);
        }

        // Existing specs stay first and the new ones are appended after them; nothing removes
        // earlier specs for the same Actor, so running the command twice leaves two sets of
        // levels.
        actorSpecs.InsertRange(0, Specs.ActorSpecs);
        Specs.ActorSpecs = actorSpecs.ToArray();
    }

    /// <summary>
    /// Generator variant with no context menu that fills the _OLD dice and AI fields and leaves
    /// Abilities empty and Deck unset. Each level copies every dice face of the SpermWhale spec at
    /// the same level, and First throws if that spec is missing, so SpermWhale specs for levels 0
    /// to maxNumber - 1 must already exist.
    /// </summary>
    void FillSeaCreatures_OLD()
    {
        int maxNumber = HasUnique ? 6 : 5;

        List<NewCombatActorSpec> actorSpecs = new List<NewCombatActorSpec>();
        for (int i = 0; i < maxNumber; ++i)
        {
            NewCombatActorSpec temp = new NewCombatActorSpec();
            temp.Actor = Actor;
            temp.DefaultName = ActorName;
            temp.Categories = Categories.ToArray();
            temp.Level = i;
            temp.LootLevel = LootLevels[i];

            temp.ActionPoints = 1;
            temp.HPMax = HPs[i];
            temp.Meat = Meats[i];
            temp.Blubber = Blubbers[i];

            temp.AIGroupBehaviour = AIGroupBehaviour;
            temp.AIRound1Behaviour = AIRound1Behaviour;
            temp.AIRound1PlusBehaviour = AIRound1PlusBehaviour;

            NewCombatActorSpec sperm = Specs.ActorSpecs.First(s => s.Actor == NewCombatActorSpec.ActorType.SpermWhale && s.Level == i);
            temp.BaseDiceFaces_OLD = new NewCombatDiceFace[sperm.BaseDiceFaces_OLD.Length];
            for (int j = 0; j < sperm.BaseDiceFaces_OLD.Length; ++j)
            {
                temp.BaseDiceFaces_OLD[j] = new NewCombatDiceFace(sperm.BaseDiceFaces_OLD[j]);
            }

            temp.Abilities = new List<NewCombatAbilitySpec.AbilityType>();

            temp.AICommandSpecialRule_OLD = NewCombatAI.AICommandChoiceBehaviour.StandardRule;
            // AIInspirationBehaviours also needs at least maxNumber entries.
            temp.AIInspirationBehaviour_OLD = AIInspirationBehaviours[i];
            temp.AITargetSpecialRules_OLD = new NewCombatAI.AITargetChoiceBehaviour[0];
            temp.BaseDamage = BaseDamages[i];

            actorSpecs.Add(temp);
        }

        actorSpecs.InsertRange(0, Specs.ActorSpecs);
        Specs.ActorSpecs = actorSpecs.ToArray();
    }

    [ContextMenu("Fill Humans")]
    void FillHumans()
    {
        // The level count comes from HPs.Count, and every other per-level list must be at least
        // that long. Stored levels are 1-based (i + 1), while the lists and MinLevel use the
        // zero-based i.
        int maxNumber = HPs.Count;

        List<NewCombatActorSpec> actorSpecs = new List<NewCombatActorSpec>();
        for (int i = 0; i < maxNumber; ++i)
        {
            NewCombatActorSpec temp = new NewCombatActorSpec();
            temp.Actor = Actor;
            temp.DefaultName = ActorName;
            temp.Categories = Categories.ToArray();
            temp.Level = i + 1;
            temp.LootLevel = LootLevels[i];

            temp.ActionPoints = 1;
            temp.HPMax = HPs[i];
            temp.BaseDamage = BaseDamages[i];

            temp.AIGroupBehaviour = AIGroupBehaviour;
            temp.AIRound1Behaviour = AIRound1Behaviour;
            temp.AIRound1PlusBehaviour = AIRound1PlusBehaviour;

            temp.Abilities = new List<NewCombatAbilitySpec.AbilityType>();
            // From Level 10 on (i >= 9) only abilities whose MinLevel equals i are kept, instead
            // of the cumulative set. Example: i = 3 gives Level 4 with every ability of MinLevel 0
            // to 3, while i = 9 gives Level 10 with only the MinLevel 9 abilities.
            if (temp.Level > 9)
            {
                temp.Abilities = Abilities
                    .Where(a => i == a.MinLevel)
                    .Select(a => a.Ability)
                    .ToList();
            }
            else
            {
                temp.Abilities = Abilities
                    .Where(a => i >= a.MinLevel)
                    .Select(a => a.Ability)
                    .ToList();
            }

            temp.Deck = Decks[i];

            actorSpecs.Add(temp);
        }

        actorSpecs.InsertRange(0, Specs.ActorSpecs);
        Specs.ActorSpecs = actorSpecs.ToArray();
    }

    [ContextMenu("Set Action Points")]
    void SetActionPointsToAll()
    {
        // Applies to every spec of every actor type, not only the selected Actor.
        foreach(var s in Specs.ActorSpecs)
        {
            s.ActionPoints = 1;
        }
    }

    [ContextMenu("Set Default Name")]
    void SetDefaultName()
    {
        // Unlike the action-points command, this touches only specs of the selected Actor, at
        // every level.
        Specs.ActorSpecs.Where(s => s.Actor == Actor).ToList().ForEach(s => s.DefaultName = ActorName);
    }

    [ContextMenu("Add Prerequisite To Commands")]
    void AddPrerequisiteToCommands()
    {
        // For each command spec whose type is in Commands, any prerequisite with the same
        // Prerequisite2 value is removed before a new one built from Prerequisite is added, so
        // rerunning replaces it instead of stacking copies. Prerequisites must be non-null,
        // because ToList on null throws.
        foreach(var command in Specs.CommandSpecs)
        {
            if(Commands.Contains(command.Command))
            {
                var prerequisites = command.Prerequisites.ToList();
                prerequisites.RemoveAll(p => p.Prerequisite2 == Prerequisite.Prerequisite2);
                prerequisites.Add(new NewCombatCommandPrerequisite(Prerequisite));
                command.Prerequisites = prerequisites.ToArray();
            }
        }
    }
}

/// <summary>
/// MinLevel is compared with the generators' zero-based loop index, not the stored Level; for
/// humans, where Level is i + 1, MinLevel 2 first applies at Level 3.
/// </summary>
[Serializable]
public class LevelAbility
{
    public NewCombatAbilitySpec.AbilityType Ability;
    public int MinLevel;
}
