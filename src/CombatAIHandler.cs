/*
 * Turns AI behaviour choices into combat commands for enemy actors by dispatching to callbacks
 * held in four lists, each keyed by a behaviour or rule enum. Init must run first, since every
 * callback reads State and CombatUtils. Each Apply method stores the issuer in in_Issuer, clears
 * out_Result, invokes the first matching entry's Callback and returns out_Result. The
 * parameterless callbacks below therefore take their input and hand back their result through
 * these two fields. A callback that finds nothing to do leaves out_Result false, and the caller
 * sees that as the behaviour not applying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class CombatAIHandler : MonoBehaviour
{
    /// <summary>
    /// Each list is searched in order and only the first entry matching the requested enum runs; an
    /// enum with no entry makes the Apply method return false without invoking anything.
    /// </summary>
    public List<GroupBehaviourCallback> GroupBehaviourCallbacks;
    public List<TargetBehaviourCallback> TargetBehaviourCallbacks;
    public List<DefenseBehaviourCallback> DefenseBehaviourCallbacks;
    public List<SpecialRuleCallback> SpecialRuleCallbacks;

    private CombatUtils CombatUtils;
    private CombatState State;
    private CombatActor in_Issuer;
    private bool out_Result;

    public void Init(CombatUtils utils)
    {
        CombatUtils = utils;
        State = utils.State;
    }

    public bool ApplyGroupBehaviour(CombatAI.GroupBehaviourType behaviour, CombatActor issuer)
    {
        in_Issuer = issuer;
        out_Result = false;

        foreach (GroupBehaviourCallback gbcb in GroupBehaviourCallbacks)
            if (behaviour == gbcb.GroupBehaviour)
            {
                gbcb.Callback.Invoke();
                return out_Result;
            }

        return false;
    }

    public bool ApplyTargetBehaviour(CombatAI.TargetChoiceType behaviour, CombatActor issuer)
    {
        in_Issuer = issuer;
        out_Result = false;

        foreach (TargetBehaviourCallback gbcb in TargetBehaviourCallbacks)
            if (behaviour == gbcb.TargetChoice)
            {
                gbcb.Callback.Invoke();
                return out_Result;
            }

        return false;
    }

    public bool ApplyDefenseBehaviour(CombatAI.DefenseChoiceType behaviour, CombatActor issuer)
    {
        in_Issuer = issuer;
        out_Result = false;

        foreach (DefenseBehaviourCallback gbcb in DefenseBehaviourCallbacks)
            if (behaviour == gbcb.DefenseChoice)
            {
                gbcb.Callback.Invoke();
                return out_Result;
            }

        return false;
    }

    public bool ApplySpecialRuleBehaviour(CombatAI.SpecialRuleType specialRule, CombatActor issuer)
    {
        in_Issuer = issuer;
        out_Result = false;

        foreach (SpecialRuleCallback gbcb in SpecialRuleCallbacks)
            if (specialRule == gbcb.SpecialRule)
            {
                gbcb.Callback.Invoke();
                return out_Result;
            }

        return false;
    }

    public void Target_Random()
    {
        // Picks any possible target on the Player side, with no condition on position or history,
        // and issues the issuer's attack command against it.
        CombatActor targetActor = Utils.GetRandomListElement(CombatUtils.GetPossibleAITargets(CombatState.CombatSide.Player));
        CombatCommandSpec.CommandType actType = CombatUtils.GetAttackCommandForActor(in_Issuer);
        out_Result = State.AssignCommand(actType, in_Issuer, targetActor);
    }

    public void Target_Position()
    {
        List<CombatActor> ownOnBoard = CombatUtils.GetActorsWithCard(CombatState.CombatSide.Enemy);
        // The issuer's index among Enemy actors with cards is used as a position and matched
        // against Player targets at that same index; if the issuer is not in that list, IndexOf
        // gives -1 and that value is passed on as is.
        int ownPos = ownOnBoard.IndexOf(in_Issuer);
        List<CombatActor> possibleTargets = CombatUtils.GetPossibleAITargetsAtPosition(CombatState.CombatSide.Player, ownPos);

        // With no target at that position, out_Result stays false.
        if (possibleTargets.Count > 0)
        {
            CombatCommandSpec.CommandType actType = CombatUtils.GetAttackCommandForActor(in_Issuer);
            out_Result = State.AssignCommand(actType, in_Issuer, Utils.GetRandomListElement(possibleTargets));
        }
    }

    public void Target_Response()
    {
        // Collects this turn's memory items where the issuer was hit, so it retaliates against one
        // of those attackers chosen at random; misses do not count.
        List<CombatMemoryItem> targetMemItems = State.MemoryItems.Where(
            m => m.Turn == State.Turn &&
                 m.Action == CombatMemoryItem.ActionType.AttackHit &&
                 m.IDTarget == in_Issuer.ID).ToList();

        if (targetMemItems.Count > 0)
        {
            CombatMemoryItem targetMemItem = Utils.GetRandomListElement(targetMemItems);
            // First throws if no actor has the recorded issuer ID, so the attacker must still be
            // in State.Actors.
            CombatActor targetActor = State.Actors.First(a => a.ID == targetMemItem.IDIssuer);

            CombatCommandSpec.CommandType actType = CombatUtils.GetAttackCommandForActor(in_Issuer);
            out_Result = State.AssignCommand(actType, in_Issuer, targetActor);
        }
    }

    public void Target_TillDeath()
    {
        // Takes the earliest memory item in list order where the issuer attacked, hit or missed,
        // and keeps pressing that same target for the rest of the combat.
        CombatMemoryItem firstAttacked = State.MemoryItems.FirstOrDefault(
            m => (m.Action == CombatMemoryItem.ActionType.AttackHit ||
                  m.Action == CombatMemoryItem.ActionType.AttackMissed) &&
                  m.IDIssuer == in_Issuer.ID);

        if (firstAttacked != null)
        {
            List<CombatActor> possibleTargets = CombatUtils.GetPossibleAITargets(CombatState.CombatSide.Player);
            CombatActor targetActor = State.Actors.First(a => a.ID == firstAttacked.IDTarget);

            // Once the first target is no longer among the possible Player targets, the behaviour
            // stops applying and reports false instead of choosing another target.
            if (!possibleTargets.Contains(targetActor))
            {
                out_Result = false;
                return;
            }

            CombatCommandSpec.CommandType actType = CombatUtils.GetAttackCommandForActor(in_Issuer);
            out_Result = State.AssignCommand(actType, in_Issuer, targetActor);
        }
    }

    public void Defense_Random()
    {
        // Only commands already queued this turn that attack the issuer count; with none, there is
        // nothing to dodge.
        List<Combat2Command> attackOnSelfCommands = State.CurrentCommands.Where(
            c => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDTargets.Contains(in_Issuer.ID)).ToList();

        if (attackOnSelfCommands.Count == 0)
        {
            out_Result = false;
            return;
        }

        Combat2Command targetCommand = Utils.GetRandomListElement(attackOnSelfCommands);
        CombatActor srcActor = State.Actors.First(a => a.ID == targetCommand.IDIssuer);

        // Unlike the attack helpers, the dodge command is chosen from the issuer's actor type, and
        // it is aimed at the attacker's actor.
        CombatCommandSpec.CommandType actType = CombatUtils.GetDodgeCommandForActor(in_Issuer.Actor);

        out_Result = State.AssignCommand(actType, in_Issuer, srcActor);
    }

    public void Defense_Highest()
    {
        // Same filter as Defense_Random, but the dodge is aimed at the attacker whose command
        // could deal the most damage to the issuer.
        List<Combat2Command> attackOnSelfCommands = State.CurrentCommands.Where(
            c => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDTargets.Contains(in_Issuer.ID)).ToList();

        if (attackOnSelfCommands.Count == 0)
        {
            out_Result = false;
            return;
        }

        Combat2Command maxDmgCommand = null;
        // The first command is always taken, and a later one replaces it only with a strictly
        // higher damage.
        int maxDmg = 0;

        foreach (Combat2Command curCommand in attackOnSelfCommands)
        {
            //boat: check position of issuer
            CombatActor issuer = State.Actors.First(a => a.ID == curCommand.IDIssuer);
            // A boat's damage is estimated from its child actor, the one whose IDParentActor is
            // the boat and who sits at the Bow for an attack; First throws if no such child
            // exists.
            if (CombatActorSpec.IsBoat(issuer.Actor))
            {
                if (CombatCommandSpec.IsAttackCommand(curCommand.Command))
                    issuer = State.Actors.First(a => a.IDParentActor == issuer.ID && a.Position == CombatActorSpec.CombatPosition.Bow);
                else
                    issuer = State.Actors.First(a => a.IDParentActor == issuer.ID && a.Position == CombatActorSpec.CombatPosition.Rudder);
            }

            int curDmg = CombatUtils.GetMaxDamage(issuer, curCommand, in_Issuer);
            // For damages 3, 5 and 5 in that order, the second command wins, because the third
            // only ties.
            if (maxDmgCommand == null || curDmg > maxDmg)
            {
                maxDmg = curDmg;
                maxDmgCommand = curCommand;
            }
        }

        CombatActor srcActor = State.Actors.First(a => a.ID == maxDmgCommand.IDIssuer);
        CombatCommandSpec.CommandType actType = CombatUtils.GetDodgeCommandForActor(in_Issuer.Actor);
        out_Result = State.AssignCommand(actType, in_Issuer, srcActor);
    }

    public void Group_Spread()
    {
        // Keeps only Player targets that no attack command queued this turn already targets, so
        // group members spread their attacks over different targets.
        List<CombatActor> unattackedEnemies = CombatUtils.GetPossibleAITargets(CombatState.CombatSide.Player).Where(
            a => State.CurrentCommands.Count(
                c => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDTargets.Contains(a.ID)) == 0).ToList();

        // When every target is already attacked, the behaviour does not apply.
        if (unattackedEnemies.Count == 0)
        {
            out_Result = false;
            return;
        }

        CombatActor targetActor = Utils.GetRandomListElement(unattackedEnemies);
        CombatCommandSpec.CommandType actType = CombatUtils.GetAttackCommandForActor(in_Issuer);
        out_Result = State.AssignCommand(actType, in_Issuer, targetActor);
    }

    public void Group_Alpha()
    {
        // The alpha is whichever Enemy actor with a card GetMaxLevelActor returns; the alpha
        // itself cannot follow itself, so it gets false.
        CombatActor alphaActor = CombatUtils.GetMaxLevelActor(CombatUtils.GetActorsWithCard(CombatState.CombatSide.Enemy));
        if (alphaActor == in_Issuer)
        {
            out_Result = false;
            return;
        }

        // Other members copy the alpha's target, so this only applies after the alpha's attack
        // command is already queued; otherwise it returns false.
        Combat2Command attackAlpha = State.CurrentCommands.FirstOrDefault(
            c => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDIssuer == alphaActor.ID);

        if (attackAlpha == null)
        {
            out_Result = false;
            return;
        }

        //Even if multiple, the attack is the same: take the first
        CombatActor targetActor = State.Actors.First(a => a.ID == attackAlpha.IDTargets.First());

        CombatCommandSpec.CommandType actType = CombatUtils.GetAttackCommandForActor(in_Issuer);
        out_Result = State.AssignCommand(actType, in_Issuer, targetActor);
    }

    public void Special_MenAtSea()
    {
        // Limits attacks to Player targets carrying a ManAtSea status; with none, out_Result stays
        // false.
        List<CombatActor> targets = CombatUtils.GetPossibleAITargets(CombatState.CombatSide.Player).Where(
            a => a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0).ToList();

        if (targets.Count > 0)
        {
            CombatActor targetActor = Utils.GetRandomListElement(targets);
            CombatCommandSpec.CommandType actType = CombatUtils.GetAttackCommandForActor(in_Issuer);
            out_Result = State.AssignCommand(actType, in_Issuer, targetActor);
        }
    }

    public void Special_Bleeding()
    {
        // A target qualifies when it is Bleeding itself or when any of the men
        // GetTargettableMenOnWhaleboat returns for it is Bleeding, so a whaleboat can be picked
        // because of its crew.
        List<CombatActor> targets = CombatUtils.GetPossibleAITargets(CombatState.CombatSide.Player).Where(
            a => a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Bleeding) > 0 ||
                 CombatUtils.GetTargettableMenOnWhaleboat(a).Count(
                     m => m.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Bleeding) > 0) > 0).ToList();

        if (targets.Count > 0)
        {
            CombatActor targetActor = Utils.GetRandomListElement(targets);
            CombatCommandSpec.CommandType actType = CombatUtils.GetAttackCommandForActor(in_Issuer);
            out_Result = State.AssignCommand(actType, in_Issuer, targetActor);
        }
    }

    public void Special_Ointment()
    {
        // Self-targeted: the issuer uses MiracleOintment on itself whenever DoesCanoeNeedOintment
        // says so, and otherwise the rule does not apply.
        if (CombatUtils.DoesCanoeNeedOintment(in_Issuer))
        {
            out_Result = State.AssignCommand(CombatCommandSpec.CommandType.MiracleOintment, in_Issuer, in_Issuer);
        }
    }
}
