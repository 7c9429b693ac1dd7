/*
 * Chooses commands for every enemy actor that has a card when Think is called. When the enemy side
 * attacks, each actor tries its special rule, then its group behaviour, then its round-based
 * target choice, then a random target, and stops at the first one the handler reports as applied.
 * When defending, it uses its defense choice. Handler is found in OnLevelLoaded and must be set
 * before Think runs. The serializable classes pair one of these choice values with a UnityEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CombatAI : MonoBehaviour
{
    public enum SpecialRuleType
    {
        None,
        MenAtSea,
        Bleeding,
        Ointment
    }

    public enum TargetChoiceType
    {
        Random,
        Position,
        Response,
        TillDeath
    }

    public enum GroupBehaviourType
    {
        None,
        Spread,
        Alpha
    }

    public enum DefenseChoiceType
    {
        Random,
        Highest
    }

    public CombatState State;
    public CombatUtils CombatUtils;

    private CombatAIHandler Handler;

    private void OnLevelLoaded()
    {
        Handler = FindObjectOfType<CombatAIHandler>();
        Handler.Init(CombatUtils);
    }

    /// <summary>
    /// For an actor with the Joust ability, assigns its first attack command in the current
    /// commands again.
    /// </summary>
    private void CheckForDoubleAttack(CombatActor actor)
    {
        if (actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Joust))
        {
            Combat2Command attackCommand = State.CurrentCommands.FirstOrDefault(c => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDIssuer == actor.ID);
            if (attackCommand != null)
            {
                State.AssignCommand(attackCommand);
            }
        }
    }

    public void Think()
    {
        List<CombatActor> cards = CombatUtils.GetActorsWithCard(CombatState.CombatSide.Enemy);
        foreach (CombatActor actor in cards)
        {
            CombatEnemyActorSpec enemyActorSpec = CombatUtils.GetActorSpec(actor) as CombatEnemyActorSpec;
            // A man on a whaleboat has no enemy spec, so it borrows one from a targetable man: a
            // shaman if there is one, otherwise a random man. With no targetable men the actor is
            // skipped.
            if (enemyActorSpec == null)
            {
                // it's a man on a whaleboat... overriding AI "hardcoded" rules...
                List<CombatActor> targettableMenOnWhaleboat = CombatUtils.GetTargettableMenOnWhaleboat(actor);
                if (targettableMenOnWhaleboat.Count == 0)
                    continue;

                CombatActor priestOnWhaleboat =
                    targettableMenOnWhaleboat.FirstOrDefault(m => m.Actor == CombatActorSpec.ActorType.IndigenousShaman);
                if (priestOnWhaleboat != null)
                    enemyActorSpec = CombatUtils.GetActorSpec(priestOnWhaleboat) as CombatEnemyActorSpec;
                else
                    enemyActorSpec =
                        CombatUtils.GetActorSpec(Utils.GetRandomListElement(targettableMenOnWhaleboat)) as CombatEnemyActorSpec;
            }

            if (State.AttackingSide == CombatState.CombatSide.Enemy)
            {
                // Every successful branch ends in CheckForDoubleAttack, so Joust applies whichever
                // rule chose the target.
                if (Handler.ApplySpecialRuleBehaviour(enemyActorSpec.SpecialRule, actor))
                {
                    CheckForDoubleAttack(actor);
                }
                else
                if (cards.Count > 1 && enemyActorSpec.GroupBehaviour != GroupBehaviourType.None && Handler.ApplyGroupBehaviour(enemyActorSpec.GroupBehaviour, actor))
                {
                    CheckForDoubleAttack(actor);
                }
                else if (State.Turn == 0 && Handler.ApplyTargetBehaviour(enemyActorSpec.Round1TargetChoice, actor))
                {
                    CheckForDoubleAttack(actor);
                }
                else if (State.Turn > 0 && Handler.ApplyTargetBehaviour(enemyActorSpec.Round1PlusTargetChoice, actor))
                {
                    CheckForDoubleAttack(actor);
                }
                else if (Handler.ApplyTargetBehaviour(TargetChoiceType.Random, actor))
                {
                    CheckForDoubleAttack(actor);
                }
            }
            else
            {
                Handler.ApplyDefenseBehaviour(enemyActorSpec.DefenseTargetChoice, actor);
            }
        }
    }
}

/// <summary>
/// Each callback class maps one choice value to a UnityEvent that can be set in the inspector.
/// </summary>
[Serializable]
public class GroupBehaviourCallback
{
    public CombatAI.GroupBehaviourType GroupBehaviour;
    public UnityEngine.Events.UnityEvent Callback;
}

[Serializable]
public class TargetBehaviourCallback
{
    public CombatAI.TargetChoiceType TargetChoice;
    public UnityEngine.Events.UnityEvent Callback;
}

[Serializable]
public class DefenseBehaviourCallback
{
    public CombatAI.DefenseChoiceType DefenseChoice;
    public UnityEngine.Events.UnityEvent Callback;
}

[Serializable]
public class SpecialRuleCallback
{
    public CombatAI.SpecialRuleType SpecialRule;
    public UnityEngine.Events.UnityEvent Callback;
}
