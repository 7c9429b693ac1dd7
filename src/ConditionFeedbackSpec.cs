/*
 * Serializable record that links a combat condition and its effect types to hover and click GUI
 * types and to an ordered list of animation behaviours.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ConditionFeedbackSpec
{
    public NewCombatConditionSpec.ConditionType Condition;

    public NewCombatEffectSpec.EffectType2[] Effects;

    public Combat2GUIManager.CombatGUIType[] OnHover;
    public Combat2GUIManager.CombatGUIType[] OnClick;

    [HeavyDutyInspector.ReorderableList(true)]
    public List<AnimationBehaviourSpec> Behaviours;
}
