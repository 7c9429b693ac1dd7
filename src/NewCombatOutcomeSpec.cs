/*
 * Holds one combat outcome rule and decides from live combat state whether the player has won or
 * lost. Init uses Utils.GetActionFromEnum to bind WinConditionCallback and FailConditionCallback
 * from the Victory value with the "Win_" and "Fail_" prefixes. Each callback reads Manager,
 * CombatUtils and in_Parameter and writes its result to out_Win or out_Fail. The caller reads
 * those fields after invoking the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using System.Linq;

[System.Serializable()]
public class NewCombatOutcomeSpec
{
    public enum VictoryType
    {
        DefeatAll,
        Resist,
        DefeatAllInRounds,
        KillSpecial
    }
    public VictoryType Victory;
    public string Name;
    public string Description;

    public enum ParameterType
    {
        NoParameter,
        VictoryParameter,
        SpecialCreatureName
    }
    public ParameterType ParamType;

    public UnityAction WinConditionCallback;
    public UnityAction FailConditionCallback;

    public NewCombatManager Manager;
    public NewCombatUtils CombatUtils;

    public int in_Parameter;

    public bool out_Win;
    public bool out_Fail;

    public NewCombatOutcomeSpec()
    {

    }

    public void Init()
    {
        WinConditionCallback = Utils.GetActionFromEnum<VictoryType>(Victory, this, "Win_");
        FailConditionCallback = Utils.GetActionFromEnum<VictoryType>(Victory, this, "Fail_");
    }

    public void Win_DefeatAll()
    {
        // Counts enemies that are neither boats nor dead, so boats never block a DefeatAll win.
        List<NewCombatActor> actorsToRemove = Manager.Actors.Where(a => a.Side== NewCombatManager.CombatSide.Enemy && !CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) && !Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();
        out_Win = actorsToRemove.Count == 0;
    }

    public void Win_Resist()
    {
        // The check is inclusive, so with in_Parameter 5 the player wins from turn 5 onward.
        out_Win = Manager.Turn >= in_Parameter;
    }

    public void Win_DefeatAllInRounds()
    {
        Win_DefeatAll();
    }

    public void Fail_DefeatAllInRounds()
    {
        // Uses the same turn threshold as Resist, but here reaching it means failure, so the
        // enemies must be cleared before then.
        out_Fail = Manager.Turn >= in_Parameter;
    }

    public void Win_KillSpecial()
    {
        // Looks at actors on every side, so any living actor with IDUniqueCharacter other than -1
        // blocks the win.
        out_Win = (Manager.Actors.FirstOrDefault(a => !Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) && a.IDUniqueCharacter != -1)) == null;
    }
}
