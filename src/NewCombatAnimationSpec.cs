/*
 * Serializable data types that describe combat animations and their feedback, plus a listener and
 * a runtime tracker used while they play. AnimationBehaviourSpec names one controller behaviour,
 * when it triggers, the GUI elements it addresses and loose typed parameter lists, and
 * AnimationSpec groups such behaviours under an effect type. AnimationControllerListener forwards
 * effect-resolution start and end events to a NewCombatAnimationController, and
 * RunningAnimationInstance tracks which behaviour list is running, its position, the linked
 * effect, ability or status, and its timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimationBehaviourSpec
{
    public enum TriggerType
    {
        OnStart,
        OnEnd
    }
    public NewCombatAnimationController.AnimationBehaviour Behaviour;

    public TriggerType Trigger;

    public List<Combat2GUIManager.CombatGUIType> GUITypes;
    public List<int> GUIIndexes;

    public List<string> StringParams;
    public List<int> IntParams;
    public List<float> FloatParams;
    public List<bool> BoolParams;
    public List<Color> ColorParams;
}

[Serializable]
public class AnimationSpec
{
    public NewCombatEffectSpec.EffectType2 Effect;

    [HeavyDutyInspector.ReorderableList(true)]
    public List<AnimationBehaviourSpec> Behaviours;
}

/// <summary>
/// Init must be called with a controller before any effect events arrive; otherwise Controller is
/// null and both forwarding calls throw.
/// </summary>
public class AnimationControllerListener : NewCombatListener
{
    NewCombatAnimationController Controller;
    
    public void Init(NewCombatAnimationController controller)
    {
        Controller = controller;
    }

    // Effect resolution stuff, yeah this is on top of everything :D
    public override void OnEffectsResolveStart(List<NewCombatEffect> effects)
    {
        Controller.OnEffectsResolveStart(effects);
    }

    public override void OnEffectsResolveEnd(List<NewCombatEffect> effects)
    {
        Controller.OnEffectsResolveEnd(effects);
    }
}

[Serializable]
public class AnimationTimer
{
    public float TriggerTime;
}

[Serializable]
public class EffectSpecialText
{
    public enum ParamType
    {
        None,
        ParameterInt,
        ParameterStatus,

        TargetActor,
        TargetCommand,
        Issuer,

    }
    public NewCombatEffectSpec.EffectType2 Effect;

    [TextArea]
    public string Format;

    public ParamType ParameterType;
    public int ParameterIndex;
}

[Serializable]
public class EffectSpecialGraphic
{
    public enum SpecialGraphicCase
    {
        Default,
        TargetHasStatus
    }
    public NewCombatEffectSpec.EffectType2 Effect;

    public NewCombatManager.CombatSide TargetSide;
    public EnemiesDB.EnemyType[] Encounters;
    
    public string[] Triggers;

    public SpecialGraphicCase SpecialCase;
    public int SpecialCaseParam;
}

public class RunningAnimationInstance
{
    public List<AnimationBehaviourSpec> RunningBehaviours;
    public int CurBehaviourIndex;

    public NewCombatEffect Effect;
    public NewCombatAbility Ability;
    public NewCombatStatus Status;

    public List<AnimationTimer> Timers;

    /// <summary>
    /// Starts idle: no behaviour list, index -1 so no behaviour is current, no linked effect,
    /// ability or status, and an empty timer list ready for Add.
    /// </summary>
    public RunningAnimationInstance()
    {
        RunningBehaviours = null;
        CurBehaviourIndex = -1;

        Effect = null;
        Ability = null;
        Status = null;

        Timers = new List<AnimationTimer>();
    }
}
