/*
 * Defines special combat rules and their behaviour when the side switches. Init fills
 * OnSwitchSideCallbacks_OLD through Utils.GetActionsFromEnum with the "OnSwitchSide_" prefix over
 * SpecialRule. KeepEnemySlotsFilled tops the living enemies back up from Manager.ActorsSubstitutes
 * and removes the dead ones.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using System;

[System.Serializable()]
public class NewCombatSpecialRuleSpec
{
    public enum SpecialRule
    {
        KeepEnemySlotsFilled,
        StartEnemySlotsFilled,
        ForceEllwoodOnPlayerSide,
        OnlyCaptainDeployed,
        NoRetreat,
        NoRule,
        CaptainMustBeDeployed
    }

    public SpecialRule Rule;

    public NewCombatManager Manager;

    public List<NewCombatEffect> StartDeploymentEffects;
    public List<NewCombatEffect> EndTurnEffects;

    public UnityAction[] OnSwitchSideCallbacks_OLD;

    public NewCombatSpecialRuleSpec()
    {

    }

    public void Init()
    {
        OnSwitchSideCallbacks_OLD = Utils.GetActionsFromEnum<SpecialRule>(this, "OnSwitchSide_");
    }

    private void OnSwitchSide_KeepEnemySlotsFilled()
    {
        if (Manager.Side_OLD == NewCombatManager.CombatSide.Enemy)
        {
            // Dead enemies are collected before the new actors are added, so only the earlier dead
            // are removed at the end.
            List<NewCombatActor> deadActors = Manager.Actors.Where(
                a => a.Side == NewCombatManager.CombatSide.Enemy && Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();

            // Aims for three living enemies. For example, with one alive, two substitutes are
            // added. Mathf.Max stops a negative count when more than three are alive.
            int missingEnemies = Mathf.Max(0, 3 - Manager.Actors.Count(
                a => a.Side == NewCombatManager.CombatSide.Enemy && !Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)));

            for (int i = 0; i < missingEnemies; i++)
            {
                NewCombatActor newActor = Utils.GetRandomListElement<NewCombatActor>(Manager.ActorsSubstitutes);
                // Each drawn substitute leaves the pool, so it cannot be drawn twice.
                Manager.ActorsSubstitutes.Remove(newActor);
                // The ID is computed from the IDs already in Actors at this point, which include
                // the substitutes added earlier in the loop.
                newActor.ID = Utils.GetFirstAvailableInt(Manager.Actors.Select(a => a.ID).ToArray());
                Manager.Actors.Add(newActor);
            }
            Manager.RemoveActorsFromCombat(deadActors);
        }
    }
}
