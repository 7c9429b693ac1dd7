/*
 * Defines serializable victory conditions whose win and fail UnityEvents can point at
 * CombatOutcomeHandler methods, and the handler that evaluates them against the CombatState given
 * to Init. Handler methods report through the public out_Result field instead of a return value.
 * Some methods only ever set it to true, so a caller has to reset it before invoking a callback
 * and read it afterwards.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class CombatOutcomeCondition
{
    public enum VictoryType {
        DefeatAll,
        Resist,
        DefeatAllInRounds,
        KillSpecial,
    }
    public enum ParameterType {
        NoParameter,
        VictoryParameter,
        SpecialCreatureName,
    }

    public VictoryType Victory;
    public string Name;
    public string Description;
    
    public ParameterType ParamType;

    public UnityEngine.Events.UnityEvent WinConditionCallback;
    public UnityEngine.Events.UnityEvent FailConditionCallback;
}

public class CombatOutcomeHandler : MonoBehaviour
{
    public void Init( CombatUtils utils ) {
        State = utils.State;
    }
    
    public void NoFailCondition()
    {
        out_Result = false;
    }

    public void DefeatAll_WinCondition()
    {
        // Only non-boat enemies count, and an enemy is alive while it has no Dead status.
        var alive = State.Actors.Where(a => a.Side == CombatState.CombatSide.Enemy && !CombatActorSpec.IsBoat( a.Actor ))
            .Where(a => a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0)
            .ToList();
        out_Result = alive.Count == 0;
    }

    public bool out_Result;
    private CombatState State;

    public void ResistRounds_WinCondition() {
        // Turns the result true from the second-to-last parameter turn onward while the enemy side
        // attacks. For example, with a parameter of 3, this happens from Turn 2.
        if( State.Turn >= State.VictoryConditionParameter - 1 && State.AttackingSide == CombatState.CombatSide.Enemy) {
            out_Result = true;
        }
    }
    
    /// <summary>
    /// The win check is the same as DefeatAll. The round limit lives in the fail condition.
    /// </summary>
    public void DefeatAllInRounds_WinCondition()
    {
        DefeatAll_WinCondition();
    }

    public void DefeatAllInRounds_FailCondition()
    {
        if (State.Turn >= State.VictoryConditionParameter - 1 && State.AttackingSide == CombatState.CombatSide.Enemy)
        {
            out_Result = true;
        }
    }

    public void KillSpecial_WinCondition() {
        // Special enemies are those whose IDUniqueCharacter is not -1. The result is true when
        // none of them is alive, which includes the case where there are none at all.
        var alive = State.Actors.Where(a => a.Side == CombatState.CombatSide.Enemy && a.IDUniqueCharacter != -1)
            .ToList();
        out_Result = alive.Count(e => e.ActiveStatuses
            .Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0) == 0;
    }
}
