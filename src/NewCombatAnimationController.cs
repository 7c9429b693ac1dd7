/*
 * Turns resolved combat effects, GUI hovers and GUI clicks into queued feedback sequences: each
 * matching condition, ability, status or effect spec becomes a RunningAnimationInstance that holds
 * a list of behaviour steps. Update first drops expired timers, then advances each instance step
 * by step, calling a Callback_ handler to start a step and a CheckEnd_ handler to ask whether it
 * is done, and finally removes instances whose list has run out. Every handler is a parameterless
 * delegate looked up by enum value, so inputs and results pass through the shared in_ and out_
 * fields, which are set right before each dispatch and read right after. Ability, status and
 * condition rules use the same pattern to decide whether a spec's feedback applies to the current
 * effect or GUI element. Context-menu methods rewrite or inspect the serialized spec lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using System.Collections;

/// <summary>
/// Awake dereferences Manager and the handlers reach the scene through Manager, GUIManager,
/// TextManager, EffectManager, Specs and CombatUtils, so these serialized references have to be
/// assigned on the component.
/// </summary>
public class NewCombatAnimationController : MonoBehaviour {

    /// <summary>
    /// Step kinds an AnimationBehaviourSpec can hold. Each value is cast to int to index Behaviours
    /// and BehaviourEnds, and the handlers in this class follow the prefix plus member name
    /// pattern, for example Callback_WaitSeconds and CheckEnd_WaitSeconds for WaitSeconds. Unity
    /// serializes enum fields as integers, so inserting a member before existing ones changes what
    /// stored specs mean.
    /// </summary>
    public enum AnimationBehaviour {
        SetGameObjectActive,
        WaitSeconds,
        WaitAnimationEnd,
        StartAnimationOnComponent,
        SetZOrderGroup,
        StartAnimationOnComponentDelay,
        StartAnimationOnTargetActor,
        StartAnimationOnTargetActorDelay,
        StartTextAnimationOnTargetActor,
        StartEffectTextAnimationOnTargetActor,
        WaitTextEnd,
        StartAnimationOnCommandEffect,
        StartAnimationOnCommandEffectAIOnly,
        StartEffectGraphicsAnimationOnTargetActor,
        WaitGraphicEffectsEnd,
        ForceGUIUpdate,
        MoveComponentToActor,
        StartAbilityAnimationOnTargetActor,
        StartAnimationOnTargetCommand,
        StartAnimationOnCommandParameter,
        StartTextAnimationOnIssuerActor,
        StartEffectTextAnimationOnIssuerActor,
        StartStatusAnimationOnTargetActor,
        StartAnimationOnTargetRope,
    }

    /// <summary>
    /// Feedback per effect type; the resolve methods use only the first spec whose Effect equals
    /// the effect's Effect2, so a second spec for the same type is never reached.
    /// </summary>
    public List<AnimationSpec> AnimationSpecs;
    /// <summary>
    /// Feedback tied to a battlefield condition; only the first spec matching
    /// Manager.RandomCondition is considered for effects, hovers and clicks.
    /// </summary>
    public List<ConditionFeedbackSpec> ConditionFeedbackSpecs;
    /// <summary>
    /// Ability-driven feedback, matched by effect type and encounter type for effects and by GUI
    /// type for hover and click; every matching spec can add its own instance.
    /// </summary>
    public List<AbilityFeedbackSpec> AbilityFeedbackSpecs;
    /// <summary>
    /// Status-driven feedback; Causer decides whether the effect and hover checks look for the
    /// actor that caused the status or the actor that has it.
    /// </summary>
    public List<StatusFeedbackSpec> StatusFeedbackSpecs;
    /// <summary>
    /// Text templates for effect-driven floating text, searched by effect type in
    /// GetTextFromEffect.
    /// </summary>
    public List<EffectSpecialText> EffectTexts;
    /// <summary>
    /// Graphic effect entries per effect type, filtered by encounter and target side in
    /// GetAnimTriggerFromEffect.
    /// </summary>
    public List<EffectSpecialGraphic> EffectGraphics;
    public NewCombatManager Manager;
    public Combat2GUIManager GUIManager;
    public NewCombatSpecs Specs;
    public NewCombatUtils CombatUtils;
    public FloatingTextManager2 TextManager;
    public CombatGraphicEffectsManager EffectManager;
    /// <summary>
    /// TypeAddedRemoved, TargetAddedRemoved and BehaviourToCheck are read in this class only by the
    /// context-menu tools.
    /// </summary>
    public Combat2GUIManager.CombatGUIType TypeAddedRemoved;
    public NewCombatTargetSpec.CombatTarget TargetAddedRemoved;
    public AnimationBehaviour BehaviourToCheck;

    /// <summary>
    /// Created in Awake and registered with Manager so that combat events reach this controller.
    /// </summary>
    private AnimationControllerListener Listener;
    /// <summary>
    /// Handler tables filled in Awake, one delegate per enum value and indexed by that value cast
    /// to int; the handler methods below are only reached through these tables.
    /// </summary>
    private UnityAction[] Behaviours;
    private UnityAction[] BehaviourEnds;
    private UnityAction[] GraphicEffectsSpecialCaseCallbacks;
    private UnityAction[] ConditionEffectChecks;
    private UnityAction[] ConditionOnHoverChecks;
    private UnityAction[] ConditionOnClickChecks;
    private UnityAction[] AbilityEffectChecks;
    private UnityAction[] AbilityOnHoverChecks;
    private UnityAction[] AbilityOnClickChecks;
    private UnityAction[] StatusEffectChecks;
    private UnityAction[] StatusOnHoverChecks;
    private UnityAction[] StatusOnClickChecks;

    /// <summary>
    /// Live sequences. An instance stays here until its RunningBehaviours is set to null, and its
    /// position in this list is also used by the WaitSeconds and Delay steps to stagger timing.
    /// </summary>
    private List<RunningAnimationInstance> CurrentInstances;
    /// <summary>
    /// Argument fields for the parameterless handlers: the caller sets the in_ fields the handler
    /// reads, presets the matching out_ field, invokes the delegate, then reads the out_ field.
    /// Values persist between dispatches, so a handler should rely only on fields its caller has
    /// just set.
    /// </summary>
    private NewCombatEffect in_Effect;
    private AnimationBehaviourSpec in_Behaviour;
    private RunningAnimationInstance in_Instance;
    private EffectSpecialGraphic in_SpecialCaseGraphic;
    private CombatButtonGUIComponent in_GuiComponent;
    private NewCombatActor in_ActorAbilityStatus;
    /// <summary>
    /// Callers preset out_Finished, out_ConditionCheck and out_AbilityStatusCheck to true and
    /// out_SpecialCaseMet to false, so a handler that leaves its field untouched yields that
    /// default.
    /// </summary>
    private bool out_Finished;
    private bool out_SpecialCaseMet;
    private bool out_ConditionCheck;
    private bool out_AbilityStatusCheck;

    /// <summary>
    /// Builds the listener and all handler tables once; CurrentInstances is created here, so Update
    /// and the public queries depend on Awake having run.
    /// </summary>
    private void Awake() {
        Listener = new AnimationControllerListener();
        Listener.Init(this);
        Manager.RegisterToListeners(Listener, 2);
        // Utils.GetActionsFromEnum builds each table from this instance and the prefix; for
        // example Behaviours[(int)AnimationBehaviour.WaitSeconds] is what RunBehaviour invokes for
        // a WaitSeconds step.
        Behaviours = Utils.GetActionsFromEnum<AnimationBehaviour>(this, "Callback_");
        BehaviourEnds = Utils.GetActionsFromEnum<AnimationBehaviour>(this, "CheckEnd_");
        GraphicEffectsSpecialCaseCallbacks = Utils.GetActionsFromEnum<EffectSpecialGraphic.SpecialGraphicCase>(this, "EffectSpecialCase_");
        ConditionEffectChecks = Utils.GetActionsFromEnum<NewCombatConditionSpec.ConditionType>(this, "ConditionEffect_");
        ConditionOnHoverChecks = Utils.GetActionsFromEnum<NewCombatConditionSpec.ConditionType>(this, "ConditionOnHover_");
        ConditionOnClickChecks = Utils.GetActionsFromEnum<NewCombatConditionSpec.ConditionType>(this, "ConditionOnClick_");
        AbilityEffectChecks = Utils.GetActionsFromEnum<NewCombatAbilitySpec.AbilityType>(this, "AbilityEffect_");
        AbilityOnHoverChecks = Utils.GetActionsFromEnum<NewCombatAbilitySpec.AbilityType>(this, "AbilityOnHover_");
        AbilityOnClickChecks = Utils.GetActionsFromEnum<NewCombatAbilitySpec.AbilityType>(this, "AbilityOnClick_");
        StatusEffectChecks = Utils.GetActionsFromEnum<NewCombatStatusSpec.StatusType>(this, "StatusEffect_");
        StatusOnHoverChecks = Utils.GetActionsFromEnum<NewCombatStatusSpec.StatusType>(this, "StatusOnHover_");
        StatusOnClickChecks = Utils.GetActionsFromEnum<NewCombatStatusSpec.StatusType>(this, "StatusOnClick_");
        CurrentInstances = new List<RunningAnimationInstance>();
    }

    /// <summary>
    /// Moves every stored ability spec Target at or above TargetAddedRemoved up by one, the shift
    /// needed when a CombatTarget member is inserted at that position so entries keep naming the
    /// same target. Example: with TargetAddedRemoved at 3, a stored 3 becomes 4 and a stored 2 is
    /// left alone. Only AbilityFeedbackSpecs is updated, and running it twice shifts twice.
    /// </summary>
    [ContextMenu("Fix Animations on Target Added")]
    private void FixAnimationsOnTargetAdded() {
        foreach(AbilityFeedbackSpec spec in AbilityFeedbackSpecs) {
            if (spec.Target >= TargetAddedRemoved) {
                spec.Target++;
            }
        }
    }

    /// <summary>
    /// Same shift for Combat2GUIManager.CombatGUIType values at or above TypeAddedRemoved. It
    /// covers behaviour GUITypes in AnimationSpecs, and OnHover, OnClick and behaviour GUITypes in
    /// condition and ability specs; each run shifts again.
    /// </summary>
    [ContextMenu("Fix Animations on Type Added")]
    private void FixAnimationsOnTypeAdded() {
        foreach(AnimationSpec spec in AnimationSpecs) {
            foreach(AnimationBehaviourSpec behav in spec.Behaviours) {
                if (behav.GUITypes.Count > 0) {
                    for(int i = 0; i < behav.GUITypes.Count; i++) {
                        if (behav.GUITypes[i] >= TypeAddedRemoved) {
                            behav.GUITypes[i]++;
                        }
                    }
                }
            }
        }
        foreach(ConditionFeedbackSpec spec in ConditionFeedbackSpecs) {
            // As in the GUITypes loops, the OnHover and OnClick entries at or after
            // TypeAddedRemoved are incremented.
            for(int i = 0; i < spec.OnHover.Length; i++) {
                if (spec.OnHover[i] >= TypeAddedRemoved) {
                    spec.OnHover[i]++;
                }
            }
            for(int i = 0; i < spec.OnClick.Length; i++) {
                if (spec.OnClick[i] >= TypeAddedRemoved) {
                    spec.OnClick[i]++;
                }
            }
            foreach(AnimationBehaviourSpec behav in spec.Behaviours) {
                if (behav.GUITypes.Count > 0) {
                    for(int i = 0; i < behav.GUITypes.Count; i++) {
                        if (behav.GUITypes[i] >= TypeAddedRemoved) {
                            behav.GUITypes[i]++;
                        }
                    }
                }
            }
        }
        foreach(AbilityFeedbackSpec spec in AbilityFeedbackSpecs) {
            for(int i = 0; i < spec.OnHover.Length; i++) {
                if (spec.OnHover[i] >= TypeAddedRemoved) {
                    spec.OnHover[i]++;
                }
            }
            for(int i = 0; i < spec.OnClick.Length; i++) {
                if (spec.OnClick[i] >= TypeAddedRemoved) {
                    spec.OnClick[i]++;
                }
            }
            foreach(AnimationBehaviourSpec behav in spec.Behaviours) {
                if (behav.GUITypes.Count > 0) {
                    for(int i = 0; i < behav.GUITypes.Count; i++) {
                        if (behav.GUITypes[i] >= TypeAddedRemoved) {
                            behav.GUITypes[i]++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Logs which specs contain a behaviour of kind BehaviourToCheck. Effect specs are listed on
    /// any match, while condition, ability and status specs are listed only when that behaviour
    /// also has at least one GUI type; a spec with several matching behaviours is logged once per
    /// match.
    /// </summary>
    [ContextMenu("Debug Show animations with behaviour")]
    private void DebugShowAnimationsWithBehaviour() {
        foreach(AnimationSpec spec in AnimationSpecs) {
            foreach(AnimationBehaviourSpec behav in spec.Behaviours) {
                if (behav.Behaviour == BehaviourToCheck) {
                    Debug.Log("Animation: " + spec.Effect);
                }
            }
        }
        foreach(ConditionFeedbackSpec spec in ConditionFeedbackSpecs) {
            foreach(AnimationBehaviourSpec behav in spec.Behaviours) {
                if (behav.GUITypes.Count > 0 && behav.Behaviour == BehaviourToCheck) {
                    Debug.Log("Animation Condition: " + spec.Condition);
                }
            }
        }
        foreach(AbilityFeedbackSpec spec in AbilityFeedbackSpecs) {
            foreach(AnimationBehaviourSpec behav in spec.Behaviours) {
                if (behav.GUITypes.Count > 0 && behav.Behaviour == BehaviourToCheck) {
                    Debug.Log("Animation Ability: " + spec.Ability);
                }
            }
        }
        foreach(StatusFeedbackSpec spec in StatusFeedbackSpecs) {
            foreach(AnimationBehaviourSpec behav in spec.Behaviours) {
                if (behav.GUITypes.Count > 0 && behav.Behaviour == BehaviourToCheck) {
                    Debug.Log("Animation Status: " + spec.Status);
                }
            }
        }
    }

    /// <summary>
    /// Gives every ability spec all EnemyType values as Encounters, so the encounter filter in the
    /// resolve methods always passes. The same array object is assigned to every spec.
    /// </summary>
    [ContextMenu("Add All Encounters To Ability Specs")]
    private void AddAllEncountersToAbilitySpecs() {
        var allEncounters = (EnemiesDB.EnemyType[])Enum.GetValues(typeof(EnemiesDB.EnemyType));
        foreach (var spec in AbilityFeedbackSpecs) {
            spec.Encounters = allEncounters;
        }
    }

	/// <summary>
	/// True while any instance is queued, including hover and click instances that have no effect;
	/// finished instances are removed at the end of the same Update that completes them.
	/// </summary>
	public bool IsRunning() {
        return CurrentInstances.Count > 0;
    }

    /// <summary>
    /// True when any live instance was created for this effect, whether from its condition,
    /// ability, status or effect spec.
    /// </summary>
    public bool IsEffectBusy(NewCombatEffect effect) {
        return CurrentInstances.Count(i => i.Effect == effect) > 0;
    }

    /// <summary>
    /// Distinct effects of all live instances; hover and click instances contribute a null entry
    /// because their Effect is null.
    /// </summary>
    public List<NewCombatEffect> GetEffectsBeingAnimated() {
        return CurrentInstances.Select(i => i.Effect).Distinct().ToList();
    }

    /// <summary>
    /// Asks the step's CheckEnd_ handler whether it is done. An index of -1 or one past the end
    /// counts as finished, which lets UpdateCurrentAnimations move from the not-started state into
    /// the first step. out_Finished starts true, so a step kind whose handler does not set it
    /// counts as done at once.
    /// </summary>
    private bool IsBehaviourFinished(RunningAnimationInstance instance, int behaviourIndex) {
        if (behaviourIndex == -1 || behaviourIndex >= instance.RunningBehaviours.Count)
            return true;
        in_Instance = instance;
        in_Behaviour = instance.RunningBehaviours[behaviourIndex];
        out_Finished = true;
        BehaviourEnds[(int)in_Behaviour.Behaviour]();
        return out_Finished;
    }

    /// <summary>
    /// Starts a step by dispatching to its Callback_ handler with in_Instance and in_Behaviour set;
    /// out-of-range indexes do nothing.
    /// </summary>
    private void RunBehaviour(RunningAnimationInstance instance, int behaviourIndex) {
        if (behaviourIndex == -1 || behaviourIndex >= instance.RunningBehaviours.Count) {
            return;
        }
        in_Instance = instance;
        in_Behaviour = instance.RunningBehaviours[behaviourIndex];
        Behaviours[(int)in_Behaviour.Behaviour]();
    }

	/// <summary>
	/// Advances each live instance as far as it can in one frame: while the current step reports
	/// finished, the index moves on and the next step starts immediately, so several instant steps
	/// can run in one frame. Example with WaitSeconds then ForceGUIUpdate from index -1: step 0
	/// adds a timer and its check fails, so the loop breaks; once Update has dropped the expired
	/// timer, step 0 passes, ForceGUIUpdate runs, and when the index reaches the step count the
	/// sequence closes.
	/// </summary>
	private void UpdateCurrentAnimations() {
        for(int i = 0; i < CurrentInstances.Count; i++) {
            var instance = CurrentInstances[i];
            // A null list marks an instance that has already finished; it is skipped here and
            // removed by Update.
            if (instance.RunningBehaviours == null)
                continue;

            //wait behaviour ending first
            if (instance.Timers.Count > 0)
                continue;

            // Loops until a step is still running or every step has been started and checked.
            while(instance.CurBehaviourIndex < instance.RunningBehaviours.Count) {
                if (instance.CurBehaviourIndex >= 0 && instance.CurBehaviourIndex < instance.RunningBehaviours.Count &&
                    !IsBehaviourFinished(instance, instance.CurBehaviourIndex))
                    break;

                instance.CurBehaviourIndex++;
                if (instance.CurBehaviourIndex < instance.RunningBehaviours.Count) {
                    RunBehaviour(instance, instance.CurBehaviourIndex);
                }
            }
            if (instance.CurBehaviourIndex == instance.RunningBehaviours.Count) {
                //end behaviour notify to gui manager
                if (instance.RunningBehaviours.Count > 0) {
                    // OnEffectsResolveStart keeps only OnStart steps and OnEffectsResolveEnd only
                    // OnEnd steps, so the first step's trigger tells which phase the sequence
                    // belongs to and which GUIManager callback fires. An empty list sends no
                    // notification and is simply closed.
                    var isStart = instance.RunningBehaviours[0].Trigger == AnimationBehaviourSpec.TriggerType.OnStart;
                    if (isStart)
                        GUIManager.OnEffectStartAnimationEnd(instance.Effect);
                    else 
                        GUIManager.OnEffectEndAnimationEnd(instance.Effect);
                }

                //deactivate this
                instance.RunningBehaviours = null;
                // A null list together with index -1 makes the instance inert; Update removes it
                // right after this pass.
                instance.CurBehaviourIndex = -1;
            }
        }
    }

    /// <summary>
    /// Order matters: expired timers go first so WaitSeconds steps can finish this frame, then
    /// sequences advance, and finished instances are removed only after the loop so list positions
    /// stay stable while callbacks read them with IndexOf.
    /// </summary>
    private void Update() {
        // Unscaled real time, so waits are not stretched or frozen by Time.timeScale;
        // Callback_WaitSeconds sets TriggerTime on the same clock.
        float curTime = Time.realtimeSinceStartup;
        CurrentInstances.ForEach(i => i.Timers.RemoveAll(t => curTime > t.TriggerTime));
        UpdateCurrentAnimations();
        CurrentInstances.RemoveAll(i => i.RunningBehaviours == null);
    }

    /// <summary>
    /// All feedback is skipped in auto combat, and during deployment under the OnlyCaptainDeployed
    /// rule unless the batch contains a StartCombatPhase effect. The test covers the whole list, so
    /// one such effect lets every effect in the batch animate.
    /// </summary>
    private bool HasToSkipAnimation(List<NewCombatEffect> effects) {
        return Manager.AutoCombat ||
            (
                Manager.Result == NewCombatManager.CombatResult.Deployment &&
                Manager.SpecialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.OnlyCaptainDeployed) &&
                effects.FirstOrDefault(e => e.Effect2 == NewCombatEffectSpec.EffectType2.StartCombatPhase) == null
            );
    }

    /// <summary>
    /// For each resolved effect, collects OnStart steps from up to four sources and adds one
    /// instance per match: the current condition's spec, each ability spec whose bearer is among
    /// the effect's targets, each status spec whose actor is among them, and the effect's own
    /// AnimationSpec. One effect can therefore start several parallel sequences.
    /// </summary>
    public void OnEffectsResolveStart(List<NewCombatEffect> effects) {
        if (HasToSkipAnimation(effects)) {
            return;
        }

        foreach (var effect in effects) {
            // Shared with the check handlers, which read the effect from in_Effect rather than
            // from a parameter.
            in_Effect = effect;

            //check conditions
            {
                // Only the spec for the combat's current random condition can apply, and only to
                // effect types listed in its Effects.
                var conditionSpec = ConditionFeedbackSpecs.FirstOrDefault(s => s.Condition == Manager.RandomCondition);
                if (conditionSpec != null &&
                    conditionSpec.Effects.Contains(in_Effect.Effect2)) {
                    // Preset to true so a condition without extra rules animates whenever its
                    // effect type matches.
                    out_ConditionCheck = true;
                    ConditionEffectChecks[(int)conditionSpec.Condition]();
                    if (out_ConditionCheck) {
                        var behaviours = conditionSpec.Behaviours
                            .Where(b => b.Trigger == AnimationBehaviourSpec.TriggerType.OnStart)
                            .ToList();
                        var instance = new RunningAnimationInstance();
                        instance.Effect = effect;
                        instance.RunningBehaviours = behaviours;
                        CurrentInstances.Add(instance);
                    }
                }
            }

            // Effects that come from a status do not trigger ability feedback; status and effect
            // feedback still apply to them.
            var notStatusEffect = in_Effect.Source != NewCombatEffectSpec.EffectSource.Status;

            //check abilities
            if (notStatusEffect) {
                // A spec whose Encounters lacks the current encounter type never animates here.
                foreach (var abilitySpec in AbilityFeedbackSpecs.Where(s => s.Effects.Contains(in_Effect.Effect2) && s.Encounters.Contains(CombatUtils.GetEncounterType()))) {
                    // First throws if the spec's Target has no entry in Specs.TargetSpecs, so
                    // every target used by ability specs needs one.
                    var targetSpec = Specs.TargetSpecs.First(s => s.Target == abilitySpec.Target);
                    var targets = targetSpec.GetEffectTargets(in_Effect);
                    // Only the first target that has the ability is used, so each spec adds at
                    // most one instance per effect.
                    in_ActorAbilityStatus = targets.FirstOrDefault(a => Manager.HasAbility(abilitySpec.Ability, a.ID));
                    if (in_ActorAbilityStatus != null) {
                        out_AbilityStatusCheck = true;
                        AbilityEffectChecks[(int)abilitySpec.Ability]();
                        if (out_AbilityStatusCheck) {
                            var behaviours = abilitySpec.Behaviours
                                .Where(b => b.Trigger == AnimationBehaviourSpec.TriggerType.OnStart)
                                .ToList();
                            var instance = new RunningAnimationInstance();
                            instance.Effect = effect;
                            // Binds the actor's live ability record, which
                            // GetAbilityActorObjectFromAnimation later uses to find the actor and
                            // its icon slot.
                            instance.Ability = in_ActorAbilityStatus.ActiveAbilities.First(a => a.Ability == abilitySpec.Ability);
                            instance.RunningBehaviours = behaviours;
                            CurrentInstances.Add(instance);
                        }
                    }
                }
            }

            //check status
            {
                // Unlike abilities, status specs are not filtered by encounter and also apply to
                // status-sourced effects.
                foreach (var statusSpec in StatusFeedbackSpecs.Where(s => s.Effects.Contains(in_Effect.Effect2))) {
                    var targetSpec = Specs.TargetSpecs.First(s => s.Target == statusSpec.Target);
                    var targets = targetSpec.GetEffectTargets(in_Effect);
                    // With Causer set the search is for the actor who applied the status;
                    // otherwise for the actor who has it.
                    in_ActorAbilityStatus = statusSpec.Causer ? 
                        targets.FirstOrDefault(a => Manager.HasCausedStatus(statusSpec.Status, a.ID)) :
                        targets.FirstOrDefault(a => Manager.HasStatus(statusSpec.Status, a.ID));
                    if (in_ActorAbilityStatus != null) {
                        out_AbilityStatusCheck = true;
                        StatusEffectChecks[(int)statusSpec.Status]();
                        if (out_AbilityStatusCheck) {
                            var behaviours = statusSpec.Behaviours
                                .Where(b => b.Trigger == AnimationBehaviourSpec.TriggerType.OnStart)
                                .ToList();
                            var instance = new RunningAnimationInstance();
                            instance.Effect = effect;
                            // Binds the status record that later steps use to find the actor's GUI
                            // or the rope index.
                            instance.Status = Manager.Statuses.First(s => s.IDTarget == in_ActorAbilityStatus.ID && s.Status == statusSpec.Status);
                            instance.RunningBehaviours = behaviours;
                            CurrentInstances.Add(instance);
                        }
                    }
                }
            }

            //check effects
            {
                // Effect feedback has no extra checks: any effect whose type has a spec animates,
                // with its steps in listed order.
                var spec = AnimationSpecs.FirstOrDefault(s => s.Effect == in_Effect.Effect2);
                if (spec != null) {
                    var behaviours = spec.Behaviours
                        .Where(b => b.Trigger == AnimationBehaviourSpec.TriggerType.OnStart)
                        .ToList();
                    var instance = new RunningAnimationInstance();
                    instance.Effect = effect;
                    instance.RunningBehaviours = behaviours;
                    CurrentInstances.Add(instance);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of OnEffectsResolveStart that keeps only OnEnd steps; a change to the matching rules
    /// has to be made in both methods for start and end feedback to stay consistent.
    /// </summary>
    public void OnEffectsResolveEnd(List<NewCombatEffect> effects) {
        if (HasToSkipAnimation(effects)) {
            return;
        }

        foreach (var effect in effects) {
            in_Effect = effect;

            //check conditions
            {
                var conditionSpec = ConditionFeedbackSpecs.FirstOrDefault(s => s.Condition == Manager.RandomCondition);
                if (conditionSpec != null &&
                    conditionSpec.Effects.Contains(in_Effect.Effect2)) {
                    out_ConditionCheck = true;
                    ConditionEffectChecks[(int)conditionSpec.Condition]();
                    if (out_ConditionCheck) {
                        // The checks above run again against the current combat state, so a spec
                        // can pass at resolve start and fail here, or the reverse.
                        var behaviours = conditionSpec.Behaviours
                            .Where(b => b.Trigger == AnimationBehaviourSpec.TriggerType.OnEnd)
                            .ToList();
                        var instance = new RunningAnimationInstance();
                        instance.Effect = effect;
                        instance.RunningBehaviours = behaviours;
                        CurrentInstances.Add(instance);
                    }
                }
            }

            var notStatusEffect = in_Effect.Source != NewCombatEffectSpec.EffectSource.Status;

            //check abilities
            if (notStatusEffect) {
                foreach (var abilitySpec in AbilityFeedbackSpecs.Where(s => s.Effects.Contains(in_Effect.Effect2) && s.Encounters.Contains(CombatUtils.GetEncounterType()))) {
                    var targetSpec = Specs.TargetSpecs.First(s => s.Target == abilitySpec.Target);
                    var targets = targetSpec.GetEffectTargets(in_Effect);
                    in_ActorAbilityStatus = targets.FirstOrDefault(a => Manager.HasAbility(abilitySpec.Ability, a.ID));
                    if (in_ActorAbilityStatus != null) {
                        out_AbilityStatusCheck = true;
                        AbilityEffectChecks[(int)abilitySpec.Ability]();
                        if (out_AbilityStatusCheck) {
                            var behaviours = abilitySpec.Behaviours
                                .Where(b => b.Trigger == AnimationBehaviourSpec.TriggerType.OnEnd)
                                .ToList();
                            var instance = new RunningAnimationInstance();
                            instance.Effect = effect;
                            instance.Ability = in_ActorAbilityStatus.ActiveAbilities.First(a => a.Ability == abilitySpec.Ability);
                            instance.RunningBehaviours = behaviours;
                            CurrentInstances.Add(instance);
                        }
                    }
                }
            }

            //check status
            {
                foreach (var statusSpec in StatusFeedbackSpecs.Where(s => s.Effects.Contains(in_Effect.Effect2))) {
                    var targetSpec = Specs.TargetSpecs.First(s => s.Target == statusSpec.Target);
                    var targets = targetSpec.GetEffectTargets(in_Effect);
                    in_ActorAbilityStatus = statusSpec.Causer ?
                        targets.FirstOrDefault(a => Manager.HasCausedStatus(statusSpec.Status, a.ID)) :
                        targets.FirstOrDefault(a => Manager.HasStatus(statusSpec.Status, a.ID));
                    if (in_ActorAbilityStatus != null) {
                        out_AbilityStatusCheck = true;
                        StatusEffectChecks[(int)statusSpec.Status]();
                        if (out_AbilityStatusCheck) {
                            var behaviours = statusSpec.Behaviours
                                .Where(b => b.Trigger == AnimationBehaviourSpec.TriggerType.OnEnd)
                                .ToList();
                            var instance = new RunningAnimationInstance();
                            instance.Effect = effect;
                            instance.Status = Manager.Statuses.First(s => s.IDTarget == in_ActorAbilityStatus.ID && s.Status == statusSpec.Status);
                            instance.RunningBehaviours = behaviours;
                            CurrentInstances.Add(instance);
                        }
                    }
                }
            }

            //check effects
            {
                var spec = AnimationSpecs.FirstOrDefault(s => s.Effect == in_Effect.Effect2);
                if (spec != null) {
                    var behaviours = spec.Behaviours
                        .Where(b => b.Trigger == AnimationBehaviourSpec.TriggerType.OnEnd)
                        .ToList();
                    var instance = new RunningAnimationInstance();
                    instance.Effect = effect;
                    instance.RunningBehaviours = behaviours;
                    CurrentInstances.Add(instance);
                }
            }
        }
    }

	/// <summary>
	/// Real-time feedback for the hovered GUI element: specs are matched by the element's GUI ID
	/// against their OnHover lists, and each instance gets the spec's full step list, unfiltered by
	/// trigger, with no effect attached.
	/// </summary>
	public void OnHover(CombatButtonGUIComponent comp) {
        //check condition GUI, if involved
        var conditionSpec = ConditionFeedbackSpecs.FirstOrDefault(s => s.Condition == Manager.RandomCondition);
        if (conditionSpec != null &&
            conditionSpec.OnHover.Contains((Combat2GUIManager.CombatGUIType)comp.GetGuiID())) {
            // in_GuiComponent is set only right before a check runs, for handlers that inspect the
            // hovered element.
            in_GuiComponent = comp;
            out_ConditionCheck = true;
            ConditionOnHoverChecks[(int)conditionSpec.Condition]();
            if (out_ConditionCheck) {
                var instance = new RunningAnimationInstance();
                instance.Effect = null; //real time animations are not bound to a card so are considered always
                instance.RunningBehaviours = conditionSpec.Behaviours;
                CurrentInstances.Add(instance);
            }
        }

        //check ability GUI, if involved
        // Hover feedback is not bound to an effect, so ability feedback is never suppressed here.
        {
            foreach (var abilitySpec in AbilityFeedbackSpecs.Where(s => s.OnHover.Contains((Combat2GUIManager.CombatGUIType)comp.GetGuiID()))) {
                // GetActorWithAbility yields a single actor, so each matching ability spec adds at
                // most one instance.
                in_ActorAbilityStatus = Manager.GetActorWithAbility(abilitySpec.Ability);
                if (in_ActorAbilityStatus != null) {
                    in_GuiComponent = comp;
                    out_AbilityStatusCheck = true;
                    AbilityOnHoverChecks[(int)abilitySpec.Ability]();
                    if (out_AbilityStatusCheck) {
                        var instance = new RunningAnimationInstance();
                        instance.Effect = null;
                        instance.Ability = in_ActorAbilityStatus.ActiveAbilities.First(a => a.Ability == abilitySpec.Ability);
                        instance.RunningBehaviours = abilitySpec.Behaviours;
                        CurrentInstances.Add(instance);
                    }
                }
            }
        }

        //check status GUI, if involved
        {
            // Each actor found gets its own check and instance, so one hover can start the same
            // status feedback for several actors.
            foreach(var statusSpec in StatusFeedbackSpecs.Where(s => s.OnHover.Contains((Combat2GUIManager.CombatGUIType)comp.GetGuiID()))) {
                var actorsOnHover = statusSpec.Causer ?
                        Manager.GetActorsThatCausedStatus(statusSpec.Status) :
                        Manager.GetActorsWithStatus(statusSpec.Status);
                foreach (var actor in actorsOnHover) {
                    in_ActorAbilityStatus = actor;
                    if (in_ActorAbilityStatus != null) {
                        in_GuiComponent = comp;
                        out_AbilityStatusCheck = true;
                        StatusOnHoverChecks[(int)statusSpec.Status]();
                        if (out_AbilityStatusCheck) {
                            var instance = new RunningAnimationInstance();
                            instance.Effect = null;
                            instance.Status = Manager.Statuses.First(s => s.IDTarget == in_ActorAbilityStatus.ID && s.Status == statusSpec.Status);
                            instance.RunningBehaviours = statusSpec.Behaviours;
                            CurrentInstances.Add(instance);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same matching as OnHover, but against the specs' OnClick lists and the OnClick check tables.
    /// </summary>
    public void OnClick(CombatButtonGUIComponent comp) {
        //check condition GUI, if involved
        var conditionSpec = ConditionFeedbackSpecs.FirstOrDefault(s => s.Condition == Manager.RandomCondition);
        if (conditionSpec != null &&
            conditionSpec.OnClick.Contains((Combat2GUIManager.CombatGUIType)comp.GetGuiID())) {
            in_GuiComponent = comp;
            out_ConditionCheck = true;
            ConditionOnClickChecks[(int)conditionSpec.Condition]();
            if (out_ConditionCheck) {
                var instance = new RunningAnimationInstance();
                instance.Effect = null; //real time animations are not bound to a card so are considered always
                instance.RunningBehaviours = conditionSpec.Behaviours;
                CurrentInstances.Add(instance);
            }
        }

        //check ability GUI, if involved
        // Click feedback is not bound to an effect, so ability feedback is never suppressed here.
        {
            foreach (var abilitySpec in AbilityFeedbackSpecs.Where(s => s.OnClick.Contains((Combat2GUIManager.CombatGUIType)comp.GetGuiID()))) {
                in_ActorAbilityStatus = Manager.GetActorWithAbility(abilitySpec.Ability);
                if (in_ActorAbilityStatus != null) {
                    in_GuiComponent = comp;
                    out_AbilityStatusCheck = true;
                    AbilityOnClickChecks[(int)abilitySpec.Ability]();
                    if (out_AbilityStatusCheck) {
                        var instance = new RunningAnimationInstance();
                        instance.Effect = null;
                        instance.Ability = in_ActorAbilityStatus.ActiveAbilities.First(a => a.Ability == abilitySpec.Ability);
                        instance.RunningBehaviours = abilitySpec.Behaviours;
                        CurrentInstances.Add(instance);
                    }
                }
            }
        }

        //check status GUI, if involved
        {
            foreach (var statusSpec in StatusFeedbackSpecs.Where(s => s.OnClick.Contains((Combat2GUIManager.CombatGUIType)comp.GetGuiID()))) {
                // Actors come from GetActorsWithStatus whatever the spec's Causer setting.
                var actorsOnClick = Manager.GetActorsWithStatus(statusSpec.Status);
                foreach (var actor in actorsOnClick) {
                    in_ActorAbilityStatus = actor;
                    if (in_ActorAbilityStatus != null) {
                        in_GuiComponent = comp;
                        out_AbilityStatusCheck = true;
                        StatusOnClickChecks[(int)statusSpec.Status]();
                        if (out_AbilityStatusCheck) {
                            var instance = new RunningAnimationInstance();
                            instance.Effect = null;
                            instance.Status = Manager.Statuses.First(s => s.IDTarget == in_ActorAbilityStatus.ID && s.Status == statusSpec.Status);
                            instance.RunningBehaviours = statusSpec.Behaviours;
                            CurrentInstances.Add(instance);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fires the Animator trigger at once and records the run in GUIManager.AnimationInstances
    /// under the effect, which is what CheckEnd_WaitAnimationEnd polls. The Animator has to be on
    /// the component's own GameObject, since GetComponent is used rather than a child search.
    /// </summary>
    private void AddAnimationInstance(GUIComponent guiComp, string trigger, NewCombatEffect effect) {
        var instance = new NewCombatAnimationInstance();
        instance.Component = guiComp;
        instance.TriggerName = trigger;
        instance.Effect = effect;
        var animator = instance.Component.GetComponent<Animator>();
        animator.SetTrigger(instance.TriggerName);
        instance.Started = true;
        GUIManager.AnimationInstances.Add(instance);
    }

    /// <summary>
    /// Resolves the GUI component a step acts on inside obj. With no GUITypes the component on obj
    /// itself is used; otherwise the first child component whose GUI ID equals
    /// GUITypes[guiIndexAnim], also matching GUIIndexes[guiIndexAnim] when indexes are given.
    /// guiIndexAnim picks the slot in those parallel lists, and First throws when nothing matches.
    /// </summary>
    private GUIComponent GetGUIComponentOnObjectHierarchy(AnimationBehaviourSpec behaviour, GameObject obj, int guiIndexAnim) {
        if (behaviour.GUITypes.Count == 0) {
            return obj.GetComponent<GUIComponent>();
        }
        else {
            if (behaviour.GUIIndexes.Count == 0) {
                return obj.GetAllComponentsInChildren<GUIComponent>().First(c => c.GetGuiID() == (int)behaviour.GUITypes[guiIndexAnim]);
            }
            else {
                return obj.GetAllComponentsInChildren<GUIComponent>().First(c => c.GetGuiID() == (int)behaviour.GUITypes[guiIndexAnim] && c.GetGuiIndex() == behaviour.GUIIndexes[guiIndexAnim]);
            }
        }
    }

    /// <summary>
    /// Variant whose GUI index comes from the caller instead of GUIIndexes; GUITypes needs an entry
    /// at guiIndexAnim.
    /// </summary>
    private GUIComponent GetGUIComponentOnObjectHierarchy(AnimationBehaviourSpec behaviour, GameObject obj, int guiIndexAnim, int uiIndex) {
        return obj.GetAllComponentsInChildren<GUIComponent>().First(c => c.GetGuiID() == (int)behaviour.GUITypes[guiIndexAnim] && c.GetGuiIndex() == uiIndex);
    }

    /// <summary>
    /// Picks the effect's first target, or its issuer when target is false, then finds that actor's
    /// GUI object. Later targets are not used, and the instance needs a non-null Effect.
    /// </summary>
    private GUIComponent GetActorObjectFromAnimation(RunningAnimationInstance instance, AnimationBehaviourSpec behaviour, int guiIndex, bool target) {
        var actor = (target ? Manager.Actors.First(a => a.ID == instance.Effect.IDTargets[0]) : Manager.Actors.First(a => a.ID == instance.Effect.IDIssuer));
        var actorObj = GUIManager.GetActorGameObjectFromActor(actor);
        return GetGUIComponentOnObjectHierarchy(behaviour, actorObj, guiIndex);
    }

    /// <summary>
    /// Finds the actor holding the instance's ability and picks the icon slot by position: only
    /// SpecialAbilityElements for abilities the actor has and that have a CardIcon are counted.
    /// Example: elements A, B without icon, and C, with the actor holding A and C; an instance for
    /// C gives the list A, C and slot 1.
    /// </summary>
    private GUIComponent GetAbilityActorObjectFromAnimation(RunningAnimationInstance instance, AnimationBehaviourSpec behaviour, int guiIndex) {
        var abilityActor = Manager.Actors.First(a => a.ID == instance.Ability.IDAffected);
        var actorObj = GUIManager.GetActorGameObjectFromActor(abilityActor);
        var abilitySpecs = Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements
            .Where(a => abilityActor.ActiveAbilities.Count(ab => ab.Ability == a.Ability2) > 0 && a.CardIcon != null)
            .ToList();
        var indexes = abilitySpecs //we assume ability instances are ordered by ability type
            .Select(a => a.Ability2)
            .ToList();
        var indexInList = indexes.IndexOf(instance.Ability.Ability);
        if (indexInList == -1) //this ability is prepared on backup position?
            indexInList = 0; //take first that is found
        var gui = GetGUIComponentOnObjectHierarchy(behaviour, actorObj, guiIndex, indexInList);
        return gui;
    }

    private GUIComponent GetStatusActorObjectFromAnimation(RunningAnimationInstance instance, AnimationBehaviourSpec behaviour, int guiIndex) {
        var actor = Manager.Actors.First(a => a.ID == instance.Status.IDTarget);
        var actorObj = GUIManager.GetActorGameObjectFromActor(actor);
        return GetGUIComponentOnObjectHierarchy(behaviour, actorObj, guiIndex);
    }

    /// <summary>
    /// The rope's GUI index is the instance's position among Fastened statuses in Manager.Statuses
    /// order. Example: statuses Bleeding, Fastened X and Fastened Y with the instance bound to Y
    /// give index 1, so the FastenRope component with index 1 is used. A status not in that list
    /// gives -1.
    /// </summary>
    private GUIComponent GetRopeObjectFromAnimation(RunningAnimationInstance instance, AnimationBehaviourSpec behaviour, int guiIndex) {
        var index = Manager.Statuses.Where(s => s.Status == NewCombatStatusSpec.StatusType.Fastened).ToList().IndexOf(instance.Status);
        var ropeGui = GUIManager.GetGUIComponentByIDandIndex((int)Combat2GUIManager.CombatGUIType.FastenRope, index).component;
        var gui = GetGUIComponentOnObjectHierarchy(behaviour, ropeGui.gameObject, guiIndex);
        return gui;
    }

    /// <summary>
    /// Uses the first GUI type and index pair and BoolParams[0]; the object is toggled immediately
    /// with nothing to wait for.
    /// </summary>
    private void Callback_SetGameObjectActive() {
        var guiComp = GUIManager.GetGUIComponentByIDandIndex((int)in_Behaviour.GUITypes[0], in_Behaviour.GUIIndexes[0]).component;
        guiComp.gameObject.SetActive(in_Behaviour.BoolParams[0]);
    }

    /// <summary>
    /// Adds a timer that blocks the instance until it expires. With one float the wait is
    /// FloatParams[0]; with more, FloatParams[1] times the instance's position in CurrentInstances
    /// is added. Example: 0.5 and 0.2 at position 3 wait 0.5 + 0.6 = 1.1 seconds, so parallel
    /// sequences are staggered.
    /// </summary>
    private void Callback_WaitSeconds() {
        var timer = new AnimationTimer();
        var instanceIndex = CurrentInstances.IndexOf(in_Instance);
        if (in_Behaviour.FloatParams.Count == 1) {
            timer.TriggerTime = Time.realtimeSinceStartup + in_Behaviour.FloatParams[0];
        }
        else {
            timer.TriggerTime = Time.realtimeSinceStartup + in_Behaviour.FloatParams[0] + (in_Behaviour.FloatParams[1] * instanceIndex);
        }
        in_Instance.Timers.Add(timer);
    }

    /// <summary>
    /// Done once Update has removed every timer of the instance, not only the one this step added.
    /// </summary>
    private void CheckEnd_WaitSeconds() {
        out_Finished = in_Instance.Timers.Count == 0;
    }

    /// <summary>
    /// Done when GUIManager holds no animation record for this instance's effect. Records made by
    /// other instances of the same effect also count, and instances with a null effect share the
    /// null key.
    /// </summary>
    private void CheckEnd_WaitAnimationEnd() {
        out_Finished = GUIManager.AnimationInstances.Count(i => i.Effect == in_Instance.Effect) == 0;
    } 

    /// <summary>
    /// Starts StringParams[0] as an Animator trigger on the GUI element named by the first type and
    /// index pair.
    /// </summary>
    private void Callback_StartAnimationOnComponent() {
        var guiComp = GUIManager.GetGUIComponentByIDandIndex((int)in_Behaviour.GUITypes[0], in_Behaviour.GUIIndexes[0]).component;
        AddAnimationInstance(guiComp, in_Behaviour.StringParams[0], in_Instance.Effect);
    }

    /// <summary>
    /// Plays on the GUI object of the effect's first target, looked up with step slot 0.
    /// </summary>
    private void Callback_StartAnimationOnTargetActor() {
        var actorObj = GetActorObjectFromAnimation(in_Instance, in_Behaviour, 0, true);
        AddAnimationInstance(actorObj, in_Behaviour.StringParams[0], in_Instance.Effect);
    }

    /// <summary>
    /// Plays on the icon slot of the instance's ability, so the instance needs Ability set, as
    /// ability-spec instances have.
    /// </summary>
    private void Callback_StartAbilityAnimationOnTargetActor() {
        var actorObj = GetAbilityActorObjectFromAnimation(in_Instance, in_Behaviour, 0);
        AddAnimationInstance(actorObj, in_Behaviour.StringParams[0], in_Instance.Effect);
    }

    /// <summary>
    /// Plays on the GUI of the actor that the instance's status record targets.
    /// </summary>
    private void Callback_StartStatusAnimationOnTargetActor() {
        var actorObj = GetStatusActorObjectFromAnimation(in_Instance, in_Behaviour, 0);
        AddAnimationInstance(actorObj, in_Behaviour.StringParams[0], in_Instance.Effect);
    }

    /// <summary>
    /// Plays on the rope component for the instance's Fastened status.
    /// </summary>
    private void Callback_StartAnimationOnTargetRope() {
        var ropeObj = GetRopeObjectFromAnimation(in_Instance, in_Behaviour, 0);
        AddAnimationInstance(ropeObj, in_Behaviour.StringParams[0], in_Instance.Effect);
    }

    /// <summary>
    /// Snaps the element in slot 0 onto the first target's GUI found with slot 1; because slot 0 is
    /// read directly from GUITypes and GUIIndexes, both lists need at least two entries.
    /// </summary>
    private void Callback_MoveComponentToActor() {
        var obj = GUIManager.GetGUIComponentByIDandIndex((int)in_Behaviour.GUITypes[0], in_Behaviour.GUIIndexes[0]).component;
        var targetObj = GetActorObjectFromAnimation(in_Instance, in_Behaviour, 1, true);
        obj.transform.position = targetObj.transform.position;
    }

    /// <summary>
    /// Same stagger as WaitSeconds, FloatParams[0] plus FloatParams[1] per list position, but the
    /// delay runs in a coroutine and does not hold the sequence; the animation record reaches
    /// GUIManager only after the delay.
    /// </summary>
    private void Callback_StartAnimationOnComponentDelay() {
        var instanceIndex = CurrentInstances.IndexOf(in_Instance);
        var guiComp = GUIManager.GetGUIComponentByIDandIndex((int)in_Behaviour.GUITypes[0], in_Behaviour.GUIIndexes[0]).component;
        StartCoroutine(StartAnimationOnComponentDelay(
            guiComp,
            in_Behaviour.FloatParams[0] + in_Behaviour.FloatParams[1] * instanceIndex,
            in_Instance.Effect
        ));
    }

    /// <summary>
    /// Delayed variant for the first target actor's GUI; both float params are required.
    /// </summary>
    private void Callback_StartAnimationOnTargetActorDelay() {
        var actorObj = GetActorObjectFromAnimation(in_Instance, in_Behaviour, 0, true);
        var instanceIndex = CurrentInstances.IndexOf(in_Instance);
        StartCoroutine(StartAnimationOnComponentDelay(
            actorObj,
            in_Behaviour.FloatParams[0] + in_Behaviour.FloatParams[1] * instanceIndex,
            in_Instance.Effect
        ));
    }

    /// <summary>
    /// Runs as a coroutine owned by this MonoBehaviour, so it stops if the component's GameObject
    /// is deactivated or destroyed before the delay ends.
    /// </summary>
    private IEnumerator StartAnimationOnComponentDelay(GUIComponent guiComp, float delay, NewCombatEffect effect) {
        // Reads in_Behaviour when the coroutine starts, before the first yield, so the trigger
        // name comes from the behaviour that started it.
        var trigger = in_Behaviour.StringParams[0];
        yield return new WaitForSeconds(delay);
        AddAnimationInstance(guiComp, trigger, effect);
    }

    /// <summary>
    /// Sets the ZOrderController group to IntParams[0]; the element has to carry a
    /// ZOrderController.
    /// </summary>
    private void Callback_SetZOrderGroup() {
        var guiComp = GUIManager.GetGUIComponentByIDandIndex((int)in_Behaviour.GUITypes[0], in_Behaviour.GUIIndexes[0]).component;
        var zOrderController = guiComp.GetComponent<ZOrderController>();
        zOrderController.SetOrderGroup(in_Behaviour.IntParams[0]);
    }

    /// <summary>
    /// StringParams[0] is the shown text, both colours come from ColorParams, and StringParams[1]
    /// is the last CreateText argument; the text sits at the first target's GUI position.
    /// </summary>
    private void Callback_StartTextAnimationOnTargetActor() {
        var actorObj = GetActorObjectFromAnimation(in_Instance, in_Behaviour, 0, true);
        TextManager.CreateText(
            in_Behaviour.StringParams[0],
            in_Behaviour.ColorParams[0],
            in_Behaviour.ColorParams[1],
            actorObj.transform.position,
            in_Behaviour.StringParams[1]
        );
    }

    /// <summary>
    /// Same as the target version but placed at the issuer's GUI.
    /// </summary>
    private void Callback_StartTextAnimationOnIssuerActor() {
        var actorObj = GetActorObjectFromAnimation(in_Instance, in_Behaviour, 0, false);
        TextManager.CreateText(
            in_Behaviour.StringParams[0],
            in_Behaviour.ColorParams[0],
            in_Behaviour.ColorParams[1],
            actorObj.transform.position,
            in_Behaviour.StringParams[1]
        );
    }

    /// <summary>
    /// Builds the effect's floating text from the first EffectTexts entry for its type, filling the
    /// Format placeholder according to ParameterType, where ParameterIndex selects the parameter or
    /// target. Example: Format "{0} dmg" with ParameterInt, index 0 and Parameters[0] equal to 5
    /// gives "5 dmg".
    /// </summary>
    private string GetTextFromEffect(NewCombatEffect effect) {
        var textSpec = EffectTexts.FirstOrDefault(e => e.Effect == effect.Effect2);
        if (textSpec == null) {
            return "MISSING TEXT";
        }
        switch(textSpec.ParameterType) {
            case EffectSpecialText.ParamType.ParameterInt:
                return string.Format(textSpec.Format, effect.Parameters[textSpec.ParameterIndex].ToString());
            // The parameter holds a status type value, shown by that status spec's Name.
            case EffectSpecialText.ParamType.ParameterStatus: {
                    var status = (NewCombatStatusSpec.StatusType)effect.Parameters[textSpec.ParameterIndex];
                    var statusSpec = Specs.StatusSpecs.First(s => s.Status == status);
                    return string.Format(textSpec.Format, statusSpec.Name);
                }
            case EffectSpecialText.ParamType.TargetActor: {
                    var targetActor = Manager.Actors.First(a => a.ID == effect.IDTargets[textSpec.ParameterIndex]);
                    return string.Format(textSpec.Format, targetActor.Name);
                }
            // Here IDTargets holds a command ID, and the command's spec supplies the Name.
            case EffectSpecialText.ParamType.TargetCommand: {
                    var command = Manager.Commands.First(a => a.ID == effect.IDTargets[textSpec.ParameterIndex]);
                    var commandSpec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);
                    return string.Format(textSpec.Format, commandSpec.Name);
                }
            case EffectSpecialText.ParamType.Issuer: {
                    var issuer = Manager.Actors.First(a => a.ID == effect.IDIssuer);
                    return string.Format(textSpec.Format, issuer.Name);
                }
            // Any other ParamType shows Format unchanged.
            default:
                return textSpec.Format;
        }
    }

    /// <summary>
    /// Spawns a graphic at the first target's GUI position with a trigger picked from
    /// EffectGraphics; an empty string is passed when no entry fits.
    /// </summary>
    private void Callback_StartEffectGraphicsAnimationOnTargetActor() {
        var actorObj = GetActorObjectFromAnimation(in_Instance, in_Behaviour, 0, true);
        EffectManager.CreateEffect(actorObj.transform.position, GetAnimTriggerFromEffect(in_Instance.Effect));
    }

    /// <summary>
    /// Special-case rule: met when any target of the effect has the status whose value is stored in
    /// SpecialCaseParam.
    /// </summary>
    private void EffectSpecialCase_TargetHasStatus() {
        var status = (NewCombatStatusSpec.StatusType)in_SpecialCaseGraphic.SpecialCaseParam;
        // Reads in_Effect, which GetAnimTriggerFromEffect sets to the effect being animated.
        out_SpecialCaseMet = in_Effect.IDTargets.Count(t => Manager.HasStatus(status, t)) > 0;
    }

    /// <summary>
    /// Chooses a graphic trigger for the effect. Candidates must match effect type and encounter
    /// and have at least one target on their TargetSide. Special-case entries are tried first in
    /// list order and the first whose rule is met wins; otherwise the Default entry is used. A
    /// random element of the chosen Triggers is returned, and an empty string means no graphic.
    /// </summary>
    private string GetAnimTriggerFromEffect(NewCombatEffect effect) {
        // Each target ID has to belong to an actor in Manager.Actors, because First throws
        // otherwise.
        var graphics = EffectGraphics.Where(e => e.Effect == effect.Effect2 &&
                                                 e.Encounters.Contains(CombatUtils.GetEncounterType()) &&
                                                 effect.IDTargets.Count(t => Manager.Actors.First(a => a.ID == t).Side == e.TargetSide) > 0)
            .ToArray();
        if (graphics.Length == 0) {
            return string.Empty;
        }
        var nonDefaultGraphics = graphics.Where(g => g.SpecialCase != EffectSpecialGraphic.SpecialGraphicCase.Default)
            .ToArray();
        if (nonDefaultGraphics.Length > 0) {
            foreach (var graphic in nonDefaultGraphics) {
                in_SpecialCaseGraphic = graphic;
                in_Effect = effect;
                // Reset per candidate so an earlier rule's result does not carry over.
                out_SpecialCaseMet = false;
                GraphicEffectsSpecialCaseCallbacks[(int)graphic.SpecialCase]();
                if (out_SpecialCaseMet) {
                    return Utils.GetRandomArrayElement(graphic.Triggers);
                }
            }
        }
        var defaultGraphic = graphics.FirstOrDefault(g => g.SpecialCase == EffectSpecialGraphic.SpecialGraphicCase.Default);
        if (defaultGraphic == null) {
            return string.Empty;
        }
        return Utils.GetRandomArrayElement(defaultGraphic.Triggers);
    }

    /// <summary>
    /// Waits on all running graphic effects, not only those this instance spawned.
    /// </summary>
    private void CheckEnd_WaitGraphicEffectsEnd() {
        out_Finished = !EffectManager.AreGraphicsAnimating();
    }

    /// <summary>
    /// Like the plain text step, but the text comes from GetTextFromEffect and StringParams[0] is
    /// the last CreateText argument.
    /// </summary>
    private void Callback_StartEffectTextAnimationOnTargetActor() {
        var actorObj = GetActorObjectFromAnimation(in_Instance, in_Behaviour, 0, true);
        TextManager.CreateText(
            GetTextFromEffect(in_Instance.Effect),
            in_Behaviour.ColorParams[0],
            in_Behaviour.ColorParams[1],
            actorObj.transform.position,
            in_Behaviour.StringParams[0]
        );
    }

    private void Callback_StartEffectTextAnimationOnIssuerActor() {
        var actorObj = GetActorObjectFromAnimation(in_Instance, in_Behaviour, 0, false);
        TextManager.CreateText(
            GetTextFromEffect(in_Instance.Effect),
            in_Behaviour.ColorParams[0],
            in_Behaviour.ColorParams[1],
            actorObj.transform.position,
            in_Behaviour.StringParams[0]
        );
    }

    /// <summary>
    /// Waits until no floating text from any source is animating.
    /// </summary>
    private void CheckEnd_WaitTextEnd() {
        out_Finished = !TextManager.AreTextsAnimating();
    }

    /// <summary>
    /// Plays on the GUI of the command that produced the effect; when the effect is not
    /// command-sourced or the command is no longer listed, the step does nothing and the sequence
    /// moves on.
    /// </summary>
    private void Callback_StartAnimationOnCommandEffect() {
        var command = Manager.Commands.FirstOrDefault(c => c.ID == in_Instance.Effect.IDCommandStatus);
        if (command == null || in_Instance.Effect.Source != NewCombatEffectSpec.EffectSource.Command)
            return;
        var commandObj = GUIManager.GetCommandGameObjectFromCommand(command);
        var guiComp = GetGUIComponentOnObjectHierarchy(in_Behaviour, commandObj, 0);
        AddAnimationInstance(guiComp, in_Behaviour.StringParams[0], in_Instance.Effect);
    }
    
    private void Callback_StartAnimationOnCommandEffectAIOnly() {
        var command = Manager.Commands.FirstOrDefault(c => c.ID == in_Instance.Effect.IDCommandStatus);
        if (command == null || in_Instance.Effect.Source != NewCombatEffectSpec.EffectSource.Command)
            return;
        // The side comes from the command's issuer, not from the effect's IDIssuer.
        var issuerActor = Manager.Actors.First(a => a.ID == command.IDIssuer);
        // Skips commands issued by the player, so only the other side animates.
        if (issuerActor.Side == NewCombatManager.CombatSide.Player)
            return;
        var commandObj = GUIManager.GetCommandGameObjectFromCommand(command);
        var guiComp = GetGUIComponentOnObjectHierarchy(in_Behaviour, commandObj, 0);
        AddAnimationInstance(guiComp, in_Behaviour.StringParams[0], in_Instance.Effect);
    }

    /// <summary>
    /// Uses the first command in Manager.Commands whose ID appears among the effect's targets.
    /// </summary>
    private void Callback_StartAnimationOnTargetCommand() {
        var command = Manager.Commands.FirstOrDefault(c => in_Instance.Effect.IDTargets.Contains(c.ID));
        if (command == null)
            return;
        var commandObj = GUIManager.GetCommandGameObjectFromCommand(command);
        var guiComp = GetGUIComponentOnObjectHierarchy(in_Behaviour, commandObj, 0);
        AddAnimationInstance(guiComp, in_Behaviour.StringParams[0], in_Instance.Effect);
    }

    /// <summary>
    /// Treats Parameters[0] as a command ID.
    /// </summary>
    private void Callback_StartAnimationOnCommandParameter() {
        var command = Manager.Commands.FirstOrDefault(c => in_Instance.Effect.Parameters[0] == c.ID);
        if (command == null)
            return;
        var commandObj = GUIManager.GetCommandGameObjectFromCommand(command);
        var guiComp = GetGUIComponentOnObjectHierarchy(in_Behaviour, commandObj, 0);
        AddAnimationInstance(guiComp, in_Behaviour.StringParams[0], in_Instance.Effect);
    }

    /// <summary>
    /// Marks all GUI components dirty so they refresh; the step reads no parameters.
    /// </summary>
    private void Callback_ForceGUIUpdate() {
        GUIManager.SetAllComponentsDirty();
    }

    /// <summary>
    /// Many condition checks require only that the effect comes from the condition itself, so
    /// effects of the same type from commands or abilities do not show the condition's feedback.
    /// </summary>
    private void ConditionEffect_ColdWaters() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_IceShard() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_FreakWave() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    /// <summary>
    /// Feedback shows only when condition-sourced modifiers disable the rolled side for the first
    /// target; Parameters[0] is taken as the dice side and looked up in the sides
    /// GetDiceSidesDisabledFromModifiers returns.
    /// </summary>
    private void ConditionEffect_Whirlpool() {
        var actor = Manager.Actors.First(a => a.ID == in_Effect.IDTargets[0]);
        var diceSide = in_Effect.Parameters[0];
        var conditionModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Condition).ToList();
        out_ConditionCheck = CombatUtils.ModifierManager.GetDiceSidesDisabledFromModifiers(actor, conditionModifiers).Contains(diceSide);
    }

    private void ConditionEffect_TallWave() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    /// <summary>
    /// Requires the issuer to be in the Man category and the effect to come from a command.
    /// </summary>
    private void ConditionEffect_FairWind() {
        var issuer = Manager.Actors.First(a => a.ID == in_Effect.IDIssuer);
        out_ConditionCheck = CombatUtils.GetActorCategories(issuer).Contains(NewCombatActorSpec.ActorCategory.Man) &&
                             in_Effect.Source == NewCombatEffectSpec.EffectSource.Command;
    }

    /// <summary>
    /// Same rule as FairWind.
    /// </summary>
    private void ConditionEffect_AdverseWind() {
        var issuer = Manager.Actors.First(a => a.ID == in_Effect.IDIssuer);
        out_ConditionCheck = CombatUtils.GetActorCategories(issuer).Contains(NewCombatActorSpec.ActorCategory.Man) &&
                             in_Effect.Source == NewCombatEffectSpec.EffectSource.Command;
    }

    /// <summary>
    /// Same dice-side rule as Whirlpool.
    /// </summary>
    private void ConditionEffect_SlightSea() {
        var actor = Manager.Actors.First(a => a.ID == in_Effect.IDTargets[0]);
        var diceSide = in_Effect.Parameters[0];
        var conditionModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Condition).ToList();
        out_ConditionCheck = CombatUtils.ModifierManager.GetDiceSidesDisabledFromModifiers(actor, conditionModifiers).Contains(diceSide);
    }

    /// <summary>
    /// Handles two effect types differently; for any other type out_ConditionCheck keeps its preset
    /// true. For PreventAddStatus, Parameters[0] is the status type, and feedback shows only if
    /// condition modifiers block adding it.
    /// </summary>
    private void ConditionEffect_Shoals() {
        if (in_Effect.Effect2 == NewCombatEffectSpec.EffectType2.CheckRemoveAllStatus) {
            out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
        }
        else if (in_Effect.Effect2 == NewCombatEffectSpec.EffectType2.PreventAddStatus) {
            var statusType = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[0];
            var conditionModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Condition).ToList();
            out_ConditionCheck = CombatUtils.ModifierManager.CantAddStatusTypesFromModifiers(statusType, conditionModifiers);
        }
    }

    private void ConditionEffect_PointyRock() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_Rocks() {
        var actor = Manager.Actors.First(a => a.ID == in_Effect.IDTargets[0]);
        var diceSide = in_Effect.Parameters[0];
        var conditionModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Condition).ToList();
        out_ConditionCheck = CombatUtils.ModifierManager.GetDiceSidesDisabledFromModifiers(actor, conditionModifiers).Contains(diceSide);
    }

    /// <summary>
    /// Click check while a command is being dragged onto another command: false when nothing is
    /// dragged, the dragged command targets actors, or the clicked command is already an assignable
    /// target. Otherwise it is true only if the clicked command is a legal target by spec and
    /// condition modifiers forbid the dragged command from targeting it.
    /// </summary>
    private void ConditionOnClick_FogBank() {
        bool out_PlayerCommand;
        var guiElemCommand = GUIManager.GetCommandFromGUIComponent(in_GuiComponent, out out_PlayerCommand);
        if (GUIManager.CommandBeingAssigned == null ||
            GUIManager.IsCommandTargetingActors ||
            GUIManager.AssignableTargets.Contains(guiElemCommand.ID)) {
            out_ConditionCheck = false;
        }
        else {
            var commandSpec = Specs.CommandSpecs.First(c => c.Command == GUIManager.CommandBeingAssigned.CommandType);
            var possTargetsDraggedCommand = Manager.GetPossibleTargetCommands(GUIManager.CommandBeingAssigned, commandSpec.Target).Select(a => a.ID).ToList();
            if (!possTargetsDraggedCommand.Contains(guiElemCommand.ID)) {
                out_ConditionCheck = false;
            }
            else {
                var conditionModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Condition).ToList();
                out_ConditionCheck = CombatUtils.ModifierManager.CantActorTargetCommandFromModifiers(GUIManager.CommandBeingAssigned, guiElemCommand, conditionModifiers);
            }
        }
    }

    /// <summary>
    /// Requires the first target to be in the Man category; the effect's source is not checked.
    /// </summary>
    private void ConditionEffect_ThickFog() {
        var actor = Manager.Actors.First(a => a.ID == in_Effect.IDTargets[0]);
        out_ConditionCheck = CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.Man);
    }

    private void ConditionEffect_Mirage() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_Lightning() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_HeavyDrizzle() {
        var actor = Manager.Actors.First(a => a.ID == in_Effect.IDTargets[0]);
        var diceSide = in_Effect.Parameters[0];
        var conditionModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Condition).ToList();
        out_ConditionCheck = CombatUtils.ModifierManager.GetDiceSidesDisabledFromModifiers(actor, conditionModifiers).Contains(diceSide);
    }

    private void ConditionEffect_AgainstTheSun() {
        var actor = Manager.Actors.First(a => a.ID == in_Effect.IDTargets[0]);
        var diceSide = in_Effect.Parameters[0];
        var conditionModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Condition).ToList();
        out_ConditionCheck = CombatUtils.ModifierManager.GetDiceSidesDisabledFromModifiers(actor, conditionModifiers).Contains(diceSide);
    }

    private void ConditionEffect_DistantCall() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_UnexpectedRoll() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_StrayBullet() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_UnexpectedWave() {
        out_ConditionCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Condition;
    }

    private void ConditionEffect_UnfavorableCurrent() {
        var actor = Manager.Actors.First(a => a.ID == in_Effect.IDTargets[0]);
        var diceSide = in_Effect.Parameters[0];
        var conditionModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Condition).ToList();
        out_ConditionCheck = CombatUtils.ModifierManager.GetDiceSidesDisabledFromModifiers(actor, conditionModifiers).Contains(diceSide);
    }

    /// <summary>
    /// Only ever clears the preset true: a DealDamage effect with a positive Parameters[0] hides
    /// the feedback, and every other matching effect shows it.
    /// </summary>
    private void AbilityEffect_BeyondNature() {
        if (in_Effect.Effect2 == NewCombatEffectSpec.EffectType2.DealDamage &&
            in_Effect.Parameters[0] > 0) {
            out_AbilityStatusCheck = false;
        }
    }

    /// <summary>
    /// Compares Parameters[0] with a fixed value; PerfectBalancing and Bandages use the same
    /// pattern with their own values.
    /// </summary>
    private void AbilityEffect_Unstoppable() {
        out_AbilityStatusCheck = in_Effect.Parameters[0] == 2;
    }

    /// <summary>
    /// Command-sourced effects only, and only when none of the bearer's active abilities is
    /// disabled, not just this one. ExperiencedMigrant, MaternalBond and PowerOfLove repeat the
    /// same rule.
    /// </summary>
    private void AbilityEffect_FastingCreature() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Command &&
                                 in_ActorAbilityStatus.ActiveAbilities.FirstOrDefault(a => CombatUtils.IsAbilityDisabled(a)) == null;
    }

    private void AbilityEffect_ExperiencedMigrant() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Command &&
                                 in_ActorAbilityStatus.ActiveAbilities.FirstOrDefault(a => CombatUtils.IsAbilityDisabled(a)) == null;
    }

    private void AbilityEffect_MaternalBond() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Command &&
                                 in_ActorAbilityStatus.ActiveAbilities.FirstOrDefault(a => CombatUtils.IsAbilityDisabled(a)) == null;
    }

    private void AbilityEffect_LearningPath() {
        // Requires another attack command that shares a target with this effect.
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Command &&
                                 Manager.Commands.FirstOrDefault(c => CombatUtils.GetCommandCategory(c.CommandType) == NewCombatCommandCategorySpec.CommandCategory.Attack &&
                                                                      c.IDTargets.Count(t => in_Effect.IDTargets.Contains(t)) > 0 &&
                                                                      in_Effect.IDCommandStatus != c.ID) != null;
    }

    private void AbilityEffect_PowerOfLove() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Command &&
                                 in_ActorAbilityStatus.ActiveAbilities.FirstOrDefault(a => CombatUtils.IsAbilityDisabled(a)) == null;
    }

    /// <summary>
    /// Shows only when the effect maps to a Bleeding status caused by the ability bearer; a null
    /// from GetStatusFromEffect hides it.
    /// </summary>
    private void AbilityEffect_DeadlyJaws() {
        var status = CombatUtils.GetStatusFromEffect(in_Effect);
        out_AbilityStatusCheck = status != null && status.IDCauser == in_ActorAbilityStatus.ID && status.Status == NewCombatStatusSpec.StatusType.Bleeding;
    }

    /// <summary>
    /// Depends only on the turn counter being 1, not on the effect.
    /// </summary>
    private void AbilityEffect_Boarding() {
        out_AbilityStatusCheck = Manager.Turn == 1;
    }

    private void AbilityEffect_DevilsTouch() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Command;
    }

    /// <summary>
    /// True when any target's GetHpPercentage is at or below 25.
    /// </summary>
    private void AbilityEffect_NoMercy() {
        out_AbilityStatusCheck = Manager.Actors.Count(a => in_Effect.IDTargets.Contains(a.ID) && CombatUtils.GetHpPercentage(a) <= 25) > 0;
    }

    private void AbilityEffect_SharpenedSpears() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Command;
    }

    /// <summary>
    /// Unlike the command-only rules, this one needs an ability-sourced effect.
    /// </summary>
    private void AbilityEffect_HolyHands() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Ability;
    }

    private void AbilityEffect_PainMaster() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Command;
    }

    private void AbilityEffect_PerfectBalancing() {
        out_AbilityStatusCheck = in_Effect.Parameters[0] == 3;
    }

    private void AbilityEffect_Bandages() {
        out_AbilityStatusCheck = in_Effect.Parameters[0] == 4;
    }

    /// <summary>
    /// Parameters[0] is compared with an EnemyType value cast to int; NonSwimmer follows the same
    /// pattern.
    /// </summary>
    private void AbilityEffect_Swimmer() {
        out_AbilityStatusCheck = in_Effect.Parameters[0] == (int)EnemiesDB.EnemyType.Misericordia;
    }

    private void AbilityEffect_NonSwimmer() {
        out_AbilityStatusCheck = in_Effect.Parameters[0] == (int)EnemiesDB.EnemyType.Spedizione;
    }

    /// <summary>
    /// Only effects produced by a status show Bleeding feedback.
    /// </summary>
    private void StatusEffect_Bleeding() {
        out_AbilityStatusCheck = in_Effect.Source == NewCombatEffectSpec.EffectSource.Status;
    }

    /// <summary>
    /// Needs the command behind a command-sourced effect; the feedback shows when status-sourced
    /// modifiers zero that command's damage against the status holder.
    /// </summary>
    private void StatusEffect_Immune() {
        var command = Manager.Commands.FirstOrDefault(c => c.ID == in_Effect.IDCommandStatus &&
                                                           in_Effect.Source == NewCombatEffectSpec.EffectSource.Command);
        if (command == null) {
            out_AbilityStatusCheck = false;
        }
        else {
            var statusModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Status).ToList();
            out_AbilityStatusCheck = CombatUtils.ModifierManager.IsDamageZeroedFromModifiers(command, in_ActorAbilityStatus, statusModifiers);
        }
    }

    /// <summary>
    /// Click check while a command is dragged: false when nothing is dragged, the command does not
    /// target actors, or the clicked actor is already assignable. If the actor is a legal target by
    /// spec, the result is IsCauserForcedToAttackAnotherStatusTargetFromModifiers for the command's
    /// issuer and the clicked actor under status modifiers.
    /// </summary>
    private void StatusOnClick_Fastened() {
        var actor = GUIManager.GetActorFromComponent(in_GuiComponent);
        if (GUIManager.CommandBeingAssigned == null ||
            !GUIManager.IsCommandTargetingActors ||
            GUIManager.AssignableTargets.Contains(actor.ID)) {
            out_AbilityStatusCheck = false;
        }
        else {
            var commandSpec = Specs.CommandSpecs.First(c => c.Command == GUIManager.CommandBeingAssigned.CommandType);
            var possTargetsDraggedCommand = Manager.GetPossibleCommandTargets(GUIManager.CommandBeingAssigned, commandSpec.Target, false).Select(a => a.ID).ToList();
            if (!possTargetsDraggedCommand.Contains(actor.ID)) {
                out_AbilityStatusCheck = false;
            }
            else {
                var commandIssuer = Manager.Actors.First(a => a.ID == GUIManager.CommandBeingAssigned.IDIssuer);
                var statusModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Status).ToList();
                out_AbilityStatusCheck = CombatUtils.ModifierManager.IsCauserForcedToAttackAnotherStatusTargetFromModifiers(commandIssuer, actor, statusModifiers);
            }
        }
    }

    /// <summary>
    /// Same gating as Fastened; the final result is GetActorCantBeTargetedFromAttacksFromModifiers
    /// for the clicked actor under status modifiers.
    /// </summary>
    private void StatusOnClick_Underwater() {
        var actor = GUIManager.GetActorFromComponent(in_GuiComponent);
        if (GUIManager.CommandBeingAssigned == null ||
            !GUIManager.IsCommandTargetingActors ||
            GUIManager.AssignableTargets.Contains(actor.ID)) {
            out_AbilityStatusCheck = false;
        }
        else {
            var commandSpec = Specs.CommandSpecs.First(c => c.Command == GUIManager.CommandBeingAssigned.CommandType);
            var possTargetsDraggedCommand = Manager.GetPossibleCommandTargets(GUIManager.CommandBeingAssigned, commandSpec.Target, false).Select(a => a.ID).ToList();
            if (!possTargetsDraggedCommand.Contains(actor.ID)) {
                out_AbilityStatusCheck = false;
            }
            else {
                var statusModifiers = CombatUtils.ModifierManager.GetAllModifiers().Where(m => m.Source == NewCombatEffectSpec.EffectSource.Status).ToList();
                out_AbilityStatusCheck = CombatUtils.ModifierManager.GetActorCantBeTargetedFromAttacksFromModifiers(actor, statusModifiers);
            }
        }
    }
}
