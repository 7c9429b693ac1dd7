/*
 * Holds a combat command together with a float value and the whale AI attack movement phase it
 * belongs to.
 */
using UnityEngine;
using System;

[Serializable]
public class CommandSolution {
    public CombatCommand command;
    public float value;
    public WhaleCombatAIController.AttackMovementPhase phase;

    public CommandSolution(CombatCommand c, float v, WhaleCombatAIController.AttackMovementPhase p) {
        this.command = c;
        this.value = v;
        this.phase = p;
    }
}
