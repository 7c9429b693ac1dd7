/*
 * Serializable record that links a status type, a Causer flag, a combat target and effect types to
 * hover and click GUI types and to an ordered list of animation behaviours.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class StatusFeedbackSpec
{
    public NewCombatStatusSpec.StatusType Status;

    public bool Causer;

    public NewCombatTargetSpec.CombatTarget Target;
    public NewCombatEffectSpec.EffectType2[] Effects;

    public Combat2GUIManager.CombatGUIType[] OnHover;
    public Combat2GUIManager.CombatGUIType[] OnClick;

    [HeavyDutyInspector.ReorderableList(true)]
    public List<AnimationBehaviourSpec> Behaviours;
}
