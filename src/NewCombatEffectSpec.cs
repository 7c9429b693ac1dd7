/*
 * Holds one serializable combat effect entry whose EffectType2 value picks a handler: Init binds
 * Callback to the parameterless method named "Effect_" plus that value, or to an empty delegate
 * when no such method exists. Before Callback runs, in_Effect must hold the effect being processed
 * and out_Effects a list to receive follow-ups. Check handlers ask ModifierManager, CombatUtils
 * and Manager whether something may happen, then queue the matching action or a Prevent effect.
 * Action handlers change the state shared on Manager (actors, commands, statuses, turn and round)
 * and refresh GuiManager caches where the actor list changes. Parameters are positional integers,
 * so a handler that inserts or removes entries before passing an effect on sets the layout the
 * next handler reads.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class NewCombatEffectSpec {
  public enum EffectType {
    RevealDefense,
    ActivateDefense,
    Roll,
    RollSuccess,
    RollFailed,
    CheckReroll,
    CheckAttackResolveEffects,
    CheckDefenseResolveEffects,
    CheckSupportResolveEffects,
    CheckDealDamage,
    ChangeHPDown,
    PreventDealDamage,
    CheckAddStatus,
    AddStatus,
    PreventAddStatus,
    Kill,
    ActivateCommand,
    ActivationFailed,
    CheckHeal,
    CheckRemoveStatus,
    CheckRemoveDefense,
    Heal,
    RemoveStatus,
    PreventRemoveStatus,
    RemoveCommand,
    CheckDealDamageAndAddStatus,
    Reroll,
    SetCommandResolved,
    RevealInspiration,
    AddTransientModifiers,
    DefensiveFixedDealDamage,
    CheckRoll
  }

  /// <summary>
  /// Init looks up each member's name as "Effect_" + name, so renaming a member unbinds its
  /// handler, and a member with no matching method runs as an empty callback.
  /// </summary>
  public enum EffectType2 {
    CheckDealDamageAndAddStatus,
    CheckDealDamageAndRemoveRandomAbility,
    CheckDealDamageAndAddStatuses,
    CheckDealDamageStatus,
    CheckRandomDealDamage,
    CheckDealDamage,
    DealDamage,
    PreventDealDamage,
    RemoveAbility,
    CheckRandomAddStatusCategory,
    CheckAddStatusOnSiblingStatusIssuer,
    CheckAddStatus,
    CheckAddStatusExpires,
    AddStatus,
    PreventAddStatus,
    CheckRemoveAllStatus,
    CheckRemoveStatus,
    RemoveStatus,
    PreventRemoveStatus,
    CheckHeal,
    Heal,
    CheckRemoveCommand,
    RemoveCommand,
    CheckAddCommand,
    AddCommand,
    ResolveCommand,
    EnableCommands,
    EnableCommand,
    OrderCommands,
    AddTargetsToCommandAndResolve,
    CheckTauntAll,
    CheckTaunt,
    ChangeCommandTarget,
    CheckEntityReroll,
    PlayerRolls,
    CheckRoll,
    CheckChangeDiceSide,
    ChangeDiceSide,
    AddTransientModifiers,
    CheckAddActionPoints,
    AddActionPoints,
    PickRandomConditionPot,
    RandomConditionPotPicked,
    PickCondition,
    ConditionPicked,
    AIThink,
    RemoveEmptyWhaleboats,
    InitActorIDs,
    StartCombatPhase,
    SwitchCombatPhase,
    ClearUnusedPlayerCommands,
    TriggerEndTurn,
    ResetActorRollAP,
    ClearCommands,
    RemoveExpiredStatuses,
    RemoveExpiredTransientModifiers,
    CheckCombatFinish,
    CombatFinished,
    ResolveCommands,
    InitActorModifiers,
    SetCommandsResolved,
    RemoveEnabledCommands,
    CheckStatusDealDamage,
    CheckAddStatusIssuer,
    CheckPickDiceSide,
    CheckDealDamageResolvingIssuer,
    EnableCommandsToActors,
    RevealCommand,
    RemoveStatusSilent,
    PickDiceSide,
    ResetActorRoll,
    RemoveUnresolvedCommandsOnTargets,
    AddStatusSilent,
    CheckDealDamageIssuer,
    CheckSpawnPirate,
    SpawnPirate,
    KeepEnemySlotsFilled,
    TriggerStartDeployment,
    ForceDeployCaptain,
    ForceDeployUniqueCharacter,
    DisableDeployment,
    AdvanceToCombatPhase,
    CheckReplaceNextDeadEnemy,
    ReplaceDeadEnemy,
    PreventEnableCommand,
    ZeroHP,
    Pause,
    RemoveAllCommands,
    TriggerBeginTurn,
    CheckRandomAddStatusCategoryExpires,
    PreventRoll,
    AddDamageBonusDummy,
    CheckRemoveStatusSilent,
    CheckAddStatusFromCommand,
    SaveLastDeployment,
    CheckAddAbility,
    AddAbility
  }

  /// <summary>
  /// Tags where an effect or modifier came from; this class passes Other for command transient
  /// modifiers, Actor for an actor's basic modifiers and Condition for condition turn effects.
  /// </summary>
  public enum EffectSource {
    Command,
    Status,
    Condition,
    Ability,
    Round,
    SpecialRule,
    Other,
    Actor
  }

  /// <summary>
  /// Handlers cast Parameters[0] of damage effects to this type, so the integer stored there is the
  /// member's position: 0 is Harpoon and 8 is FixedPlusHunting.
  /// </summary>
  public enum DamageType {
    Harpoon,
    ClumsyHarpoon,
    DoubleHarpoon,
    TripleHarpoon,
    Creature,
    DoubleCreature,
    TripleCreature,
    Fixed,
    FixedPlusHunting
  }

  /// <summary>
  /// Cast from Parameters[0] of heal checks: 0 is Crew and 1 is Fixed.
  /// </summary>
  public enum HealType {
    Crew,
    Fixed
  }

  /// <summary>
  /// Selects the handler Init binds; Unity serializes it by integer value, so inserting or
  /// reordering EffectType2 members changes which handler saved data selects.
  /// </summary>
  public EffectType2 Effect;

  /// <summary>
  /// The effect being processed; handlers read its issuer, IDTargets and Parameters, and most use
  /// it as the template for their follow-up effects.
  /// </summary>
  [NonSerialized]
  public NewCombatEffect in_Effect;

  /// <summary>
  /// Most handlers append to this list and so need one already in place; Effect_DealDamage and
  /// Effect_Heal assign a fresh list, so results must be read from this field after the call rather
  /// than from a list held beforehand.
  /// </summary>
  [NonSerialized]
  public List<NewCombatEffect> out_Effects;

  /// <summary>
  /// Null until Init runs; afterwards it is either the bound handler or an empty delegate.
  /// </summary>
  public UnityAction Callback;

  /// <summary>
  /// Shared combat state: actors, commands, statuses, turn, round and the spec tables the handlers
  /// look up.
  /// </summary>
  public NewCombatManager Manager;

  /// <summary>
  /// Answers rule questions such as redirection, dodging and whether a status may be added;
  /// Effect_RemoveEmptyWhaleboats marks its cache invalid after changing the actor list.
  /// </summary>
  public NewCombatModifierManager ModifierManager;

  public NewCombatUtils CombatUtils;

  /// <summary>
  /// Deployment and display state; handlers that change the actor list call InvalidateActorCache on
  /// it.
  /// </summary>
  public Combat2GUIManager GuiManager;

  /// <summary>
  /// Must run after Effect is set and before Callback is used; calling it again rebinds to the
  /// current Effect.
  /// </summary>
  public void Init() {
    // The name comes from the enum member, e.g. CheckHeal gives Effect_CheckHeal; the empty Type
    // array restricts the match to methods with no parameters.
    MethodInfo validMethodInfo = UnityEventBase.GetValidMethodInfo(this, "Effect_" + Effect, new Type[0]);
    if (validMethodInfo != null) {
      // Bound to this instance, so the handler sees whatever in_Effect and out_Effects hold when
      // it is invoked, not what they held during Init.
      Callback = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), this, validMethodInfo);
      return;
    }
    // Fallback for members with no handler, so invoking Callback needs no null check and simply
    // does nothing.
    Callback = delegate {
    };
  }

  /// <summary>
  /// Turns an incoming attack into one outcome per listed target: a DealDamage carrying the
  /// modified amount, or a PreventDealDamage when the final target dodges. Parameters[0] is a
  /// DamageType and Parameters[1] the base amount.
  /// </summary>
  public void Effect_CheckDealDamage() {
    NewCombatCommand commandFromEffect = CombatUtils.GetCommandFromEffect(in_Effect);
    // The OnAttack and OnAttacked triggers fire once per incoming effect, before any target is
    // handled, and only when the effect is tied to a command.
    if (commandFromEffect != null) {
      Manager.ActivateTrigger(commandFromEffect, in_Effect, NewCombatCommandSpec.CommandActivationType.OnAttack);
      Manager.ActivateTrigger(commandFromEffect, in_Effect, NewCombatCommandSpec.CommandActivationType.OnAttacked);
    }
    foreach (int curTargetID in in_Effect.IDTargets) {
      // First throws when no actor has the listed ID, so every target must still be in
      // Manager.Actors.
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      // Redirection is only consulted for command effects; e.g. a command aimed at actor 3 that
      // GetAttackRedirectTarget sends to actor 7 yields the damage or the dodge on actor 7.
      NewCombatActor attackRedirectTarget = commandFromEffect != null ? ModifierManager.GetAttackRedirectTarget(commandFromEffect, newCombatActor) : null;
      if (attackRedirectTarget != null)
        newCombatActor = attackRedirectTarget;
      // The dodge is tested on the actor after redirection, so a redirected hit can be dodged by
      // its new target.
      if (ModifierManager.IsAttackDodged(commandFromEffect, newCombatActor)) {
        // The dodging actor becomes the issuer and the attacking command's issuer becomes the
        // target, reversing the roles of the incoming effect.
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.PreventDealDamage,
          IDIssuer = newCombatActor.ID
        };
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(commandFromEffect.IDIssuer);
        out_Effects.Add(newCombatEffect);
        continue;
      }
      // Built from in_Effect, so issuer, source and the remaining parameters carry over; only the
      // target list and the first parameter are rewritten.
      NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.DealDamage
      };
      newCombatEffect1.IDTargets.Clear();
      newCombatEffect1.IDTargets.Add(newCombatActor.ID);
      // Replaces the DamageType with the final amount; e.g. [DamageType, 4] becomes [modified, 4],
      // so Effect_DealDamage reads the amount at index 0 while index 1 still holds the base.
      newCombatEffect1.Parameters[0] = Manager.GetModifiedDamageAmount(in_Effect, newCombatActor, (DamageType)in_Effect.Parameters[0], in_Effect.Parameters[1]);
      out_Effects.Add(newCombatEffect1);
    }
  }

  /// <summary>
  /// The incoming targets are command IDs, not actor IDs: each becomes a CheckDealDamage aimed at
  /// that command's issuer, with the parameters left as they are.
  /// </summary>
  public void Effect_CheckDealDamageIssuer() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      // First throws when a listed command ID is no longer in Manager.Commands.
      NewCombatCommand newCombatCommand = Manager.Commands.First((NewCombatCommand c) => c.ID == curTargetID);
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckDealDamage
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(newCombatCommand.IDIssuer);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Damage caused by a status rather than a command: no triggers, redirection or dodge are
  /// evaluated, and the amount gets the status damage bonus on top of the normal modifiers.
  /// </summary>
  public void Effect_CheckStatusDealDamage() {
    NewCombatStatus statusFromEffect = CombatUtils.GetStatusFromEffect(in_Effect);
    // Without a status behind the effect, no damage is queued at all.
    if (statusFromEffect == null)
      return;
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor target = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.DealDamage
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(target.ID);
      // The parameters use the same [DamageType, amount] layout as Effect_CheckDealDamage.
      int modifiedDamageAmount = Manager.GetModifiedDamageAmount(in_Effect, target, (DamageType)in_Effect.Parameters[0], in_Effect.Parameters[1]);
      int statusDamageBonusPerc = ModifierManager.GetStatusDamageBonusPerc(statusFromEffect);
      // The percentage applies to the already modified amount; e.g. 10 with a 30 percent bonus
      // gives 10 * 1.3 = 13, and a negative percentage lowers it.
      float num = modifiedDamageAmount * (1f + 0.01f * statusDamageBonusPerc);
      // Mathf.RoundToInt sends a value ending in .5 to the even neighbour, so 12.5 becomes 12.
      newCombatEffect.Parameters[0] = Mathf.RoundToInt(num);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Same attack handling as Effect_CheckDealDamage, then one status attempt for each target that
  /// is hit; the layout is [DamageType, amount, StatusType, further status parameters].
  /// </summary>
  public void Effect_CheckDealDamageAndAddStatus() {
    NewCombatCommand commandFromEffect = CombatUtils.GetCommandFromEffect(in_Effect);
    if (commandFromEffect != null) {
      Manager.ActivateTrigger(commandFromEffect, in_Effect, NewCombatCommandSpec.CommandActivationType.OnAttack);
      Manager.ActivateTrigger(commandFromEffect, in_Effect, NewCombatCommandSpec.CommandActivationType.OnAttacked);
    }
    // FirstOrDefault lets the issuer be null here; it is only passed on to CantAddStatus.
    NewCombatActor newCombatActor = Manager.Actors.FirstOrDefault((NewCombatActor a) => a.ID == in_Effect.IDIssuer);
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor1 = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      NewCombatActor attackRedirectTarget = commandFromEffect != null ? ModifierManager.GetAttackRedirectTarget(commandFromEffect, newCombatActor1) : null;
      if (attackRedirectTarget != null)
        newCombatActor1 = attackRedirectTarget;
      // A dodged target receives neither damage nor status, because the loop goes straight on to
      // the next target.
      if (ModifierManager.IsAttackDodged(commandFromEffect, newCombatActor1)) {
        NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.PreventDealDamage,
          IDIssuer = newCombatActor1.ID
        };
        newCombatEffect1.IDTargets.Clear();
        newCombatEffect1.IDTargets.Add(commandFromEffect.IDIssuer);
        out_Effects.Add(newCombatEffect1);
        continue;
      }
      NewCombatEffect newCombatEffect2 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.DealDamage
      };
      newCombatEffect2.IDTargets.Clear();
      newCombatEffect2.IDTargets.Add(newCombatActor1.ID);
      // Unlike Effect_CheckDealDamage, the DealDamage parameters are rebuilt to hold only the
      // final amount.
      newCombatEffect2.Parameters.Clear();
      newCombatEffect2.Parameters.Add(Manager.GetModifiedDamageAmount(in_Effect, newCombatActor1, (DamageType)in_Effect.Parameters[0], in_Effect.Parameters[1]));
      out_Effects.Add(newCombatEffect2);
      NewCombatStatusSpec.StatusType statusType = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[2];
      // The status is tested on the actor after redirection, against an issuer that may be null.
      if (!ModifierManager.CantAddStatus(statusType, newCombatActor1, newCombatActor)) {
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.CheckAddStatus
        };
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(newCombatActor1.ID);
        // Dropping the damage pair leaves [StatusType, further parameters], the layout
        // Effect_CheckAddStatus expects; e.g. [DamageType, 4, status, 2] becomes [status, 2].
        newCombatEffect.Parameters.RemoveRange(0, 2);
        out_Effects.Add(newCombatEffect);
        continue;
      }
      // Refusal: the target becomes the issuer and, for command effects, the command issuer
      // becomes the target; without a command the target list stays empty.
      NewCombatEffect newCombatEffect3 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.PreventAddStatus,
        IDIssuer = newCombatActor1.ID
      };
      newCombatEffect3.IDTargets.Clear();
      if (commandFromEffect != null)
        newCombatEffect3.IDTargets.Add(commandFromEffect.IDIssuer);
      newCombatEffect3.Parameters.Clear();
      // Only the refused status type is carried.
      newCombatEffect3.Parameters.Add(in_Effect.Parameters[2]);
      out_Effects.Add(newCombatEffect3);
    }
  }

  /// <summary>
  /// Runs the attack handling, then for each target that is not dodged removes one random ability
  /// type and queues a plain damage check; a dodged target keeps its abilities and gets nothing
  /// further.
  /// </summary>
  public void Effect_CheckDealDamageAndRemoveRandomAbility() {
    NewCombatCommand commandFromEffect = CombatUtils.GetCommandFromEffect(in_Effect);
    if (commandFromEffect != null) {
      Manager.ActivateTrigger(commandFromEffect, in_Effect, NewCombatCommandSpec.CommandActivationType.OnAttack);
      Manager.ActivateTrigger(commandFromEffect, in_Effect, NewCombatCommandSpec.CommandActivationType.OnAttacked);
    }
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      NewCombatActor attackRedirectTarget = commandFromEffect != null ? ModifierManager.GetAttackRedirectTarget(commandFromEffect, newCombatActor) : null;
      if (attackRedirectTarget != null)
        newCombatActor = attackRedirectTarget;
      if (ModifierManager.IsAttackDodged(commandFromEffect, newCombatActor)) {
        NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.PreventDealDamage,
          IDIssuer = newCombatActor.ID
        };
        newCombatEffect1.IDTargets.Clear();
        newCombatEffect1.IDTargets.Add(commandFromEffect.IDIssuer);
        out_Effects.Add(newCombatEffect1);
        continue;
      }
      // An actor without active abilities skips the removal but is still sent to the damage check
      // below.
      if (newCombatActor.ActiveAbilities.Count > 0) {
        // One ability instance is picked at random; Effect_RemoveAbility later removes every
        // ability of that instance's type, so duplicates of the type go together.
        NewCombatAbility randomListElement = Utils.GetRandomListElement<NewCombatAbility>(newCombatActor.ActiveAbilities);
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.RemoveAbility
        };
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(newCombatActor.ID);
        newCombatEffect.Parameters.Clear();
        newCombatEffect.Parameters.Add((int)randomListElement.Ability);
        out_Effects.Add(newCombatEffect);
      }
      // The follow-up copies in_Effect, keeping every parameter but only the current target.
      // It runs CheckDealDamage again, with the redirect and dodge checks, once per loop
      // iteration.
      NewCombatEffect newCombatEffect2 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckDealDamage
      };
      newCombatEffect2.IDTargets.Clear();
      // curTargetID is the listed ID before redirection, so the follow-up evaluates redirection
      // afresh and, for command effects, fires the OnAttack and OnAttacked triggers again.
      newCombatEffect2.IDTargets.Add(curTargetID);
      out_Effects.Add(newCombatEffect2);
    }
  }

  /// <summary>
  /// Like Effect_CheckDealDamageAndAddStatus but for any number of statuses: the layout is
  /// [DamageType, amount, status1, status2, ...], and each status from index 2 on gets its own add
  /// or refusal decision.
  /// </summary>
  public void Effect_CheckDealDamageAndAddStatuses() {
    NewCombatCommand commandFromEffect = CombatUtils.GetCommandFromEffect(in_Effect);
    if (commandFromEffect != null) {
      Manager.ActivateTrigger(commandFromEffect, in_Effect, NewCombatCommandSpec.CommandActivationType.OnAttack);
      Manager.ActivateTrigger(commandFromEffect, in_Effect, NewCombatCommandSpec.CommandActivationType.OnAttacked);
    }
    NewCombatActor newCombatActor = Manager.Actors.FirstOrDefault((NewCombatActor a) => a.ID == in_Effect.IDIssuer);
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor1 = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      NewCombatActor attackRedirectTarget = commandFromEffect != null ? ModifierManager.GetAttackRedirectTarget(commandFromEffect, newCombatActor1) : null;
      if (attackRedirectTarget != null)
        newCombatActor1 = attackRedirectTarget;
      if (ModifierManager.IsAttackDodged(commandFromEffect, newCombatActor1)) {
        NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.PreventDealDamage,
          IDIssuer = newCombatActor1.ID
        };
        newCombatEffect1.IDTargets.Clear();
        newCombatEffect1.IDTargets.Add(commandFromEffect.IDIssuer);
        out_Effects.Add(newCombatEffect1);
        continue;
      }
      NewCombatEffect newCombatEffect2 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.DealDamage
      };
      newCombatEffect2.IDTargets.Clear();
      newCombatEffect2.IDTargets.Add(newCombatActor1.ID);
      // Only index 0 is replaced, so the DealDamage keeps the whole list including the status
      // types; Effect_DealDamage reads just index 0.
      newCombatEffect2.Parameters[0] = Manager.GetModifiedDamageAmount(in_Effect, newCombatActor1, (DamageType)in_Effect.Parameters[0], in_Effect.Parameters[1]);
      out_Effects.Add(newCombatEffect2);
      // With only two parameters the loop does not run and only the damage is queued; e.g.
      // [DamageType, 4, A, B] queues the damage plus one decision each for A and B.
      for (int i = 2; i < in_Effect.Parameters.Count; i++) {
        NewCombatStatusSpec.StatusType statusType = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[i];
        if (!ModifierManager.CantAddStatus(statusType, newCombatActor1, newCombatActor)) {
          NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
            Effect2 = EffectType2.CheckAddStatus
          };
          newCombatEffect.IDTargets.Clear();
          newCombatEffect.IDTargets.Add(newCombatActor1.ID);
          newCombatEffect.Parameters.Clear();
          newCombatEffect.Parameters.Add(in_Effect.Parameters[i]);
          // The -1 is carried as the expiry anchor: Effect_CheckAddStatus inserts another -1 at
          // index 1, so Effect_AddStatus receives [status, -1, -1] and takes -1 as expFrom with
          // [-1] as extra parameters.
          newCombatEffect.Parameters.Add(-1);
          out_Effects.Add(newCombatEffect);
          // continue moves to the next status of the same target, not to the next target.
          continue;
        }
        NewCombatEffect newCombatEffect3 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.PreventAddStatus,
          IDIssuer = newCombatActor1.ID
        };
        newCombatEffect3.IDTargets.Clear();
        if (commandFromEffect != null)
          newCombatEffect3.IDTargets.Add(commandFromEffect.IDIssuer);
        newCombatEffect3.Parameters.Clear();
        newCombatEffect3.Parameters.Add(in_Effect.Parameters[i]);
        out_Effects.Add(newCombatEffect3);
      }
    }
  }

  /// <summary>
  /// Aims one damage check at every actor, on either side, that holds the status in Parameters[2]
  /// and can be targeted by attacks.
  /// </summary>
  public void Effect_CheckDealDamageStatus() {
    NewCombatStatusSpec.StatusType status = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[2];
    List<NewCombatActor> list = Manager.Actors.Where((NewCombatActor a) => Manager.HasStatus(status, a.ID) && !ModifierManager.GetActorCantBeTargetedFromAttacks(a)).ToList();
    NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect);
    newCombatEffect.Effect2 = EffectType2.CheckDealDamage;
    // The target list is replaced outright; when no actor qualifies, the CheckDealDamage still
    // goes out with no targets and then only fires the command triggers, if there is a command.
    newCombatEffect.IDTargets = list.Select((NewCombatActor a) => a.ID).ToList();
    // Removing the status leaves [DamageType, amount, ...] for Effect_CheckDealDamage.
    newCombatEffect.Parameters.RemoveAt(2);
    out_Effects.Add(newCombatEffect);
  }

  /// <summary>
  /// Picks one actor at random among all that can be targeted by attacks, whatever their side, and
  /// sends a damage check to it; nothing is queued when no actor qualifies.
  /// </summary>
  public void Effect_CheckRandomDealDamage() {
    List<NewCombatActor> list = Manager.Actors.Where((NewCombatActor a) => !ModifierManager.GetActorCantBeTargetedFromAttacks(a)).ToList();
    if (list.Count > 0) {
      NewCombatActor randomListElement = Utils.GetRandomListElement<NewCombatActor>(list);
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckDealDamage
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(randomListElement.ID);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Applies the damage in Parameters[0] to the first target only. A kill queues an AddStatus; a
  /// survivor hit by a command may receive the command's on-attack statuses, and the attacker may
  /// lose statuses of its own.
  /// </summary>
  public void Effect_DealDamage() {
    // Replaces any list the caller placed in out_Effects.
    out_Effects = new List<NewCombatEffect>();
    NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == in_Effect.IDTargets[0]);
    NewCombatCommand commandFromEffect = CombatUtils.GetCommandFromEffect(in_Effect);
    // Example: HP 5 and damage 7 give -2, which the next branch clamps to 0.
    newCombatActor.HP -= in_Effect.Parameters[0];
    if (newCombatActor.HP <= 0) {
      newCombatActor.HP = 0;
      // Keeps in_Effect's issuer and targets; the status type is the fixed value 5 with -1 as
      // expiry anchor, in the [StatusType, expFrom] layout Effect_AddStatus reads.
      NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.AddStatus
      };
      newCombatEffect1.Parameters.Clear();
      newCombatEffect1.Parameters.Add(5);
      newCombatEffect1.Parameters.Add(-1);
      out_Effects.Add(newCombatEffect1);
    } else if (commandFromEffect != null) {
      List<NewCombatStatusSpec.StatusType> statusesToAddOnTargetOnAttack = ModifierManager.GetStatusesToAddOnTargetOnAttack(commandFromEffect);
      foreach (NewCombatStatusSpec.StatusType type in statusesToAddOnTargetOnAttack) {
        // These keep in_Effect's targets, so the statuses go to the damaged actor.
        NewCombatEffect newCombatEffect2 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.CheckAddStatus
        };
        newCombatEffect2.Parameters.Clear();
        newCombatEffect2.Parameters.Add((int)type);
        out_Effects.Add(newCombatEffect2);
      }
      // The attacker is found by in_Effect.IDIssuer, which need not equal the command's issuer;
      // when that actor is gone the self-removals are skipped.
      NewCombatActor newCombatActor1 = Manager.Actors.FirstOrDefault((NewCombatActor a) => a.ID == in_Effect.IDIssuer);
      if (newCombatActor1 != null) {
        List<NewCombatStatusSpec.StatusType> statusesToRemoveOnSelfOnAttack = ModifierManager.GetStatusesToRemoveOnSelfOnAttack(commandFromEffect);
        foreach (NewCombatStatusSpec.StatusType status in statusesToRemoveOnSelfOnAttack) {
          NewCombatEffect newCombatEffect3 = new NewCombatEffect(in_Effect){
            Effect2 = EffectType2.CheckRemoveStatus
          };
          newCombatEffect3.IDTargets.Clear();
          newCombatEffect3.IDTargets.Add(newCombatActor1.ID);
          newCombatEffect3.Parameters.Clear();
          newCombatEffect3.Parameters.Add((int)status);
          out_Effects.Add(newCombatEffect3);
        }
      }
    }
  }

  /// <summary>
  /// Runs no code: executing a PreventDealDamage changes no state.
  /// </summary>
  public void Effect_PreventDealDamage() {}

  /// <summary>
  /// Removes every active ability of the type in Parameters[0] from the first target; when it holds
  /// none of that type nothing changes.
  /// </summary>
  public void Effect_RemoveAbility() {
    NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == in_Effect.IDTargets[0]);
    NewCombatAbilitySpec.AbilityType ability = (NewCombatAbilitySpec.AbilityType)in_Effect.Parameters[0];
    newCombatActor.ActiveAbilities.RemoveAll(a => a.Ability == ability);
  }

  /// <summary>
  /// Queues AddAbility only when the first target lacks the ability, so this path never adds it
  /// twice; the parameters pass through unchanged.
  /// </summary>
  public void Effect_CheckAddAbility() {
    NewCombatAbilitySpec.AbilityType ability = (NewCombatAbilitySpec.AbilityType)in_Effect.Parameters[0];
    NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == in_Effect.IDTargets[0]);
    if (!Manager.HasAbility(ability, newCombatActor.ID)) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.AddAbility
      };
      out_Effects.Add(newCombatEffect);
    }
  }

  public void Effect_AddAbility() {
    NewCombatAbilitySpec.AbilityType ability = (NewCombatAbilitySpec.AbilityType)in_Effect.Parameters[0];
    // Works on a copy, so removing the ability type leaves in_Effect's parameters intact; e.g.
    // [ability, 3, 1] hands [3, 1] to Manager.AddAbility.
    List<int> parameters = new List<int>(in_Effect.Parameters);
    parameters.RemoveAt(0);
    Manager.AddAbility(ability, in_Effect.IDTargets[0], parameters);
  }

  /// <summary>
  /// Gives a plain status add an expiry anchor of -1 by inserting it at index 1; e.g. [status, 2]
  /// becomes [status, -1, 2]. Insert throws on an empty list, so at least the status type must be
  /// present.
  /// </summary>
  public void Effect_CheckAddStatus() {
    NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
      Effect2 = EffectType2.CheckAddStatusExpires
    };
    newCombatEffect.Parameters.Insert(1, -1);
    out_Effects.Add(newCombatEffect);
  }

  /// <summary>
  /// Runs the same insertion as Effect_CheckAddStatus; only the effect type differs.
  /// </summary>
  public void Effect_CheckAddStatusFromCommand() {
    Effect_CheckAddStatus();
  }

  /// <summary>
  /// Layout [StatusType, ActorCategory, ...]: one actor of that category is chosen at random,
  /// excluding actors holding the Dead status; nothing is queued when none remains.
  /// </summary>
  public void Effect_CheckRandomAddStatusCategory() {
    NewCombatActorSpec.ActorCategory category = (NewCombatActorSpec.ActorCategory)in_Effect.Parameters[1];
    List<NewCombatActor> list = CombatUtils.GetActorsOfCategory(category).Where((NewCombatActor a) => !Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();
    if (list.Count > 0) {
      NewCombatActor randomListElement = Utils.GetRandomListElement<NewCombatActor>(list);
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckAddStatus
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(randomListElement.ID);
      // Dropping the category leaves [StatusType, ...] for Effect_CheckAddStatus, which then
      // inserts the -1 anchor.
      newCombatEffect.Parameters.RemoveAt(1);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Like Effect_CheckRandomAddStatusCategory but without the -1 insertion: from [StatusType,
  /// category, expFrom, ...] the category is removed and Effect_CheckAddStatusExpires receives
  /// [StatusType, expFrom, ...].
  /// </summary>
  public void Effect_CheckRandomAddStatusCategoryExpires() {
    NewCombatActorSpec.ActorCategory category = (NewCombatActorSpec.ActorCategory)in_Effect.Parameters[1];
    List<NewCombatActor> list = CombatUtils.GetActorsOfCategory(category).Where((NewCombatActor a) => !Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();
    if (list.Count > 0) {
      NewCombatActor randomListElement = Utils.GetRandomListElement<NewCombatActor>(list);
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckAddStatusExpires
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(randomListElement.ID);
      newCombatEffect.Parameters.RemoveAt(1);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Layout [StatusType, sibling StatusType, ...]: every actor that caused the sibling status,
  /// together with the actors GetActorAndSiblings returns for it, gets a status check.
  /// </summary>
  public void Effect_CheckAddStatusOnSiblingStatusIssuer() {
    NewCombatStatusSpec.StatusType siblingStatus = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[1];
    List<NewCombatActor> list = Manager.Actors.Where((NewCombatActor a) => Manager.HasCausedStatus(siblingStatus, a.ID)).ToList();
    List<NewCombatActor> issuerSiblings = new List<NewCombatActor>();
    list.ForEach(delegate(NewCombatActor a) {
      // The collected list is not de-duplicated: an actor reached through two issuers appears
      // twice and receives two CheckAddStatus effects.
      issuerSiblings.AddRange(CombatUtils.GetActorAndSiblings(a));
    });
    foreach (NewCombatActor item in issuerSiblings) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckAddStatus
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(item.ID);
      // Removing the sibling status leaves [StatusType, ...] for the next step.
      newCombatEffect.Parameters.RemoveAt(1);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Last gate before a status is added. Expects [StatusType, expFrom, ...] and tests each target
  /// with CantAddStatus against the issuer actor, which may be null.
  /// </summary>
  public void Effect_CheckAddStatusExpires() {
    NewCombatCommand commandFromEffect = CombatUtils.GetCommandFromEffect(in_Effect);
    NewCombatActor newCombatActor = Manager.Actors.FirstOrDefault((NewCombatActor a) => a.ID == in_Effect.IDIssuer);
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor1 = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      NewCombatStatusSpec.StatusType statusType = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[0];
      // A permitted target gets an AddStatus carrying the full parameter list, so expFrom and any
      // extra entries reach Effect_AddStatus.
      if (!ModifierManager.CantAddStatus(statusType, newCombatActor1, newCombatActor)) {
        NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.AddStatus
        };
        newCombatEffect1.IDTargets.Clear();
        newCombatEffect1.IDTargets.Add(newCombatActor1.ID);
        out_Effects.Add(newCombatEffect1);
        continue;
      }
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.PreventAddStatus,
        IDIssuer = newCombatActor1.ID
      };
      newCombatEffect.IDTargets.Clear();
      // Without a command the refusal is aimed at -1, where the damage-and-status handlers leave
      // the target list empty instead.
      newCombatEffect.IDTargets.Add(commandFromEffect != null ? commandFromEffect.IDIssuer : -1);
      newCombatEffect.Parameters.Clear();
      newCombatEffect.Parameters.Add(in_Effect.Parameters[0]);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Adds the status in Parameters[0] to each target through Manager.AddStatus, with Parameters[1]
  /// as expFrom and the entries from index 2 on as status parameters; e.g. [status, 2, 9, 4] gives
  /// expFrom 2 and parameters [9, 4].
  /// </summary>
  public void Effect_AddStatus() {
    NewCombatCommand commandFromEffect = CombatUtils.GetCommandFromEffect(in_Effect);
    NewCombatStatusSpec.StatusType statusType = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[0];
    int expFrom = in_Effect.Parameters[1];
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      List<int> list = new List<int>();
      // Parameters must hold at least two entries, as index 1 is read above; with exactly two the
      // extra list stays empty.
      if (in_Effect.Parameters.Count > 2)
        list.AddRange(in_Effect.Parameters.GetRange(2, in_Effect.Parameters.Count - 2));
      // The recorded issuer is the command's issuer when there is a command and the target itself
      // otherwise; in_Effect.IDIssuer plays no part.
      NewCombatStatus newCombatStatus = Manager.AddStatus(statusType, (commandFromEffect == null) ? newCombatActor.ID : commandFromEffect.IDIssuer, newCombatActor.ID, list, expFrom);
      // A null result means no status was added, and then no chained statuses are queued.
      if (newCombatStatus != null) {
        // Chained statuses go back through Effect_CheckAddStatus, so each is gated by
        // CantAddStatus again and gets a -1 expiry anchor.
        List<NewCombatStatusSpec.StatusType> statusesToAddOnStatusAdded = ModifierManager.GetStatusesToAddOnStatusAdded(newCombatStatus);
        foreach (NewCombatStatusSpec.StatusType type in statusesToAddOnStatusAdded) {
          NewCombatEffect newCombatEffect2 = new NewCombatEffect(in_Effect){
            Effect2 = EffectType2.CheckAddStatus
          };
          newCombatEffect2.IDTargets.Clear();
          newCombatEffect2.IDTargets.Add(curTargetID);
          newCombatEffect2.Parameters.Clear();
          newCombatEffect2.Parameters.Add((int)type);
          out_Effects.Add(newCombatEffect2);
        }
      }
    }
  }

  /// <summary>
  /// Runs no code; executing a PreventAddStatus changes no state.
  /// </summary>
  public void Effect_PreventAddStatus() {}

  /// <summary>
  /// Gathers the target of every status of the given type into one CheckRemoveStatus; an actor
  /// holding two instances is listed twice, and an empty list yields an effect with no targets that
  /// does nothing.
  /// </summary>
  public void Effect_CheckRemoveAllStatus() {
    NewCombatStatusSpec.StatusType status = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[0];
    List<int> idTargets = Manager.Statuses.Where((NewCombatStatus s) => s.Status == status).Select((NewCombatStatus s) => s.IDTarget).ToList();
    NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
      Effect2 = EffectType2.CheckRemoveStatus,
      IDTargets = idTargets
    };
    out_Effects.Add(newCombatEffect);
  }

  /// <summary>
  /// Splits the targets: each one holding the status gets its own RemoveStatus and each one without
  /// it gets a PreventRemoveStatus, with the parameters carried over.
  /// </summary>
  public void Effect_CheckRemoveStatus() {
    NewCombatStatusSpec.StatusType status = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[0];
    foreach (int iDTarget in in_Effect.IDTargets) {
      if (Manager.HasStatus(status, iDTarget)) {
        NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.RemoveStatus
        };
        newCombatEffect1.IDTargets.Clear();
        newCombatEffect1.IDTargets.Add(iDTarget);
        out_Effects.Add(newCombatEffect1);
        continue;
      }
      NewCombatEffect newCombatEffect2 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.PreventRemoveStatus
      };
      newCombatEffect2.IDTargets.Clear();
      newCombatEffect2.IDTargets.Add(iDTarget);
      out_Effects.Add(newCombatEffect2);
    }
  }

  /// <summary>
  /// First throws if a target ID has no actor, so every listed target must still exist before
  /// Manager.RemoveStatus is called.
  /// </summary>
  public void Effect_RemoveStatus() {
    NewCombatStatusSpec.StatusType status = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[0];
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      Manager.RemoveStatus(status, newCombatActor.ID);
    }
  }

  /// <summary>
  /// Same code as Effect_RemoveStatus; only the effect type differs.
  /// </summary>
  public void Effect_RemoveStatusSilent() {
    Effect_RemoveStatus();
  }

  /// <summary>
  /// Like Effect_CheckRemoveStatus, but targets without the status are dropped without a
  /// PreventRemoveStatus.
  /// </summary>
  public void Effect_CheckRemoveStatusSilent() {
    NewCombatStatusSpec.StatusType status = (NewCombatStatusSpec.StatusType)in_Effect.Parameters[0];
    foreach (int iDTarget in in_Effect.IDTargets) {
      if (Manager.HasStatus(status, iDTarget)) {
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.RemoveStatusSilent
        };
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(iDTarget);
        out_Effects.Add(newCombatEffect);
      }
    }
  }

  /// <summary>
  /// Same code as Effect_AddStatus; only the effect type differs.
  /// </summary>
  public void Effect_AddStatusSilent() {
    Effect_AddStatus();
  }

  /// <summary>
  /// Runs no code.
  /// </summary>
  public void Effect_PreventRemoveStatus() {}

  /// <summary>
  /// Layout [HealType, amount]: each target that still has health and is not barred from healing
  /// gets its own Heal; other targets get nothing, not even a refusal.
  /// </summary>
  public void Effect_CheckHeal() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor target = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      if (CombatUtils.HasHealth(target.ID) && !ModifierManager.CantBeHealed(target)) {
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.Heal
        };
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(curTargetID);
        // Only index 0 is replaced with the modified amount, so the base amount stays at index 1.
        newCombatEffect.Parameters[0] = Manager.GetModifiedHealAmount(in_Effect, target, (HealType)in_Effect.Parameters[0], in_Effect.Parameters[1]);
        out_Effects.Add(newCombatEffect);
      }
    }
  }

  /// <summary>
  /// Adds Parameters[0] to each target and caps at the maximum; e.g. HP 8, heal 5 and max 10 give
  /// 13, which becomes 10.
  /// </summary>
  public void Effect_Heal() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      newCombatActor.HP += in_Effect.Parameters[0];
      newCombatActor.HP = Mathf.Min(newCombatActor.HP, CombatUtils.GetMaxHealth(newCombatActor));
    }
    // Leaves out_Effects as a new empty list, so a heal never queues follow-ups.
    out_Effects = new List<NewCombatEffect>();
  }

  /// <summary>
  /// Only commands still Inactive may be removed; a command in a later phase is skipped without a
  /// refusal, and First throws when a listed command ID is missing.
  /// </summary>
  public void Effect_CheckRemoveCommand() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatCommand newCombatCommand = Manager.Commands.First((NewCombatCommand c) => c.ID == curTargetID);
      if (newCombatCommand.Phase == NewCombatManager.CombatPhase.Inactive) {
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.RemoveCommand
        };
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(curTargetID);
        out_Effects.Add(newCombatEffect);
      }
    }
  }

  /// <summary>
  /// Targets are command IDs, and the phase is overwritten whatever it was.
  /// </summary>
  public void Effect_RemoveCommand() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatCommand newCombatCommand = Manager.Commands.First((NewCombatCommand c) => c.ID == curTargetID);
      // Removal takes the command out of play: a Resolved command takes no targets and never
      // resolves, and it stays in the list so that the history can still name it.
      newCombatCommand.Phase = NewCombatManager.CombatPhase.Resolved;
    }
  }

  /// <summary>
  /// Parameters[0] is the CommandType. When Manager.CanAddCommand allows it for this issuer and
  /// these targets, AddCommand is queued with [new ID, type]; otherwise a fresh
  /// PreventEnableCommand aimed at the issuer is queued.
  /// </summary>
  public void Effect_CheckAddCommand() {
    NewCombatCommandSpec.CommandType type = (NewCombatCommandSpec.CommandType)in_Effect.Parameters[0];
    if (Manager.CanAddCommand(type, in_Effect.IDIssuer, in_Effect.IDTargets, false, false)) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.AddCommand
      };
      newCombatEffect.Parameters.Clear();
      // The ID is computed from the IDs in Manager.Commands when this check runs, not when the
      // command is later added.
      newCombatEffect.Parameters.Add(Utils.GetFirstAvailableInt(Manager.Commands.Select((NewCombatCommand c) => c.ID).ToArray()));
      newCombatEffect.Parameters.Add((int)type);
      out_Effects.Add(newCombatEffect);
      return;
    }
    // A fresh effect: of in_Effect, only the issuer ID is carried, as its target.
    NewCombatEffect newCombatEffect1 = new NewCombatEffect();
    newCombatEffect1.Effect2 = EffectType2.PreventEnableCommand;
    newCombatEffect1.IDTargets.Add(in_Effect.IDIssuer);
    out_Effects.Add(newCombatEffect1);
  }

  /// <summary>
  /// Expects [command ID, CommandType], the layout Effect_CheckAddCommand produces; issuer and
  /// targets come from the effect itself.
  /// </summary>
  public void Effect_AddCommand() {
    int id = in_Effect.Parameters[0];
    NewCombatCommandSpec.CommandType type = (NewCombatCommandSpec.CommandType)in_Effect.Parameters[1];
    Manager.AddCommand(type, id, in_Effect.IDIssuer, in_Effect.IDTargets);
  }

  /// <summary>
  /// Queues one ResolveCommand per qualifying command, in the order of Manager.Commands, and
  /// resolves nothing itself, so the list is not changed while it is iterated.
  /// </summary>
  public void Effect_ResolveCommands() {
    foreach (NewCombatCommand command in Manager.Commands) {
      // Only Unresolved enemy commands with no activation prerequisite are queued here; player
      // commands are resolved elsewhere.
      if (command.Phase != NewCombatManager.CombatPhase.Unresolved)
        continue;
      // First throws if a command type has no spec.
      NewCombatCommandSpec newCombatCommandSpec = Manager.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command.CommandType);
      if (newCombatCommandSpec.ActivationPrerequisite != 0)
        continue;
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == command.IDIssuer);
      if (newCombatActor.Side != NewCombatManager.CombatSide.Enemy)
        continue;
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.ResolveCommand
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(command.ID);
      out_Effects.Add(newCombatEffect);
    }
  }

  public void Effect_ResolveCommand() {
    // Targets are command IDs.
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatCommand newCombatCommand = Manager.Commands.FirstOrDefault((NewCombatCommand c) => c.ID == curTargetID);
      // Missing commands and commands not in the Unresolved phase are skipped, so a command is
      // resolved at most once from this path.
      if (newCombatCommand != null && newCombatCommand.Phase == NewCombatManager.CombatPhase.Unresolved)
        Manager.ResolveCommand(newCombatCommand);
    }
  }

  /// <summary>
  /// Offers each player-side actor its first available command type through a fresh EnableCommand
  /// carrying the type in Parameters[0]; an actor barred by CantActorAddCommand gets a
  /// PreventEnableCommand, and an actor with no available command gets nothing.
  /// </summary>
  public void Effect_EnableCommands() {
    List<NewCombatActor> actorsFromSide = CombatUtils.GetActorsFromSide(NewCombatManager.CombatSide.Player, false);
    foreach (NewCombatActor actor in actorsFromSide) {
      if (!ModifierManager.CantActorAddCommand(actor)) {
        List<NewCombatCommandSpec.CommandType> commandsAvailableToPlayerActor = CombatUtils.GetCommandsAvailableToPlayerActor(actor);
        if (commandsAvailableToPlayerActor.Count > 0) {
          NewCombatEffect newCombatEffect1 = new NewCombatEffect();
          newCombatEffect1.Effect2 = EffectType2.EnableCommand;
          newCombatEffect1.IDTargets.Add(actor.ID);
          newCombatEffect1.Parameters.Add((int)commandsAvailableToPlayerActor[0]);
          // Only the first type is used when several are available; the warning is the only trace
          // of the others.
          if (commandsAvailableToPlayerActor.Count > 1)
            Debug.LogWarning("Actor " + actor.Name + " has more than one command available");
          out_Effects.Add(newCombatEffect1);
        }
      } else {
        NewCombatEffect newCombatEffect2 = new NewCombatEffect();
        newCombatEffect2.Effect2 = EffectType2.PreventEnableCommand;
        newCombatEffect2.IDTargets.Add(actor.ID);
        out_Effects.Add(newCombatEffect2);
      }
    }
  }

  /// <summary>
  /// Enables the command type in Parameters[0] for the first target only.
  /// </summary>
  public void Effect_EnableCommand() {
    NewCombatCommandSpec.CommandType commandType = (NewCombatCommandSpec.CommandType)in_Effect.Parameters[0];
    Manager.EnableCommand(commandType, in_Effect.IDTargets[0]);
  }

  public void Effect_PreventEnableCommand() {}

  public void Effect_OrderCommands() {
    Manager.OrderCommands();
  }

  /// <summary>
  /// IDTargets[0] is the command ID and Parameters the actor IDs to add as its targets; resolution
  /// is queued only when Manager.AddTargetsToCommand reports success.
  /// </summary>
  public void Effect_AddTargetsToCommandAndResolve() {
    NewCombatCommand newCombatCommand = Manager.Commands.First((NewCombatCommand c) => c.ID == in_Effect.IDTargets[0]);
    if (Manager.AddTargetsToCommand(newCombatCommand, in_Effect.Parameters)) {
      NewCombatEffect newCombatEffect = new NewCombatEffect();
      newCombatEffect.Effect2 = EffectType2.ResolveCommand;
      newCombatEffect.IDTargets.Add(newCombatCommand.ID);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// The issuer is the taunting actor. Each Inactive command that already has targets, was issued
  /// from the other side and has its first target on the taunter's side gets a CheckTaunt aimed at
  /// the command ID.
  /// </summary>
  public void Effect_CheckTauntAll() {
    NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == in_Effect.IDIssuer);
    foreach (NewCombatCommand curCommand in Manager.Commands) {
      if (curCommand.IDTargets.Count == 0)
        continue;
      if (curCommand.Phase != NewCombatManager.CombatPhase.Inactive)
        continue;
      NewCombatActor newCombatActor1 = Manager.Actors.First((NewCombatActor c) => c.ID == curCommand.IDIssuer);
      if (newCombatActor1.Side == newCombatActor.Side)
        continue;
      // Only the first target decides; a command whose first target is not on the taunter's side
      // is left alone even if later ones are.
      NewCombatActor newCombatActor2 = Manager.Actors.First((NewCombatActor c) => c.ID == curCommand.IDTargets[0]);
      if (newCombatActor2.Side != newCombatActor.Side)
        continue;
      NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckTaunt
      };
      newCombatEffect1.IDTargets.Clear();
      newCombatEffect1.IDTargets.Add(curCommand.ID);
      out_Effects.Add(newCombatEffect1);
    }
  }

  /// <summary>
  /// Tries to point the command at the taunter alone: when AreTargetsOKForCommand accepts [issuer],
  /// a ChangeCommandTarget is queued with the command ID kept in IDTargets and a copy of [issuer]
  /// as Parameters.
  /// </summary>
  public void Effect_CheckTaunt() {
    NewCombatCommand newCombatCommand = Manager.Commands.First((NewCombatCommand c) => c.ID == in_Effect.IDTargets[0]);
    List<int> list = new List<int>();
    list.Add(in_Effect.IDIssuer);
    if (Manager.AreTargetsOKForCommand(newCombatCommand, list)) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.ChangeCommandTarget,
        Parameters = new List<int>(list)
      };
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Replaces the targets of the command in IDTargets[0] with the actor IDs in Parameters.
  /// </summary>
  public void Effect_ChangeCommandTarget() {
    NewCombatCommand newCombatCommand = Manager.Commands.First((NewCombatCommand c) => c.ID == in_Effect.IDTargets[0]);
    Manager.ChangeTargetsToCommand(newCombatCommand, in_Effect.Parameters);
  }

  /// <summary>
  /// Keeps only targets that may roll and still have action points and sends them together to
  /// Effect_CheckRoll with empty parameters; no action point is spent here, and nothing is queued
  /// when none qualifies.
  /// </summary>
  public void Effect_CheckEntityReroll() {
    List<NewCombatActor> list1 = in_Effect.IDTargets.Select(delegate(int t) {
      // First throws if any target ID is missing from Manager.Actors.
      return Manager.Actors.First((NewCombatActor a) => a.ID == t);
    }).ToList();
    List<int> list2 = list1.Where((NewCombatActor a) => !ModifierManager.GetActorCantRoll(a) && a.ActionPointsLeft > 0).Select((NewCombatActor a) => a.ID).ToList();
    if (list2.Count > 0) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckRoll,
        IDTargets = new List<int>(list2)
      };
      newCombatEffect.Parameters.Clear();
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Sends every actor GetPlayerActorsRollingDice returns to Effect_CheckRoll in one effect, which
  /// is queued even when that list is empty.
  /// </summary>
  public void Effect_PlayerRolls() {
    List<NewCombatActor> playerActorsRollingDice = CombatUtils.GetPlayerActorsRollingDice();
    NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
      Effect2 = EffectType2.CheckRoll,
      IDTargets = playerActorsRollingDice.Select((NewCombatActor a) => a.ID).ToList()
    };
    out_Effects.Add(newCombatEffect);
  }

  /// <summary>
  /// For each target that may roll, queues the removal of its enabled, untargeted commands and then
  /// a ChangeDiceSide; a target that may not roll gets a PreventRoll. This order puts the removal
  /// ahead of the new side and the re-enabling it queues.
  /// </summary>
  public void Effect_CheckRoll() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor curTarget = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      // GetActorCantRoll is tested again, so a target that passed Effect_CheckEntityReroll is
      // checked once more here.
      if (!ModifierManager.GetActorCantRoll(curTarget)) {
        NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.RemoveEnabledCommands
        };
        newCombatEffect1.IDTargets.Clear();
        newCombatEffect1.IDTargets.Add(curTarget.ID);
        newCombatEffect1.Parameters.Clear();
        out_Effects.Add(newCombatEffect1);
        NewCombatEffect newCombatEffect2 = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.ChangeDiceSide
        };
        newCombatEffect2.IDTargets.Clear();
        newCombatEffect2.IDTargets.Add(curTargetID);
        newCombatEffect2.Parameters.Clear();
        // Forced rolls are matched on IDRef, not ID, and the first match wins.
        ForcedDiceRoll forcedDiceRoll = Manager.ForcedDiceRolls.FirstOrDefault((ForcedDiceRoll f) => f.ActorIDRef == curTarget.IDRef);
        // The int overload of Random.Range excludes its upper bound, so the side is 0 to 5.
        newCombatEffect2.Parameters.Add((forcedDiceRoll != null) ? forcedDiceRoll.RollIndex : UnityEngine.Random.Range(0, 6));
        out_Effects.Add(newCombatEffect2);
        continue;
      }
      NewCombatEffect newCombatEffect3 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.PreventRoll
      };
      newCombatEffect3.IDTargets.Clear();
      newCombatEffect3.IDTargets.Add(curTargetID);
      newCombatEffect3.Parameters.Clear();
      out_Effects.Add(newCombatEffect3);
    }
  }

  /// <summary>
  /// Rerolls the first target only if it has already rolled; RollIndex -1 is what
  /// Effect_ResetActorRollAP and Effect_ResetActorRoll write for an actor without a roll.
  /// </summary>
  public void Effect_CheckChangeDiceSide() {
    NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == in_Effect.IDTargets[0]);
    if (newCombatActor.RollIndex != -1) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.ChangeDiceSide
      };
      newCombatEffect.Parameters.Clear();
      newCombatEffect.Parameters.Add(UnityEngine.Random.Range(0, 6));
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Stores Parameters[0] as the first target's roll index, then queues EnableCommandsToActors with
  /// in_Effect's targets, so commands are offered again to the actors of this effect.
  /// </summary>
  public void Effect_ChangeDiceSide() {
    NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == in_Effect.IDTargets[0]);
    newCombatActor.RollIndex = in_Effect.Parameters[0];
    NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
      Effect2 = EffectType2.EnableCommandsToActors
    };
    newCombatEffect.Parameters.Clear();
    out_Effects.Add(newCombatEffect);
  }

  /// <summary>
  /// Same code as Effect_ChangeDiceSide; the side comes from Parameters[0] as set by whoever queued
  /// the effect, such as Effect_CheckPickDiceSide.
  /// </summary>
  public void Effect_PickDiceSide() {
    Effect_ChangeDiceSide();
  }

  /// <summary>
  /// For command effects, adds one transient modifier per basic modifier in the command's spec,
  /// owned by the command issuer, starting at the current turn and expiring at that modifier's
  /// TurnExpires; effects without a command add nothing.
  /// </summary>
  public void Effect_AddTransientModifiers() {
    NewCombatCommand commandFromEffect = CombatUtils.GetCommandFromEffect(in_Effect);
    if (commandFromEffect != null) {
      NewCombatCommandSpec newCombatCommandSpec = Manager.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == commandFromEffect.CommandType);
      foreach (NewCombatModifier basicModifier in newCombatCommandSpec.BasicModifiers) {
        NewCombatModifier newCombatModifier = new NewCombatModifier(basicModifier, commandFromEffect.IDIssuer, Manager.Turn, basicModifier.TurnExpires, NewCombatEffectSpec.EffectSource.Other);
        TransientModifier transientModifier = new TransientModifier();
        transientModifier.Modifier = newCombatModifier;
        Manager.TransientModifiers.Add(transientModifier);
      }
    }
  }

  /// <summary>
  /// The gate is CantActorAddCommand, not the actor's current points; each permitted target gets
  /// its own AddActionPoints with the parameters unchanged.
  /// </summary>
  public void Effect_CheckAddActionPoints() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      if (!ModifierManager.CantActorAddCommand(newCombatActor)) {
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.AddActionPoints
        };
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(curTargetID);
        out_Effects.Add(newCombatEffect);
      }
    }
  }

  public void Effect_AddActionPoints() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == curTargetID);
      // Parameters[0] is added as it stands, with no cap; a negative value lowers the points.
      newCombatActor.ActionPointsLeft += in_Effect.Parameters[0];
    }
  }

  /// <summary>
  /// Chooses the condition pot by fixed priority: the debug setting, then the manager's forced pot,
  /// then a random pick from GetAvailableConditionPots.
  /// </summary>
  public void Effect_PickRandomConditionPot() {
    if (Singleton<LevelManager>.Instance.gameStaticDB.Debug.CustomCombatForceRandomCondition) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.RandomConditionPotPicked
      };
      // The value is appended after any parameters in_Effect already carries, while
      // Effect_RandomConditionPotPicked reads index 0, so in_Effect is expected to carry none.
      newCombatEffect.Parameters.Add((int)Singleton<LevelManager>.Instance.gameStaticDB.Debug.CustomCombatRandomCondition2);
      out_Effects.Add(newCombatEffect);
      return;
    }
    if (Manager.ForcedConditionPot) {
      NewCombatEffect newCombatEffect1 = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.RandomConditionPotPicked
      };
      newCombatEffect1.Parameters.Add((int)Manager.ForcedRandomConditionPot);
      out_Effects.Add(newCombatEffect1);
      return;
    }
    List<NewCombatConditionPot.ConditionPot> availableConditionPots = CombatUtils.GetAvailableConditionPots();
    NewCombatEffect newCombatEffect2 = new NewCombatEffect(in_Effect){
      Effect2 = EffectType2.RandomConditionPotPicked
    };
    newCombatEffect2.Parameters.Add((int)Utils.GetRandomListElement<NewCombatConditionPot.ConditionPot>(availableConditionPots));
    out_Effects.Add(newCombatEffect2);
  }

  public void Effect_RandomConditionPotPicked() {
    Manager.ConditionPot = (NewCombatConditionPot.ConditionPot)in_Effect.Parameters[0];
  }

  /// <summary>
  /// Uses the forced condition when set; otherwise picks at random from GetAvailableConditionsInPot
  /// for the current pot, which also receives Manager.PastConditions. The value is appended as with
  /// the pot, so in_Effect should carry no parameters.
  /// </summary>
  public void Effect_PickCondition() {
    NewCombatEffect item = new NewCombatEffect(in_Effect){
      Effect2 = EffectType2.ConditionPicked
    };
    if (Manager.ForcedCondition) {
      item.Parameters.Add((int)Manager.ForcedRandomCondition);
    } else {
      List<NewCombatConditionSpec.ConditionType> availableConditionsInPot = CombatUtils.GetAvailableConditionsInPot(Manager.ConditionPot, Manager.PastConditions);
      item.Parameters.Add((int)Utils.GetRandomListElement<NewCombatConditionSpec.ConditionType>(availableConditionsInPot));
    }
    out_Effects.Add(item);
  }

  /// <summary>
  /// Records the condition, then clears the history once its length equals the pot's condition
  /// count; e.g. in a pot of three, the third pick empties PastConditions and the next pick starts
  /// a new cycle.
  /// </summary>
  public void Effect_ConditionPicked() {
    Manager.RandomCondition = (NewCombatConditionSpec.ConditionType)in_Effect.Parameters[0];
    Manager.PastConditions.Add(Manager.RandomCondition);
    int potConditionCount = CombatUtils.GetPotConditionCount(Manager.ConditionPot);
    // The test is equality on the list length, so duplicate entries in the history count toward
    // the total.
    if (potConditionCount == Manager.PastConditions.Count)
      Manager.PastConditions.Clear();
  }

  public void Effect_AIThink() {
    Manager.CombatAI.Think();
  }

  /// <summary>
  /// Removes each whaleboat actor that no actor names as its parent through IDParentActor; both
  /// caches are invalidated afterwards because they may still refer to removed actors.
  /// </summary>
  public void Effect_RemoveEmptyWhaleboats() {
    List<NewCombatActor> toRemove = Manager.Actors.Where(delegate(NewCombatActor a) {
      if (a.Actor != NewCombatActorSpec.ActorType.Whaleboat)
        return false;
      NewCombatActor newCombatActor = Manager.Actors.FirstOrDefault((NewCombatActor c) => c.IDParentActor == a.ID);
      return newCombatActor == null;
    }).ToList();
    Manager.Actors.RemoveAll(a => toRemove.Contains(a));
    ModifierManager.CacheValid = false;
    GuiManager.InvalidateActorCache();
  }

  /// <summary>
  /// Gives actors still marked -1 an ID, then rewrites ability and modifier ownership for every
  /// actor.
  /// </summary>
  public void Effect_InitActorIDs() {
    Manager.Actors.Where(a => a.ID == -1).ToList().ForEach(delegate(NewCombatActor a) {
      // The in-use set is rebuilt for each actor after the previous assignment, so IDs handed out
      // earlier in this loop are part of it.
      a.ID = Utils.GetFirstAvailableInt(Manager.Actors.Select(c => c.ID).ToArray());
    });
    // Runs over all actors, not only new ones, so each ability's IDAffected and each modifier's
    // IDOwner follow the actor's current ID.
    Manager.Actors.ForEach(delegate(NewCombatActor a) {
      a.ActiveAbilities.ForEach(delegate(NewCombatAbility ab) {
        ab.IDAffected = a.ID;
        ab.Modifiers.ForEach(delegate(NewCombatModifier m) {
          m.IDOwner = a.ID;
        });
      });
    });
  }

  /// <summary>
  /// Starts combat at turn 1 in the BeginTurn round; the round is set before AddStartPhaseEffects
  /// so that call sees BeginTurn.
  /// </summary>
  public void Effect_StartCombatPhase() {
    Manager.Result = NewCombatManager.CombatResult.Going;
    Manager.Turn = 1;
    Manager.Round = NewCombatManager.CombatRound.BeginTurn;
    Manager.AddStartPhaseEffects();
    GuiManager.InvalidateActorCache();
  }

  /// <summary>
  /// Advances Manager.Round by one, wrapping to the first value and adding a turn after the last;
  /// e.g. with four rounds, round 3 becomes 4, equal to the length, so it resets to 0 and Turn
  /// rises by one. This relies on CombatRound values running from 0 to n-1.
  /// </summary>
  public void Effect_SwitchCombatPhase() {
    NewCombatManager.CombatRound[] values = (NewCombatManager.CombatRound[])Enum.GetValues(typeof(NewCombatManager.CombatRound));
    int num = (int)Manager.Round;
    if (++num == values.Length) {
      num = 0;
      Manager.Turn++;
    }
    Manager.Round = (NewCombatManager.CombatRound)num;
    // Start-phase effects for the new round are added before listeners hear OnRoundFinished, so
    // listeners already see the new round and turn.
    Manager.AddStartPhaseEffects();
    Manager.Listeners.ForEach(delegate(ListenersWithPriority l) {
      l.Listener.OnRoundFinished();
    });
    GuiManager.InvalidateActorCache();
  }

  /// <summary>
  /// Removes commands issued by player-side actors that still have no targets, whatever their
  /// phase; matches are gathered first because Manager.Commands cannot change during the foreach.
  /// </summary>
  public void Effect_ClearUnusedPlayerCommands() {
    List<NewCombatCommand> toRemove = new List<NewCombatCommand>();
    foreach (NewCombatCommand curCommand in Manager.Commands) {
      // First throws when a command's issuer is no longer in Manager.Actors.
      NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => a.ID == curCommand.IDIssuer);
      if (newCombatActor.Side == NewCombatManager.CombatSide.Player && curCommand.IDTargets.Count == 0)
        toRemove.Add(curCommand);
    }
    Manager.Commands.RemoveAll(c => toRemove.Contains(c));
  }

  /// <summary>
  /// The effect's targets are matched against each command's issuer: every Unresolved command
  /// issued by a listed actor is removed.
  /// </summary>
  public void Effect_RemoveUnresolvedCommandsOnTargets() {
    List<NewCombatCommand> toRemove = Manager.Commands.Where((NewCombatCommand c) => in_Effect.IDTargets.Contains(c.IDIssuer) && c.Phase == NewCombatManager.CombatPhase.Unresolved).ToList();
    Manager.Commands.RemoveAll(c => toRemove.Contains(c));
  }

  /// <summary>
  /// Hands the current condition's begin-turn effects to the manager with source Condition; First
  /// throws if RandomCondition has no spec.
  /// </summary>
  public void Effect_TriggerBeginTurn() {
    NewCombatConditionSpec newCombatConditionSpec = Manager.Specs.ConditionSpecs.First((NewCombatConditionSpec s) => s.Condition == Manager.RandomCondition);
    Manager.AddEffects(newCombatConditionSpec.BeginTurnEffects, null, null, -1, NewCombatEffectSpec.EffectSource.Condition);
  }

  /// <summary>
  /// Hands end-of-turn effects to the manager in a fixed order: OnEndTurn command triggers, special
  /// rules, each status, each actor's active abilities, then the current condition; listeners hear
  /// OnTurnFinished last.
  /// </summary>
  public void Effect_TriggerEndTurn() {
    Manager.ActivateTrigger(null, null, NewCombatCommandSpec.CommandActivationType.OnEndTurn);
    foreach (NewCombatSpecialRuleSpec.SpecialRule curRule in Manager.SpecialRules) {
      NewCombatSpecialRuleSpec newCombatSpecialRuleSpec = Manager.Specs.SpecialRulesSpecs.First((NewCombatSpecialRuleSpec s) => s.Rule == curRule);
      Manager.AddEffects(newCombatSpecialRuleSpec.EndTurnEffects);
    }
    // Each status instance contributes its own effects, so an actor holding a status twice
    // contributes twice.
    foreach (NewCombatStatus curStatus in Manager.Statuses) {
      NewCombatStatusSpec newCombatStatusSpec = Manager.Specs.StatusSpecs.First((NewCombatStatusSpec s) => s.Status == curStatus.Status);
      Manager.AddStatusEffects(curStatus, newCombatStatusSpec.EndTurnEffects);
    }
    foreach (NewCombatActor actor in Manager.Actors) {
      foreach (NewCombatAbility curAbility in actor.ActiveAbilities) {
        NewCombatAbilitySpec newCombatAbilitySpec = Manager.Specs.AbilitySpecs.First((NewCombatAbilitySpec a) => a.Ability == curAbility.Ability);
        Manager.AddAbilityEffects(curAbility, newCombatAbilitySpec.EndTurnEffects);
      }
    }
    NewCombatConditionSpec newCombatConditionSpec = Manager.Specs.ConditionSpecs.First((NewCombatConditionSpec s) => s.Condition == Manager.RandomCondition);
    Manager.AddEffects(newCombatConditionSpec.EndTurnEffects, null, null, -1, NewCombatEffectSpec.EffectSource.Condition);
    Manager.Listeners.ForEach(delegate(ListenersWithPriority l) {
      l.Listener.OnTurnFinished();
    });
  }

  /// <summary>
  /// Hands over the start-deployment effects of each active special rule, in the order of
  /// Manager.SpecialRules.
  /// </summary>
  public void Effect_TriggerStartDeployment() {
    foreach (NewCombatSpecialRuleSpec.SpecialRule curRule in Manager.SpecialRules) {
      NewCombatSpecialRuleSpec newCombatSpecialRuleSpec = Manager.Specs.SpecialRulesSpecs.First((NewCombatSpecialRuleSpec s) => s.Rule == curRule);
      Manager.AddEffects(newCombatSpecialRuleSpec.StartDeploymentEffects);
    }
  }

  /// <summary>
  /// Resets every actor: action points come from the spec for its type and level, and RollIndex -1
  /// marks it as not having rolled, which Effect_CheckChangeDiceSide tests.
  /// </summary>
  public void Effect_ResetActorRollAP() {
    foreach (NewCombatActor actor in Manager.Actors) {
      NewCombatActorSpec actorSpec = Manager.Specs.GetActorSpec(actor.Actor, actor.Level);
      actor.ActionPointsLeft = actorSpec.ActionPoints;
      actor.RollIndex = -1;
      actor.RerollCount_OLD = 0;
    }
  }

  /// <summary>
  /// Empties the command list outright; Effect_RemoveAllCommands does the same.
  /// </summary>
  public void Effect_ClearCommands() {
    Manager.Commands.Clear();
  }

  /// <summary>
  /// Expired statuses are gathered first, their expiration effects are handed over while the
  /// statuses still exist, and only then are they removed.
  /// </summary>
  public void Effect_RemoveExpiredStatuses() {
    List<NewCombatStatus> expiredStatuses = Manager.Statuses.Where((NewCombatStatus s) => Manager.IsStatusExpired(s)).ToList();
    foreach (NewCombatStatus curStatus in expiredStatuses) {
      NewCombatStatusSpec newCombatStatusSpec = Manager.Specs.StatusSpecs.First((NewCombatStatusSpec s) => s.Status == curStatus.Status);
      Manager.AddStatusEffects(curStatus, newCombatStatusSpec.ExpirationEffects);
    }
    // Removal matches the gathered instances, so an unexpired status of the same type stays.
    Manager.Statuses.RemoveAll(s => expiredStatuses.Contains(s));
  }

  public void Effect_RemoveExpiredTransientModifiers() {
    // Drops each transient modifier that ModifierManager reports as expired; no effects are queued
    // for them.
    Manager.TransientModifiers.RemoveAll((TransientModifier m) => ModifierManager.IsModifierExpired(m.Modifier));
  }

  /// <summary>
  /// Tests end conditions in priority order, so a dead captain means Lose even when the combat is
  /// also won; e.g. captain dead and IsCombatWon true give Lose.
  /// </summary>
  public void Effect_CheckCombatFinish() {
    NewCombatManager.CombatResult combatResult = NewCombatManager.CombatResult.Going;
    if (CombatUtils.IsCaptainDead())
      combatResult = NewCombatManager.CombatResult.Lose;
    else if (Manager.IsCombatWon())
      combatResult = NewCombatManager.CombatResult.Win;
    else if (Manager.IsCombatFailed())
      combatResult = NewCombatManager.CombatResult.Fail;
    else if (Manager.IsCombatEscaped())
      combatResult = NewCombatManager.CombatResult.Escape;
    if (combatResult != NewCombatManager.CombatResult.Going) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CombatFinished
      };
      // Appended after any parameters in_Effect carries, while Effect_CombatFinished reads index
      // 0.
      newCombatEffect.Parameters.Add((int)combatResult);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Stores the result from Parameters[0], calls OnCombatFinished2 on the navigation manager when
  /// IsMobyDickDead holds, and queues RemoveAllCommands.
  /// </summary>
  public void Effect_CombatFinished() {
    Manager.Result = (NewCombatManager.CombatResult)in_Effect.Parameters[0];
    if (CombatUtils.IsMobyDickDead())
      GuiManager.NavCombatManager.OnCombatFinished2();
    NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
      Effect2 = EffectType2.RemoveAllCommands
    };
    out_Effects.Add(newCombatEffect);
  }

  /// <summary>
  /// Rebuilds each actor's modifier list from its spec's basic modifiers, owned by the actor's
  /// current ID, replacing whatever it held; it must follow Effect_InitActorIDs, which
  /// Effect_KeepEnemySlotsFilled queues first.
  /// </summary>
  public void Effect_InitActorModifiers() {
    foreach (NewCombatActor curActor in Manager.Actors) {
      NewCombatActorSpec actorSpec = Manager.Specs.GetActorSpec(curActor.Actor, curActor.Level);
      curActor.Modifiers = actorSpec.BasicModifiers.Select(delegate(NewCombatModifier m) {
        return new NewCombatModifier(m, curActor.ID, -1, NewCombatEffectSpec.EffectSource.Actor);
      }).ToList();
    }
  }

  /// <summary>
  /// Moves listed commands from Resolving to Resolved; missing commands and other phases are left
  /// as they are.
  /// </summary>
  public void Effect_SetCommandsResolved() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatCommand newCombatCommand = Manager.Commands.FirstOrDefault((NewCombatCommand c) => c.ID == curTargetID);
      if (newCombatCommand != null && newCombatCommand.Phase == NewCombatManager.CombatPhase.Resolving)
        newCombatCommand.Phase = NewCombatManager.CombatPhase.Resolved;
    }
  }

  /// <summary>
  /// For each listed actor, removes its Inactive commands that have no targets; commands that
  /// already have targets remain.
  /// </summary>
  public void Effect_RemoveEnabledCommands() {
    foreach (int curTargetID in in_Effect.IDTargets)
      Manager.Commands.RemoveAll((NewCombatCommand c) => c.IDIssuer == curTargetID && c.Phase == NewCombatManager.CombatPhase.Inactive && c.IDTargets.Count == 0);
  }

  /// <summary>
  /// Marks each target as not having rolled; First throws if a target is missing.
  /// </summary>
  public void Effect_ResetActorRoll() {
    List<NewCombatActor> list = in_Effect.IDTargets.Select(delegate(int t) {
      return Manager.Actors.First((NewCombatActor a) => t == a.ID);
    }).ToList();
    foreach (NewCombatActor item in list) {
      item.RollIndex = -1;
    }
  }

  /// <summary>
  /// Per target: an actor that may add commands first loses its Inactive, untargeted commands and
  /// then gets an EnableCommand for its first available type, while a barred actor gets a
  /// PreventEnableCommand. Unlike Effect_EnableCommands, it covers only the listed actors and
  /// clears before enabling.
  /// </summary>
  public void Effect_EnableCommandsToActors() {
    List<NewCombatActor> list1 = in_Effect.IDTargets.Select(delegate(int t) {
      return Manager.Actors.First((NewCombatActor a) => t == a.ID);
    }).ToList();
    foreach (NewCombatActor curActor in list1) {
      if (!ModifierManager.CantActorAddCommand(curActor)) {
        // Removal happens at once while the EnableCommand runs later, so in between the actor has
        // no enabled command.
        Manager.Commands.RemoveAll(delegate(NewCombatCommand c) {
          return c.IDIssuer == curActor.ID && c.Phase == NewCombatManager.CombatPhase.Inactive && c.IDTargets.Count == 0;
        });
        List<NewCombatCommandSpec.CommandType> commandsAvailableToPlayerActor = CombatUtils.GetCommandsAvailableToPlayerActor(curActor);
        if (commandsAvailableToPlayerActor.Count > 0) {
          NewCombatEffect newCombatEffect1 = new NewCombatEffect();
          newCombatEffect1.Effect2 = EffectType2.EnableCommand;
          newCombatEffect1.IDTargets.Clear();
          newCombatEffect1.IDTargets.Add(curActor.ID);
          newCombatEffect1.Parameters.Clear();
          newCombatEffect1.Parameters.Add((int)commandsAvailableToPlayerActor[0]);
          if (commandsAvailableToPlayerActor.Count > 1)
            Debug.LogWarning("Actor " + curActor.Name + " has more than one command available");
          out_Effects.Add(newCombatEffect1);
        }
      } else {
        NewCombatEffect newCombatEffect2 = new NewCombatEffect();
        newCombatEffect2.Effect2 = EffectType2.PreventEnableCommand;
        newCombatEffect2.IDTargets.Add(curActor.ID);
        out_Effects.Add(newCombatEffect2);
      }
    }
  }

  /// <summary>
  /// Targets are command IDs: each becomes a CheckAddStatus on that command's issuer, with
  /// parameters unchanged.
  /// </summary>
  public void Effect_CheckAddStatusIssuer() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatCommand newCombatCommand = Manager.Commands.First((NewCombatCommand c) => c.ID == curTargetID);
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.CheckAddStatus
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(newCombatCommand.IDIssuer);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Splits the targets into one PickDiceSide per actor, each keeping the side in Parameters[0].
  /// </summary>
  public void Effect_CheckPickDiceSide() {
    foreach (int iDTarget in in_Effect.IDTargets) {
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.PickDiceSide
      };
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(iDTarget);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// For each command being resolved that is in the Attack category and targets any of this
  /// effect's targets, queues a damage check on that command's issuer with this effect's
  /// parameters; e.g. a resolving attack by actor 2 on actor 4, with this effect targeting [4],
  /// sends the damage to actor 2.
  /// </summary>
  public void Effect_CheckDealDamageResolvingIssuer() {
    List<NewCombatCommand> commandsBeingResolved = Manager.GetCommandsBeingResolved();
    foreach (NewCombatCommand curCommand in commandsBeingResolved) {
      NewCombatCommandSpec newCombatCommandSpec = Manager.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == curCommand.CommandType);
      // A command matching several listed targets still yields a single effect.
      if (newCombatCommandSpec.Category == NewCombatCommandCategorySpec.CommandCategory.Attack && curCommand.IDTargets.Count((int t) => in_Effect.IDTargets.Contains(t)) > 0) {
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.CheckDealDamage
        };
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(curCommand.IDIssuer);
        out_Effects.Add(newCombatEffect);
      }
    }
  }

  /// <summary>
  /// Marks each listed command as revealed; First throws if one is missing.
  /// </summary>
  public void Effect_RevealCommand() {
    foreach (int curTargetID in in_Effect.IDTargets) {
      NewCombatCommand newCombatCommand = Manager.Commands.First((NewCombatCommand c) => c.ID == curTargetID);
      newCombatCommand.Revealed = true;
    }
  }

  /// <summary>
  /// Requires the issuer to still be in Manager.Actors. When an enemy card holds the Dead status,
  /// the first such card is scheduled to be replaced by a pirate whose level is drawn around the
  /// first PirateGuard actor's level, and modifiers are rebuilt afterwards.
  /// </summary>
  public void Effect_CheckSpawnPirate() {
    NewCombatActor newCombatActor = Manager.Actors.FirstOrDefault((NewCombatActor a) => a.ID == in_Effect.IDIssuer);
    if (newCombatActor != null) {
      NewCombatActor newCombatActor1 = CombatUtils.GetActorCards(NewCombatManager.CombatSide.Enemy).FirstOrDefault((NewCombatActor a) => Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID));
      if (newCombatActor1 != null) {
        NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
          Effect2 = EffectType2.SpawnPirate
        };
        newCombatEffect.Parameters.Clear();
        NewCombatActor newCombatActor2 = Manager.Actors.First((NewCombatActor a) => CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.PirateGuard));
        int level = newCombatActor2.Level;
        // The upper bound is exclusive; e.g. level 5 with offset 2 draws 3 to 6.
        int pirateLevel = UnityEngine.Random.Range(level - CombatUtils.Specs.NoQuarterPirateLevelOffset, level + CombatUtils.Specs.NoQuarterPirateLevelOffset);
        // Example: level 1 with offset 2 draws -1 to 2, and anything below 1 is raised to 1.
        pirateLevel = Mathf.Clamp(pirateLevel, 1, 8);
        newCombatEffect.Parameters.Add(pirateLevel);
        newCombatEffect.IDTargets.Clear();
        newCombatEffect.IDTargets.Add(newCombatActor1.ID);
        out_Effects.Add(newCombatEffect);
        // Queued after SpawnPirate, so modifiers are rebuilt once the new actor is in the list.
        out_Effects.Add(new NewCombatEffect(EffectType2.InitActorModifiers));
      }
    }
  }

  /// <summary>
  /// Builds a pirate of the guard's actor type at the level in Parameters[0], gives it a fresh ID
  /// and puts it in the dead actor's list position, moving the dead actor to the end; e.g. [a,
  /// dead, b] becomes [a, pirate, b, dead].
  /// </summary>
  public void Effect_SpawnPirate() {
    NewCombatActor newCombatActor = Manager.Actors.First((NewCombatActor a) => CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.PirateGuard));
    List<int> list = new List<int>();
    list.Add(in_Effect.Parameters[0]);
    NewCombatActor newCombatActor1 = Manager.EncountersGenerator.GetPirateGuardEncounter2(list, newCombatActor.Actor).First();
    // The ID is chosen while the dead actor is still listed, so its ID is among those passed in.
    newCombatActor1.ID = Utils.GetFirstAvailableInt(Manager.Actors.Select(a => a.ID).ToArray());
    NewCombatActor newCombatActor2 = Manager.Actors.FirstOrDefault((NewCombatActor a) => in_Effect.IDTargets.Contains(a.ID));
    int index = Manager.Actors.IndexOf(newCombatActor2);
    Manager.Actors.Insert(index, newCombatActor1);
    Manager.Actors.Remove(newCombatActor2);
    Manager.Actors.Add(newCombatActor2);
    // Rewrites the processed effect's first target, so whatever reads this effect afterwards sees
    // the new actor's ID.
    in_Effect.IDTargets[0] = newCombatActor1.ID;
    GuiManager.InvalidateActorCache();
  }

  /// <summary>
  /// Queues the dead-enemy replacement, ID assignment and modifier rebuild in that order, so the
  /// rebuilt modifiers use final IDs.
  /// </summary>
  public void Effect_KeepEnemySlotsFilled() {
    out_Effects.Add(new NewCombatEffect(EffectType2.CheckReplaceNextDeadEnemy));
    out_Effects.Add(new NewCombatEffect(EffectType2.InitActorIDs));
    out_Effects.Add(new NewCombatEffect(EffectType2.InitActorModifiers));
  }

  /// <summary>
  /// Takes the first enemy card holding the Dead status and a random entry of
  /// Manager.ActorsSubstitutes, passed on by its index in that list; nothing is queued when no dead
  /// enemy card is found.
  /// </summary>
  public void Effect_CheckReplaceNextDeadEnemy() {
    NewCombatActor newCombatActor = CombatUtils.GetActorCards(NewCombatManager.CombatSide.Enemy).FirstOrDefault((NewCombatActor a) => Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID));
    if (newCombatActor != null) {
      NewCombatActor randomListElement = Utils.GetRandomListElement<NewCombatActor>(Manager.ActorsSubstitutes);
      NewCombatEffect newCombatEffect = new NewCombatEffect(in_Effect){
        Effect2 = EffectType2.ReplaceDeadEnemy
      };
      newCombatEffect.Parameters.Clear();
      newCombatEffect.Parameters.Add(Manager.ActorsSubstitutes.IndexOf(randomListElement));
      newCombatEffect.IDTargets.Clear();
      newCombatEffect.IDTargets.Add(newCombatActor.ID);
      out_Effects.Add(newCombatEffect);
    }
  }

  /// <summary>
  /// Swaps substitute Parameters[0] into the dead actor's list position as Effect_SpawnPirate does,
  /// takes it out of the substitute pool so it cannot be picked again, and queues another check so
  /// dead enemies are replaced one at a time.
  /// </summary>
  public void Effect_ReplaceDeadEnemy() {
    // The index is read before the pool shrinks, so it must match the list as
    // Effect_CheckReplaceNextDeadEnemy saw it.
    NewCombatActor actor = Manager.ActorsSubstitutes[in_Effect.Parameters[0]];
    NewCombatActor newCombatActor = Manager.Actors.FirstOrDefault((NewCombatActor a) => in_Effect.IDTargets.Contains(a.ID));
    int index = Manager.Actors.IndexOf(newCombatActor);
    Manager.ActorsSubstitutes.Remove(actor);
    actor.ID = Utils.GetFirstAvailableInt(Manager.Actors.Select(a => a.ID).ToArray());
    Manager.Actors.Insert(index, actor);
    Manager.Actors.Remove(newCombatActor);
    Manager.Actors.Add(newCombatActor);
    out_Effects.Add(new NewCombatEffect(EffectType2.CheckReplaceNextDeadEnemy));
    in_Effect.IDTargets[0] = actor.ID;
    GuiManager.InvalidateActorCache();
  }

  /// <summary>
  /// Predeploys with [-1] at sea or on deck, flattening the per-group lists PredeploySea returns,
  /// and adds the predeployed actors to UndeployableActors.
  /// </summary>
  public void Effect_ForceDeployCaptain() {
    List<NewCombatActor> predeployedActors = new List<NewCombatActor>();
    if (CombatUtils.IsCombatOnSea()) {
      List<List<NewCombatActor>> list = GuiManager.PredeploySea(new int[1] {
        -1
      });
      list.ForEach(delegate(List<NewCombatActor> w) {
        predeployedActors.AddRange(w);
      });
    } else {
      predeployedActors = GuiManager.PredeployDeck(new int[1] {
        -1
      });
    }
    GuiManager.UndeployableActors.AddRange(predeployedActors);
  }

  /// <summary>
  /// Parameters hold IDUnique values; the hired crew members matching them are predeployed by their
  /// ID and added to UndeployableActors, at sea or on deck as in Effect_ForceDeployCaptain.
  /// </summary>
  public void Effect_ForceDeployUniqueCharacter() {
    List<NewCombatActor> predeployedActors = new List<NewCombatActor>();
    int[] ids = (from m in Singleton<LevelManager>.Instance.gameDB.GetHiredCrewMembers()
    where in_Effect.Parameters.Contains(m.IDUnique)
    select m.ID).ToArray();
    if (CombatUtils.IsCombatOnSea()) {
      List<List<NewCombatActor>> list = GuiManager.PredeploySea(ids);
      list.ForEach(delegate(List<NewCombatActor> w) {
        predeployedActors.AddRange(w);
      });
    } else {
      predeployedActors = GuiManager.PredeployDeck(ids);
    }
    GuiManager.UndeployableActors.AddRange(predeployedActors);
  }

  public void Effect_DisableDeployment() {
    GuiManager.CantAssign = true;
  }

  public void Effect_AdvanceToCombatPhase() {
    GuiManager.SkipDeployment = true;
  }

  /// <summary>
  /// Sets HP to 0 directly; unlike Effect_DealDamage, no AddStatus is queued.
  /// </summary>
  public void Effect_ZeroHP() {
    List<NewCombatActor> list = Manager.Actors.Where((NewCombatActor a) => in_Effect.IDTargets.Contains(a.ID)).ToList();
    list.ForEach(delegate(NewCombatActor a) {
      a.HP = 0;
    });
  }

  public void Effect_RemoveAllCommands() {
    Manager.Commands.Clear();
  }

  /// <summary>
  /// Runs no code.
  /// </summary>
  public void Effect_AddDamageBonusDummy() {}

  /// <summary>
  /// Saves the player-side actors together with the encounter type through DBUtils.
  /// </summary>
  public void Effect_SaveLastDeployment() {
    Singleton<DBUtils>.Instance.SaveLastDeployment(Manager.Actors.Where((NewCombatActor a) => a.Side == NewCombatManager.CombatSide.Player).ToList(), CombatUtils.GetEncounterType());
  }
}
