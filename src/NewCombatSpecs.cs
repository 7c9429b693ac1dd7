/*
 * Scene component that holds every inspector-configured combat spec array and the tuning numbers
 * for challenge rating, enemy points, loot, money and prestige. Awake initializes the effect,
 * status, target, prerequisite, outcome and special-rule specs so their callbacks are bound before
 * combat uses them. GetActorSpec resolves an actor's spec by type and level. Context-menu helpers
 * rebuild or patch the spec arrays in the editor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class NewCombatSpecs : MonoBehaviour
{
    public NewCombatActorSpec[] ActorSpecs;
    
    public NewCombatAbilitySpec[] AbilitySpecs;
    public NewCombatCommandSpec[] CommandSpecs;
    public NewCombatPrerequisiteSpec[] PrerequisiteSpecs;
    public NewCombatCommandCategorySpec[] CommandCategorySpecs;
    public NewCombatStatusSpec[] StatusSpecs;
    public NewCombatEffectSpec[] EffectSpecs;
    public NewCombatTargetSpec[] TargetSpecs;
    public NewCombatOutcomeSpec[] OutcomeSpecs;
    public NewCombatConditionSpec[] ConditionSpecs;
    public NewCombatConditionPot[] ConditionPots;
    public NewCombatSpecialRuleSpec[] SpecialRulesSpecs;
    public NewCombatPhaseSpec[] PhaseSpecs;

    public float MinChallengeRating;
    public float MaxChallengeRating;

    public int SeaCreaturesEnemyPoints;
    public int PiratesEnemyPoints;
    public int WarCanoesEnemyPoints;

    public int WarCanoeMinECRFactorLoot;
    public int WarCanoeMaxECRFactorLoot;
    public List<ShipDB.ResourceType> WarCanoeResources;
    public int WarCanoeMinECRFactorMoney;
    public int WarCanoeMaxECRFactorMoney;

    public int PirateMinECRFactorLoot;
    public int PirateMaxECRFactorLoot;
    public List<ShipDB.ResourceType> PirateResources;
    public int PirateMinECRFactorMoney;
    public int PirateMaxECRFactorMoney;

    public int NoQuarterPirateLevelOffset;

    public int PrestigeBonusWin;
    public int PrestigeBonusEscape;

    public int AbyssCloakChancePerTurnAfterImmunitySilenced;

    void Awake()
    {
        // Each array must be non-null, because ToList throws on null. Ability, command, condition
        // and phase specs are not initialized here.
        EffectSpecs.ToList().ForEach(s => s.Init());
        StatusSpecs.ToList().ForEach(s => s.Init());
        TargetSpecs.ToList().ForEach(s => s.Init());
        PrerequisiteSpecs.ToList().ForEach(s => s.Init());
        OutcomeSpecs.ToList().ForEach(s => s.Init());

        SpecialRulesSpecs.ToList().ForEach(s => s.Init());
    }

    public NewCombatActorSpec GetActorSpec(NewCombatActor actor)
    {
        // Prefers an exact type-and-level match. Otherwise it returns the first spec of that type
        // at any level, and First throws if the type has none.
        NewCombatActorSpec res = ActorSpecs.FirstOrDefault(a => a.Actor == actor.Actor && a.Level == actor.Level);
        if (res != null)
        {
            return res;
        }
        return ActorSpecs.First(a => a.Actor == actor.Actor);
    }

    public NewCombatActorSpec GetActorSpec(NewCombatActorSpec.ActorType actorType, int level)
    {
        // Same lookup as the overload above: exact level first, then the first spec of the type.
        NewCombatActorSpec res = ActorSpecs.FirstOrDefault(a => a.Actor == actorType && a.Level == level);
        if (res != null)
        {
            return res;
        }
        return ActorSpecs.First(a => a.Actor == actorType);
    }

    [ContextMenu("Add Default Effect Specs")]
    void AddDefaultEffectSpecs()
    {
        // Expects the manager, modifier manager and utils to sit under this object's parent. The
        // GUI manager is searched for across the whole scene.
        Transform rootTransform = transform.parent;
        NewCombatManager manager = rootTransform.gameObject.GetComponentInChildren<NewCombatManager>();
        NewCombatModifierManager modifierManager = rootTransform.gameObject.GetComponentInChildren<NewCombatModifierManager>();
        NewCombatUtils utils = rootTransform.gameObject.GetComponentInChildren<NewCombatUtils>();
        Combat2GUIManager guiManager = FindObjectOfType<Combat2GUIManager>();

        // Creates one spec for each EffectType2 value, all wired to the same managers.
        NewCombatEffectSpec.EffectType2[] allTypes = (NewCombatEffectSpec.EffectType2[])Enum.GetValues(typeof(NewCombatEffectSpec.EffectType2));

        List<NewCombatEffectSpec> newSpecs = new List<NewCombatEffectSpec>();
        for (int i = 0; i < allTypes.Length; i++)
        {
            NewCombatEffectSpec s = new NewCombatEffectSpec();
            s.Effect = allTypes[i];
            s.Manager = manager;
            s.ModifierManager = modifierManager;
            s.CombatUtils = utils;
            s.GuiManager = guiManager;
            newSpecs.Add(s);
        }

        // Replaces the whole array, so any effect specs already configured are discarded.
        EffectSpecs = newSpecs.ToArray();
    }

    [ContextMenu("Add Default Target Specs")]
    void AddDefaultTargetSpecs()
    {
        Transform rootTransform = transform.parent;
        NewCombatManager manager = rootTransform.gameObject.GetComponentInChildren<NewCombatManager>();
        NewCombatModifierManager modifierManager = rootTransform.gameObject.GetComponentInChildren<NewCombatModifierManager>();
        NewCombatUtils utils = rootTransform.gameObject.GetComponentInChildren<NewCombatUtils>();

        NewCombatTargetSpec.CombatTarget[] allTargets = (NewCombatTargetSpec.CombatTarget[])Enum.GetValues(typeof(NewCombatTargetSpec.CombatTarget));

        List<NewCombatTargetSpec> newSpecs = new List<NewCombatTargetSpec>();
        for (int i = 0; i < allTargets.Length; i++)
        {
            NewCombatTargetSpec newSpec = new NewCombatTargetSpec();            
            newSpec.Target = allTargets[i];
            newSpec.Manager = manager;
            newSpec.ModifierManager = modifierManager;
            newSpec.CombatUtils = utils;
            newSpecs.Add(newSpec);
        }

        // Also replaces the whole array, with one target spec per CombatTarget value.
        TargetSpecs = newSpecs.ToArray();
    }

    [ContextMenu("Add Missing Ability Specs")]
    void AddMissingAbilitySpecs()
    {
        NewCombatAbilitySpec.AbilityType[] allAbilities = (NewCombatAbilitySpec.AbilityType[])Enum.GetValues(typeof(NewCombatAbilitySpec.AbilityType));

        // Unlike the effect and target helpers, this keeps the existing specs and only appends
        // abilities that have no spec yet.
        List<NewCombatAbilitySpec> newSpecs = new List<NewCombatAbilitySpec>(AbilitySpecs);

        foreach (var curAbility in allAbilities)
        {
            if (AbilitySpecs.FirstOrDefault(a => a.Ability == curAbility) == null)
            {
                NewCombatAbilitySpec s = new NewCombatAbilitySpec();
                s.Ability = curAbility;
                // New entries get the enum name, a placeholder description and empty modifier and
                // effect arrays.
                s.Name = curAbility.ToString();
                s.Description = "TODO";
                s.BasicModifiers = new NewCombatModifier[0];
                s.EndTurnEffects = new NewCombatEffectWithTarget[0];
                newSpecs.Add(s);
            }
        }
        AbilitySpecs = newSpecs.ToArray();
    }

    [ContextMenu("Fix Round 1 AI")]
    void FixRound1AI()
    {
        foreach (NewCombatActorSpec actor in ActorSpecs)
        {
            // Every actor type except Pirate and Guard gets RandomChoice as its round-1 AI
            // behaviour.
            if (actor.Actor != NewCombatActorSpec.ActorType.Pirate && actor.Actor != NewCombatActorSpec.ActorType.Guard)
            {
                actor.AIRound1Behaviour = NewCombatAI.AITargetChoiceBehaviour.RandomChoice;
            }
        }
    }

    [ContextMenu("Reset Ability Dice Sides")]
    void ResetAbilityDiceSides()
    {
        foreach (NewCombatAbilitySpec ab in AbilitySpecs)
        {
            // Clears the dice side on every ability spec, with no filtering.
            ab.DiceSide = NewCombatDice.FaceType.Empty;
        }
    }

    [ContextMenu("Fix Status Modifiers Source")]
    void FixStatusModifiersSource()
    {
        foreach (var spec in StatusSpecs)
        {
            // Sets the source to Status on every base modifier of every status spec.
            spec.BaseModifiers.ToList().ForEach(m =>
            {
                m.Modifier.Source = NewCombatEffectSpec.EffectSource.Status;
            });
        }
    }
}
