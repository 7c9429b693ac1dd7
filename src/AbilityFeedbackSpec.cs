/*
 * Serializable record that links one ability, its combat target, its effect types and enemy
 * encounters to the GUI types used on hover and click and to an ordered list of animation
 * behaviours.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AbilityFeedbackSpec {

    public NewCombatAbilitySpec.AbilityType Ability;

    public NewCombatTargetSpec.CombatTarget Target;
    public NewCombatEffectSpec.EffectType2[] Effects;

    public EnemiesDB.EnemyType[] Encounters;

    public Combat2GUIManager.CombatGUIType[] OnHover;
    public Combat2GUIManager.CombatGUIType[] OnClick;

    [HeavyDutyInspector.ReorderableList(true)]
    public List<AnimationBehaviourSpec> Behaviours;
}
