/*
 * Runs a turn-based combat as a MonoBehaviour that holds all combat state: actors, their commands,
 * statuses, queued effects, and the current result, turn and round. Players and the AI issue
 * commands through the Can, Enable and Add methods, which check round, action points and targets
 * and then spend action points. Resolving a command does not act directly; it pushes the command's
 * effects to the front of the Effects list. Effects are then started and ended one at a time, each
 * end running its effect spec's callback, whose output effects go ahead of the rest. Once every
 * effect is resolved and no command is pending, AdvanceCombatPhase queues the round's end effects,
 * and listeners are told of command and effect events in priority order.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookups by ID across this class mostly use First, which throws InvalidOperationException when
/// nothing matches, so IDs handed to these methods must belong to current actors, commands or
/// specs.
/// </summary>
public class NewCombatManager : MonoBehaviour
{
	/// <summary>
	/// Commands move Inactive (enabled, no targets), then Unresolved, Resolving and Resolved;
	/// effects move Unresolved, Resolving, Resolved.
	/// </summary>
	public enum CombatPhase
    {
        Unresolved, Resolving, Resolved, Inactive
    }

    public enum CombatPosition
    {
        Bow, Oars, Rudder, Deck, Escaped, AtSea
    }

    /// <summary>
    /// Going and Deployment are the two values under which the combat is not finished and may still
    /// advance; together with Round, Result also selects the phase spec whose start and end effects
    /// are queued.
    /// </summary>
    public enum CombatResult
    {
        Going, Win, Escape, Fail, Lose, Deployment, PostCombat
    }

    /// <summary>
    /// Round decides who may issue commands: enemies during EnemyPlan, the player during Roll or
    /// PlayerTurn. Player commands resolve in PlayerTurn and enemy commands in EnemyTurn.
    /// </summary>
    public enum CombatRound
    {
		BeginTurn, EnemyPlan, Roll, PlayerTurn, EnemyTurn, EndTurn
    }

    public enum CombatSide
    {
        Player, Enemy
    }

    public enum ExpireTime
    {
		EndPhase, EndTurn, OneTurn, TwoTurns, ThreeTurns, Never
    }

    public NewCombatManager.CombatResult Result;

    public int Turn;

    public NewCombatManager.CombatRound Round;

    public NewCombatManager.CombatSide FirstSideToAttack_OLD;

    public NewCombatManager.CombatSide Side_OLD;
    /// <summary>
    /// IDs stored in commands, statuses and effects refer to the ID of entries in this list.
    /// </summary>
    public List<NewCombatActor> Actors;

	public List<NewCombatCommand> Commands;

	public List<NewCombatStatus> Statuses;

	/// <summary>
	/// Newest effects sit at index 0, and resolution always takes the first Unresolved entry, so
	/// later-queued effects run before older ones. Resolved entries stay in the list until
	/// AdvanceCombatPhase clears it.
	/// </summary>
	public List<NewCombatEffect> Effects;

    public NewCombatOutcomeSpec.VictoryType Victory;

    /// <summary>
    /// Passed as in_Parameter to the outcome spec for Victory before its win or fail callback runs.
    /// </summary>
    public int VictoryParameter;

    public NewCombatConditionPot.ConditionPot ConditionPot;

    public NewCombatConditionSpec.ConditionType RandomCondition;

    public List<NewCombatConditionSpec.ConditionType> PastConditions;

    public NewCombatModifierManager ModifierManager;

    public NewCombatSpecs Specs;

    public NewCombatUtils CombatUtils;

    public NewCombatAI CombatAI;

    public NewCombatHistory History;

    public CombatEncountersGenerator EncountersGenerator;

    public List<TransientModifier> TransientModifiers;

    public List<NewCombatSpecialRuleSpec.SpecialRule> SpecialRules;

    public List<NewCombatActor> ActorsSubstitutes;

    public List<NewCombatActor> ActorsRemoved;

    [NonSerialized]
    public float CCR;

    [NonSerialized]
    public bool AutoCombat;

    private List<AvailableCommandsForActor> AvailableCommands_OLD;

    /// <summary>
    /// RegisterToListeners keeps this sorted by ascending Priority, so lower values are notified
    /// first.
    /// </summary>
    [HideInInspector]
    public List<ListenersWithPriority> Listeners;

    /// <summary>
    /// When set, CanAdvanceCombatPhase refuses to advance while Round equals StopRound, except
    /// during Deployment, which holds the combat at that round.
    /// </summary>
    public bool StopCombatOnPhase;

    public NewCombatManager.CombatRound StopRound;

    public List<ForcedDiceRoll> ForcedDiceRolls;

    public List<ForcedAITarget> ForcedAiTargets;

    [NonSerialized]
    public bool ForcedCondition;

    [NonSerialized]
    public NewCombatConditionSpec.ConditionType ForcedRandomCondition;

    [NonSerialized]
    public bool ForcedConditionPot;

    [NonSerialized]
    public NewCombatConditionPot.ConditionPot ForcedRandomConditionPot;

    /// <summary>
    /// Creates the forced-roll, forced-target and old command lists, which Reset later only clears,
    /// so Reset relies on Awake having run. Also initialises the AI and the history.
    /// </summary>
    private void Awake()
    {
        ForcedDiceRolls = new List<ForcedDiceRoll>();
        ForcedAiTargets = new List<ForcedAITarget>();

        AvailableCommands_OLD = new List<AvailableCommandsForActor>();

        CombatAI.Init();
        History.Init();
    }

    #region Combat phases
    /// <summary>
    /// Puts the manager into Deployment at turn 1, round BeginTurn, with DefeatAll victory, and
    /// empties all per-combat lists.
    /// </summary>
    public void Reset()
    {
        Result = CombatResult.Deployment;
        Turn = 1;
        Round = CombatRound.BeginTurn;
        Side_OLD = CombatSide.Player;
        Victory = NewCombatOutcomeSpec.VictoryType.DefeatAll;

        Actors.Clear();
        Commands.Clear();
        Statuses.Clear();
        Effects.Clear();
        PastConditions.Clear();
        History.Items.Clear();
        SpecialRules.Clear();

        ActorsSubstitutes.Clear();
        ActorsRemoved.Clear();

        AvailableCommands_OLD.Clear();
        TransientModifiers.Clear();

        // This runs after Result and Round are set, so the start effects queued here are those of
        // the Deployment/BeginTurn phase spec, if one exists.
        AddStartPhaseEffects();

        CCR = float.MaxValue;

        // Marks the modifier cache invalid so it is rebuilt for the emptied state.
        ModifierManager.CacheValid = false;
        
        ForcedDiceRolls.Clear();
        ForcedAiTargets.Clear();

        AutoCombat = false;

        ForcedConditionPot = false;
    }

    public void RegisterToListeners(NewCombatListener listener, int priority)
	{
		if (Listeners == null)
		{
			Listeners = new List<ListenersWithPriority>();
		}
		// Registering the same listener instance again is ignored, and its first priority is kept.
		if (Listeners.FirstOrDefault((ListenersWithPriority l) => l.Listener == listener) == null)
		{
			ListenersWithPriority listenersWithPriority = new ListenersWithPriority();
			listenersWithPriority.Listener = listener;
			listenersWithPriority.Priority = priority;
			this.Listeners.Add(listenersWithPriority);
			// OrderBy is stable, so listeners with equal priority keep their registration order.
			// The list is rebuilt as a new instance each time.
			this.Listeners = (from l in this.Listeners
			orderby l.Priority
			select l).ToList<ListenersWithPriority>();
		}
	}

	/// <summary>
	/// Returns the first Attack-category command in Resolving phase, in Commands order, or null
	/// when there is none. Each command's spec is found with First, which throws if a command type
	/// has no spec.
	/// </summary>
	public NewCombatCommand GetAttackCommandBeingResolved()
	{
		foreach (NewCombatCommand curCommand in this.Commands)
		{
			NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec s) => s.Command == curCommand.CommandType);
			if (newCombatCommandSpec.Category == NewCombatCommandCategorySpec.CommandCategory.Attack && curCommand.Phase == NewCombatManager.CombatPhase.Resolving)
			{
				return curCommand;
			}
		}
		return null;
	}

	public List<NewCombatModifier> GetAllModifiers()
	{
		return this.ModifierManager.GetAllModifiers();
	}

	/// <summary>
	/// Filters every modifier ModifierManager reports down to those whose owner ID equals actorID.
	/// </summary>
	public List<NewCombatModifier> GetModifiersOwnedByActor(int actorID)
	{
		return (from m in this.GetAllModifiers()
		where m.IDOwner == actorID
		select m).ToList<NewCombatModifier>();
	}

	/// <summary>
	/// Only attack commands clear transient modifiers flagged RemoveOnAttackResolved; commands of
	/// other categories leave them in place.
	/// </summary>
	public void OnCommandSetResolved(NewCombatCommand command)
	{
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command.CommandType);
		if (newCombatCommandSpec.Category == NewCombatCommandCategorySpec.CommandCategory.Attack)
		{
			this.TransientModifiers.RemoveAll((TransientModifier m) => m.RemoveOnAttackResolved);
		}
	}

	/// <summary>
	/// Commands issued by the removed actors and statuses placed on them are dropped by ID before
	/// the actors leave the list, so none still point at them. Statuses those actors caused on
	/// others are kept. The actors themselves are moved into ActorsRemoved.
	/// </summary>
	public void RemoveActorsFromCombat(List<NewCombatActor> toDelete)
	{
		this.Commands.RemoveAll((NewCombatCommand c) => toDelete.FirstOrDefault((NewCombatActor a) => a.ID == c.IDIssuer) != null);
		this.Statuses.RemoveAll((NewCombatStatus s) => toDelete.FirstOrDefault((NewCombatActor a) => a.ID == s.IDTarget) != null);
		this.Actors.RemoveAll((NewCombatActor a) => toDelete.Contains(a));
		this.ActorsRemoved.AddRange(toDelete);
		this.ModifierManager.CacheValid = false;
	}

	/// <summary>
	/// Drops player commands that still have no targets when their issuer has no action points
	/// left, such as an enabled but untargeted command after AP was spent elsewhere. Enemy commands
	/// are never removed here. The issuer lookup uses First, so every command's issuer must still
	/// be in Actors.
	/// </summary>
	public void InvalidateAvailableCommandsCache()
	{
		List<NewCombatCommand> toRemove = new List<NewCombatCommand>();
		foreach (NewCombatCommand curCommand in this.Commands)
		{
			NewCombatActor newCombatActor = this.Actors.First((NewCombatActor a) => a.ID == curCommand.IDIssuer);
			if (newCombatActor.Side == NewCombatManager.CombatSide.Player && curCommand.IDTargets.Count == 0 && newCombatActor.ActionPointsLeft == 0)
			{
				toRemove.Add(curCommand);
			}
		}
		// Removal is collected first and done after the loop, because changing a List during
		// foreach throws InvalidOperationException.
		this.Commands.RemoveAll((NewCombatCommand c) => toRemove.Contains(c));
	}

	/// <summary>
	/// Computes base damage by type, then applies ModifierManager's percent and flat bonuses and
	/// rounds. For example, Fixed with damageParam 4, a 25 percent bonus and a flat bonus of 1
	/// gives 4 × 1.25 + 1 = 6.
	/// </summary>
	public int GetModifiedDamageAmount(NewCombatEffect effect, NewCombatActor target, NewCombatEffectSpec.DamageType damageType, int damageParam)
	{
		int num = 0;
		// Looks up the effect's command only among Commands. When no command has that ID, this is
		// null and is passed to IsDamageZeroed as null.
		NewCombatCommand commandOrStatus = this.Commands.FirstOrDefault((NewCombatCommand c) => c.ID == effect.IDCommandStatus);
		if (this.ModifierManager.IsDamageZeroed(commandOrStatus, target))
		{
			return num;
		}
		NewCombatActor attacker = this.Actors.FirstOrDefault((NewCombatActor a) => a.ID == effect.IDIssuer);
		switch (damageType)
		{
		// Harpoon types scale the attacker's harpoon base damage by 1, 0.5, 2 or 3, and creature
		// types scale creature base damage by 1, 2 or 3.
		case NewCombatEffectSpec.DamageType.Harpoon:
			num = this.CombatUtils.GetHarpoonBaseDamage(attacker, 1f);
			break;
		case NewCombatEffectSpec.DamageType.ClumsyHarpoon:
			num = this.CombatUtils.GetHarpoonBaseDamage(attacker, 0.5f);
			break;
		case NewCombatEffectSpec.DamageType.DoubleHarpoon:
			num = this.CombatUtils.GetHarpoonBaseDamage(attacker, 2f);
			break;
		case NewCombatEffectSpec.DamageType.TripleHarpoon:
			num = this.CombatUtils.GetHarpoonBaseDamage(attacker, 3f);
			break;
		case NewCombatEffectSpec.DamageType.Creature:
			num = this.CombatUtils.GetCreatureBaseDamage(attacker, 1f);
			break;
		case NewCombatEffectSpec.DamageType.DoubleCreature:
			num = this.CombatUtils.GetCreatureBaseDamage(attacker, 2f);
			break;
		case NewCombatEffectSpec.DamageType.TripleCreature:
			num = this.CombatUtils.GetCreatureBaseDamage(attacker, 3f);
			break;
		case NewCombatEffectSpec.DamageType.Fixed:
			num = damageParam;
			break;
		case NewCombatEffectSpec.DamageType.FixedPlusHunting:
			// Adds the attacker's working Hunting skill level, looked up through its IDRef, to the
			// fixed amount.
			num = damageParam + Singleton<DBUtils>.Instance.GetWorkingSkillLevel(attacker.IDRef, CrewClassDB.WorkingSkillType.Hunting);
			break;
		}
		// A damage type not handled above leaves the base at 0, so only the flat bonus can make
		// the result non-zero.
		int damageBonusPerc = this.ModifierManager.GetDamageBonusPerc(effect);
		int damageBonusAdd = this.ModifierManager.GetDamageBonusAdd(effect);
		// Mathf.RoundToInt rounds halves to the even integer, so 7.5 becomes 8 and 6.5 becomes 6.
		return Mathf.RoundToInt((float)num * (1f + (float)damageBonusPerc * 0.01f) + (float)damageBonusAdd);
	}

	/// <summary>
	/// Gets the unresolved commands with this activation trigger from CombatUtils and resolves
	/// those that match the triggering effect.
	/// </summary>
	public void ActivateTrigger(NewCombatCommand command, NewCombatEffect effect, NewCombatCommandSpec.CommandActivationType trigger)
	{
		List<NewCombatCommand> unresolvedCommandsWithTrigger = this.CombatUtils.GetUnresolvedCommandsWithTrigger(trigger);
		this.ActivateCommandsTrigger(unresolvedCommandsWithTrigger, command, effect, trigger);
	}

	public void ActivateCommandsTrigger(List<NewCombatCommand> commands, NewCombatCommand attack, NewCombatEffect effect, NewCombatCommandSpec.CommandActivationType trigger)
	{
		switch (trigger)
		{
		// OnAttack resolves the commands whose targets include the effect's issuer, that is,
		// commands aimed at the attacker.
		case NewCombatCommandSpec.CommandActivationType.OnAttack:
			commands.Where((NewCombatCommand c) => c.IDTargets.Contains(effect.IDIssuer)).ToList<NewCombatCommand>().ForEach(delegate(NewCombatCommand c)
			{
				this.ResolveCommand(c);
			});
			break;
		// OnDamaged resolves nothing here.
		case NewCombatCommandSpec.CommandActivationType.OnDamaged:
			break;
		case NewCombatCommandSpec.CommandActivationType.OnAttacked:
			// OnAttacked resolves the commands sharing at least one target with the effect's
			// targets, then the commands CombatUtils returns for the attack. Distinct keeps that
			// second list from resolving the same command twice.
			commands.Where((NewCombatCommand c) => c.IDTargets.Count((int t) => effect.IDTargets.Contains(t)) > 0).ToList<NewCombatCommand>().ForEach(delegate(NewCombatCommand c)
			{
				this.ResolveCommand(c);
			});
			List<NewCombatCommand> youngMateAttackedCommands = this.CombatUtils.GetYoungMateAttackedCommands(attack);
			youngMateAttackedCommands.Distinct<NewCombatCommand>().ToList<NewCombatCommand>().ForEach(delegate(NewCombatCommand c)
			{
				this.ResolveCommand(c);
			});
			break;
		case NewCombatCommandSpec.CommandActivationType.OnEndTurn:
			// OnEndTurn resolves every command passed in, with no filtering.
			commands.ForEach(delegate(NewCombatCommand c)
			{
				this.ResolveCommand(c);
			});
			break;
		}
	}

    /// <summary>
    /// True when any status of this type sits on the target, whoever caused it.
    /// </summary>
    public bool HasStatus(NewCombatStatusSpec.StatusType status, int idTarget)
	{
		return this.Statuses.FirstOrDefault((NewCombatStatus s) => s.Status == status && s.IDTarget == idTarget) != null;
	}

	/// <summary>
	/// Removes every status of this type on the target and reports whether at least one was
	/// removed.
	/// </summary>
	public bool RemoveStatus(NewCombatStatusSpec.StatusType status, int idTarget)
	{
		return this.Statuses.RemoveAll((NewCombatStatus s) => s.IDTarget == idTarget && s.Status == status) > 0;
	}

	public bool HasCausedStatus(NewCombatStatusSpec.StatusType status, int idIssuer)
	{
		return this.Statuses.FirstOrDefault((NewCombatStatus s) => s.Status == status && s.IDCauser == idIssuer) != null;
	}

	/// <summary>
	/// A status can be added only when three things hold. The target's actor categories must
	/// overlap the spec's allowed targets, no modifier may block it, and either duplicates are
	/// allowed or the target does not already have it. An issuer ID matching no actor is passed on
	/// as null, but the target must exist.
	/// </summary>
	public bool CanAddStatus(NewCombatStatusSpec.StatusType status, int idIssuer, int idTarget)
	{
		NewCombatStatusSpec newCombatStatusSpec = this.Specs.StatusSpecs.First((NewCombatStatusSpec s) => s.Status == status);
		NewCombatActor newCombatActor = this.Actors.FirstOrDefault((NewCombatActor a) => a.ID == idIssuer);
		NewCombatActor newCombatActor2 = this.Actors.First((NewCombatActor a) => a.ID == idTarget);
		NewCombatActorSpec actorSpec = this.Specs.GetActorSpec(newCombatActor2);
		return actorSpec.Categories.Count((NewCombatActorSpec.ActorCategory t) => newCombatStatusSpec.Targets.Contains(t)) != 0 && !this.ModifierManager.CantAddStatus(status, newCombatActor2, newCombatActor) && (newCombatStatusSpec.AllowDuplicates || !this.HasStatus(status, idTarget));
	}

	/// <summary>
	/// Returns null, and changes nothing, when CanAddStatus fails.
	/// </summary>
	public NewCombatStatus AddStatus(NewCombatStatusSpec.StatusType status, int idIssuer, int idTarget, List<int> parameters, int expires)
	{
		if (!this.CanAddStatus(status, idIssuer, idTarget))
		{
			return null;
		}
		return this.AddStatusNoCheck(status, idIssuer, idTarget, parameters, expires);
	}

	/// <summary>
	/// Builds and stores a status without the CanAddStatus checks, so callers must ensure the
	/// target exists and the status is wanted.
	/// </summary>
	public NewCombatStatus AddStatusNoCheck(NewCombatStatusSpec.StatusType status, int idIssuer, int idTarget, List<int> parameters, int expires)
	{
		NewCombatStatus newCombatStatus = new NewCombatStatus();
		newCombatStatus.ID = -1;
		newCombatStatus.Status = status;
		newCombatStatus.IDCauser = idIssuer;
		newCombatStatus.IDTarget = idTarget;
		// Parameters are copied into a new list, so later changes to the caller's list do not
		// reach the status.
		newCombatStatus.Parameters = new List<int>(parameters);
		newCombatStatus.TurnStarted = this.Turn;
		NewCombatStatusSpec newCombatStatusSpec = this.Specs.StatusSpecs.First((NewCombatStatusSpec s) => s.Status == status);
		// An expires of -1 takes the spec's DefaultExpirationTurns; any other value is stored as
		// given.
		newCombatStatus.TurnExpires = ((expires != -1) ? expires : newCombatStatusSpec.DefaultExpirationTurns);
		// Each base modifier is owned by the causer when flagged ForCauser and by the target
		// otherwise, and is stamped with the current turn.
		newCombatStatus.Modifiers = (from m in newCombatStatusSpec.BaseModifiers
		select (!m.ForCauser) ? new NewCombatModifier(m.Modifier, idTarget, this.Turn, NewCombatEffectSpec.EffectSource.Status) : new NewCombatModifier(m.Modifier, idIssuer, this.Turn, NewCombatEffectSpec.EffectSource.Status)).ToList<NewCombatModifier>();
		// The status is added with ID -1 before its ID is computed from the IDs in Statuses. Its
		// assign effects are queued only afterwards, so they carry the computed ID.
		this.Statuses.Add(newCombatStatus);
		newCombatStatus.ID = Utils.GetFirstAvailableInt((from s in this.Statuses
		select s.ID).ToArray<int>());
		this.AddStatusEffects(newCombatStatus, newCombatStatusSpec.AssignEffects);
		return newCombatStatus;
	}

	/// <summary>
	/// Returns actors that caused at least one status of this type on anyone.
	/// </summary>
	public List<NewCombatActor> GetActorsThatCausedStatus(NewCombatStatusSpec.StatusType status)
	{
		return (from a in this.Actors
		where this.HasCausedStatus(status, a.ID)
		select a).ToList<NewCombatActor>();
	}

	public List<NewCombatActor> GetActorsWithStatus(NewCombatStatusSpec.StatusType status)
	{
		return (from a in this.Actors
		where this.HasStatus(status, a.ID)
		select a).ToList<NewCombatActor>();
	}

	/// <summary>
	/// Unlike damage, heal gets no modifier bonus. Crew heal uses the issuer's sea or deck base
	/// heal depending on whether the combat is at sea. Heal types not handled yield 0.
	/// </summary>
	public int GetModifiedHealAmount(NewCombatEffect effect, NewCombatActor target, NewCombatEffectSpec.HealType healType, int damageParam)
	{
		int result = 0;
		switch (healType)
		{
		case NewCombatEffectSpec.HealType.Crew:
		{
			NewCombatActor newCombatActor = this.Actors.First((NewCombatActor a) => a.ID == effect.IDIssuer);
			result = ((!this.CombatUtils.IsCombatOnSea()) ? this.CombatUtils.GetCrewDeckBaseHeal(newCombatActor.IDRef) : this.CombatUtils.GetCrewSeaBaseHeal(newCombatActor.IDRef));
			break;
		}
		case NewCombatEffectSpec.HealType.Fixed:
			result = damageParam;
			break;
		}
		return result;
	}

	/// <summary>
	/// Abilities are stored in the actor's ActiveAbilities rather than in Statuses. Their modifiers
	/// are owned by the target actor and stamped with the current turn. No duplicate check is made,
	/// so the same ability can be added twice.
	/// </summary>
	public void AddAbility(NewCombatAbilitySpec.AbilityType ability, int target, List<int> parameters)
	{
		NewCombatActor newCombatActor = this.Actors.First((NewCombatActor a) => a.ID == target);
		NewCombatAbilitySpec newCombatAbilitySpec = this.Specs.AbilitySpecs.First((NewCombatAbilitySpec s) => s.Ability == ability);
		NewCombatAbility newCombatAbility = new NewCombatAbility(ability, target);
		newCombatAbility.Parameters = new List<int>(parameters);
		newCombatAbility.Modifiers = (from m in newCombatAbilitySpec.BasicModifiers
		select new NewCombatModifier(m, target, this.Turn, NewCombatEffectSpec.EffectSource.Ability)).ToList<NewCombatModifier>();
		newCombatActor.ActiveAbilities.Add(newCombatAbility);
	}

	public bool HasAbility(NewCombatAbilitySpec.AbilityType ability, int idTarget)
	{
		NewCombatActor newCombatActor = this.Actors.First((NewCombatActor a) => a.ID == idTarget);
		return newCombatActor.ActiveAbilities.FirstOrDefault((NewCombatAbility a) => a.Ability == ability) != null;
	}

	/// <summary>
	/// True when any actor on the given side holds the ability.
	/// </summary>
	public bool HasAbility(NewCombatAbilitySpec.AbilityType ability, NewCombatManager.CombatSide side)
	{
		List<NewCombatActor> list = (from a in this.Actors
		where a.Side == side
		select a).ToList<NewCombatActor>();
		return list.FirstOrDefault((NewCombatActor t) => t.ActiveAbilities.FirstOrDefault((NewCombatAbility a) => a.Ability == ability) != null) != null;
	}

	/// <summary>
	/// Returns the first actor holding the ability, in Actors order, or null.
	/// </summary>
	public NewCombatActor GetActorWithAbility(NewCombatAbilitySpec.AbilityType ability)
	{
		return this.Actors.FirstOrDefault((NewCombatActor t) => t.ActiveAbilities.FirstOrDefault((NewCombatAbility a) => a.Ability == ability) != null);
	}

	/// <summary>
	/// Wraps each effect type in a new effect with the given source and inserts the batch at the
	/// front in its own order. The first listed effect therefore resolves first, and the whole
	/// batch runs before effects already queued.
	/// </summary>
	public bool AddEffects(List<NewCombatEffectSpec.EffectType2> effects, NewCombatEffectSpec.EffectSource source)
	{
		List<NewCombatEffect> newEffects = (from e in effects
		select new NewCombatEffect(e, source)).ToList<NewCombatEffect>();
		this.Effects.InsertRange(0, newEffects);
		newEffects.ForEach(delegate(NewCombatEffect e)
		{
			// IDs are assigned one by one after insertion, each call seeing the IDs already given
			// to earlier items in the batch.
			e.ID = Utils.GetFirstAvailableInt((from f in this.Effects
			select f.ID).ToArray<int>());
		});
		return true;
	}

	/// <summary>
	/// Queues new effects built from the given ones, not the given instances themselves.
	/// </summary>
	public bool AddEffects(List<NewCombatEffect> effects)
	{
		List<NewCombatEffect> newEffects = (from e in effects
		select new NewCombatEffect(e)).ToList<NewCombatEffect>();
		this.Effects.InsertRange(0, newEffects);
		newEffects.ForEach(delegate(NewCombatEffect e)
		{
			e.ID = Utils.GetFirstAvailableInt((from f in this.Effects
			select f.ID).ToArray<int>());
		});
		return true;
	}

	public bool AddEffect(NewCombatEffectSpec.EffectType2 effect)
	{
		// Queued at the front, so it is the next effect to resolve unless more are added before
		// resolution.
		NewCombatEffect newEffect = new NewCombatEffect(effect);
		this.Effects.Insert(0, newEffect);
		newEffect.ID = Utils.GetFirstAvailableInt((from f in this.Effects
		select f.ID).ToArray<int>());
		return true;
	}

	/// <summary>
	/// Unlike the list overloads, this queues the given instance itself and resets its phase to
	/// Unresolved, so it is picked up even if it was resolved before.
	/// </summary>
	public bool AddEffect(NewCombatEffect effect)
	{
		effect.Phase = NewCombatManager.CombatPhase.Unresolved;
		this.Effects.Insert(0, effect);
		effect.ID = Utils.GetFirstAvailableInt((from f in this.Effects
		select f.ID).ToArray<int>());
		return true;
	}

	public bool AddEffect(NewCombatEffectSpec.EffectType2 effect, int issuer, List<int> targets, int command, NewCombatEffectSpec.EffectSource source, List<int> parameters)
	{
		NewCombatEffect newEffect = new NewCombatEffect(effect, issuer, targets, command, source, parameters);
		this.Effects.Insert(0, newEffect);
		newEffect.ID = Utils.GetFirstAvailableInt((from f in this.Effects
		select f.ID).ToArray<int>());
		return true;
	}

	/// <summary>
	/// Each effect's targets are expanded from the given target actor through that effect's target
	/// spec. With no target actor the target list is empty, and with no issuer IDIssuer is -1.
	/// </summary>
	public bool AddEffects(NewCombatEffectWithTarget[] effects, NewCombatActor issuer = null, NewCombatActor target = null, int commandOrStatusID = -1, NewCombatEffectSpec.EffectSource source = NewCombatEffectSpec.EffectSource.Other)
	{
		List<NewCombatEffect> list = new List<NewCombatEffect>();
		foreach (NewCombatEffectWithTarget effectWithTarget in effects)
		{
			NewCombatEffect newCombatEffect = new NewCombatEffect(effectWithTarget);
			newCombatEffect.IDCommandStatus = commandOrStatusID;
			newCombatEffect.Source = source;
			newCombatEffect.IDIssuer = ((issuer != null) ? issuer.ID : -1);
			newCombatEffect.IDTargets = ((target == null) ? new List<int>() : (from a in this.GetAdjustedTargets(target, effectWithTarget.Target, false)
			select a.ID).ToList<int>());
			list.Add(newCombatEffect);
		}
		this.Effects.InsertRange(0, list);
		return true;
	}

	/// <summary>
	/// The status's target must still be in Actors, since First throws otherwise. A causer no
	/// longer present becomes a null issuer.
	/// </summary>
	public bool AddStatusEffects(NewCombatStatus status, NewCombatEffectWithTarget[] effects)
	{
		NewCombatActor target = this.Actors.First((NewCombatActor a) => a.ID == status.IDTarget);
		NewCombatActor issuer = this.Actors.FirstOrDefault((NewCombatActor a) => a.ID == status.IDCauser);
		return this.AddEffects(effects, issuer, target, status.ID, NewCombatEffectSpec.EffectSource.Status);
	}

	/// <summary>
	/// Ability effects are queued with no issuer and no command or status ID.
	/// </summary>
	public bool AddAbilityEffects(NewCombatAbility ability, NewCombatEffectWithTarget[] effects)
	{
		NewCombatActor target = this.Actors.First((NewCombatActor a) => a.ID == ability.IDAffected);
		return this.AddEffects(effects, null, target, -1, NewCombatEffectSpec.EffectSource.Ability);
	}

	/// <summary>
	/// Checks whether an issuer may start a command of this type before targets are chosen.
	/// ignorePhase skips both the Going result check and the round check.
	/// </summary>
	public bool CanEnableCommand(NewCombatCommandSpec.CommandType command, int issuer, bool staticOnly, bool ignorePhase)
	{
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command);
		if (!ignorePhase && this.Result != NewCombatManager.CombatResult.Going)
		{
			return false;
		}
		NewCombatActor newCombatActor = this.Actors.First((NewCombatActor a) => a.ID == issuer);
		if (!ignorePhase)
		{
			// Enemies may only plan during EnemyPlan; the player may act during PlayerTurn or
			// Roll.
			if (newCombatActor.Side == NewCombatManager.CombatSide.Enemy && this.Round != NewCombatManager.CombatRound.EnemyPlan)
			{
				return false;
			}
			if (newCombatActor.Side == NewCombatManager.CombatSide.Player && this.Round != NewCombatManager.CombatRound.PlayerTurn && this.Round != NewCombatManager.CombatRound.Roll)
			{
				return false;
			}
		}
		if (this.ModifierManager.CantActorAddCommand(newCombatActor))
		{
			return false;
		}
		if (newCombatActor.ActionPointsLeft == 0)
		{
			return false;
		}
		// An issuer holds at most one command at a time: any existing command of theirs, in any
		// phase, blocks a new one.
		if (this.Commands.FirstOrDefault((NewCombatCommand c) => c.IDIssuer == issuer) != null)
		{
			return false;
		}
		// Prerequisites are tested on a throwaway command with no targets.
		NewCombatCommand command2 = new NewCombatCommand(command, issuer);
		return newCombatCommandSpec.ArePrerequisiteSatisfied(command2, false);
	}

    /// <summary>
    /// Adds three checks to CanEnableCommand. No command may be mid-resolution, and every requested
    /// target must be among the possible targets. Prerequisites must also hold for the targets left
    /// after RemoveNotTargetableActors. An empty target list passes the target check.
    /// </summary>
    public bool CanAddCommand(NewCombatCommandSpec.CommandType command, int issuer, List<int> targets, bool staticOnly, bool ignorePhase)
	{
		if (!this.CanEnableCommand(command, issuer, staticOnly, ignorePhase))
		{
			return false;
		}
		if (this.GetCommandsBeingResolved().Count > 0)
		{
			return false;
		}
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command);
		NewCombatCommand newCombatCommand = new NewCombatCommand(command, issuer, targets);
		if (!this.AreTargetsOKForCommand(newCombatCommand, targets))
		{
			return false;
		}
		newCombatCommand.IDTargets = this.RemoveNotTargetableActors(newCombatCommand, targets);
		return newCombatCommandSpec.ArePrerequisiteSatisfied(newCombatCommand, false);
	}

    /// <summary>
    /// First half of the two-step flow. It stores a revealed command in Inactive phase with no
    /// targets and spends no action points; AddTargetsToCommand later moves it to Unresolved and
    /// charges AP. Listeners get OnCommandEnabled.
    /// </summary>
    public NewCombatCommand EnableCommand(NewCombatCommandSpec.CommandType command, int issuer)
    {
        if (!this.CanEnableCommand(command, issuer, false, false))
        {
            return null;
        }
        NewCombatCommandSpec commandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command);
        NewCombatCommand newCommand = new NewCombatCommand(command, issuer);
        newCommand.ID = Utils.GetFirstAvailableInt((from c in this.Commands
                                                    select c.ID).ToArray<int>());
        newCommand.Modifiers = (from m in commandSpec.BasicModifiers
                                select new NewCombatModifier(m, issuer, this.Turn, NewCombatEffectSpec.EffectSource.Command)).ToList<NewCombatModifier>();
        newCommand.Revealed = true;
        newCommand.Phase = NewCombatManager.CombatPhase.Inactive;
        this.Commands.Add(newCommand);
        this.ModifierManager.CacheValid = false;
        this.Listeners.ForEach(delegate (ListenersWithPriority l)
        {
            l.Listener.OnCommandEnabled(newCommand);
        });
        return newCommand;
    }

    /// <summary>
    /// One-step path: the caller supplies the ID, and the command goes straight to Unresolved with
    /// its targets. Player commands are always revealed; enemy commands are revealed only when a
    /// modifier requires it.
    /// </summary>
    public NewCombatCommand AddCommand(NewCombatCommandSpec.CommandType command, int ID, int issuer, List<int> targets)
	{
		if (!this.CanAddCommand(command, issuer, targets, false, false))
        {
			return null;
		}
		NewCombatCommandSpec commandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command);
		NewCombatCommand newCommand = new NewCombatCommand(command, issuer, targets);
		newCommand.ID = ID;
		newCommand.Modifiers = (from m in commandSpec.BasicModifiers
		select new NewCombatModifier(m, issuer, this.Turn, NewCombatEffectSpec.EffectSource.Command)).ToList<NewCombatModifier>();
		NewCombatActor issuerActor = this.Actors.First((NewCombatActor a) => a.ID == issuer);
		newCommand.Revealed = (issuerActor.Side == NewCombatManager.CombatSide.Player || this.ModifierManager.MustCommandBeRevealed(newCommand));
		newCommand.Phase = NewCombatManager.CombatPhase.Unresolved;
		this.Commands.Add(newCommand);
		// The AP cost is taken from the issuer and from every sibling CombatUtils returns. For
		// example, a cost of 1 with the issuer and one sibling each at 2 AP leaves both at 1.
		List<NewCombatActor> actorAndSiblings = this.CombatUtils.GetActorAndSiblings(issuerActor);
		actorAndSiblings.ForEach(delegate(NewCombatActor a)
		{
			a.ActionPointsLeft -= commandSpec.APCost;
		});
		// Runs after AP is spent, so untargeted player commands of actors now at 0 AP are dropped.
		this.InvalidateAvailableCommandsCache();
		this.ModifierManager.CacheValid = false;
		this.Listeners.ForEach(delegate(ListenersWithPriority l)
		{
			l.Listener.OnCommandAssigned(newCommand);
		});
		return newCommand;
	}

	public NewCombatCommand AddCommand(NewCombatCommand command)
	{
		return this.AddCommand(command.CommandType, command.ID, command.IDIssuer, command.IDTargets);
	}

	/// <summary>
	/// Does not add the command itself. It queues a CheckAddCommand effect carrying the issuer, a
	/// copy of the targets and the command type as first parameter, so the command takes its turn
	/// in the effect queue.
	/// </summary>
	public void AddAICommand(NewCombatCommand command)
	{
		NewCombatEffect newCombatEffect = new NewCombatEffect(NewCombatEffectSpec.EffectType2.CheckAddCommand);
		newCombatEffect.IDIssuer = command.IDIssuer;
		newCombatEffect.Parameters.Add((int)command.CommandType);
		newCombatEffect.IDTargets = new List<int>(command.IDTargets);
		this.AddEffect(newCombatEffect);
	}

    /// <summary>
    /// Starts resolving a command by queuing its effects and returns that batch. The command is
    /// left in Resolving phase, and the queued SetCommandsResolved effect targets its ID.
    /// </summary>
    public List<NewCombatEffect> ResolveCommand(NewCombatCommand command)
	{
		NewCombatCommandSpec commandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command.CommandType);
		// Targets are filtered again with RemoveNotTargetableActors against the current modifiers;
		// a change is only logged.
		List<int> targets = this.RemoveNotTargetableActors(command, command.IDTargets);
		if (targets.Count != command.IDTargets.Count)
		{
			Debug.Log("Targets changed on command resolved");
		}
		command.IDTargets = targets;
		command.Phase = NewCombatManager.CombatPhase.Resolving;
		List<NewCombatEffect> list = new List<NewCombatEffect>();
		NewCombatActor combatActor = this.Actors.First((NewCombatActor a) => a.ID == command.IDIssuer);
		// A hidden enemy command gets a RevealCommand effect at the head of the batch, so it is
		// revealed before its own effects run.
		if (combatActor.Side == NewCombatManager.CombatSide.Enemy && !command.Revealed)
		{
			NewCombatEffect newCombatEffect = new NewCombatEffect(NewCombatEffectSpec.EffectType2.RevealCommand);
			newCombatEffect.IDTargets.Add(command.ID);
			list.Add(newCombatEffect);
		}
		foreach (NewCombatEffectWithTarget effect in commandSpec.Effects)
		{
			NewCombatEffect divergentEffect = new NewCombatEffect(command, effect);
			// Effects aimed at actors are expanded around the command's first target actor, and
			// effects aimed at commands around its first target command. Other effects, and every
			// effect when the command has no targets, keep the targets the constructor gives them.
			if (NewCombatTargetSpec.IsCommandTarget(effect.Target) && command.IDTargets.Count > 0)
			{
				divergentEffect.IDTargets = (from a in this.GetAdjustedCommandTargets(command, effect.Target, this.Actors.First((NewCombatActor a) => a.ID == command.IDTargets[0]), false)
				select a.ID).ToList<int>();
			}
			else if (NewCombatTargetSpec.IsCommandOutput(effect.Target) && command.IDTargets.Count > 0)
			{
				divergentEffect.IDTargets = (from a in this.GetAdjustedTargetCommands(command, effect.Target, this.Commands.First((NewCombatCommand c) => c.ID == command.IDTargets[0]))
				select a.ID).ToList<int>();
			}
			list.Add(divergentEffect);
		}
		// SetCommandsResolved and then CheckCombatFinish close the batch, so they run after all of
		// the command's own effects.
		NewCombatEffect newCombatEffect2 = new NewCombatEffect(NewCombatEffectSpec.EffectType2.SetCommandsResolved);
		newCombatEffect2.IDTargets.Add(command.ID);
		list.Add(newCombatEffect2);
		list.Add(new NewCombatEffect(NewCombatEffectSpec.EffectType2.CheckCombatFinish));
		// The batch is inserted at the front as one block, so it runs in list order before effects
		// queued earlier. IDs are assigned only after insertion.
		this.Effects.InsertRange(0, list);
		list.ForEach(delegate(NewCombatEffect e)
		{
			e.ID = Utils.GetFirstAvailableInt((from f in this.Effects
			select f.ID).ToArray<int>());
		});
		this.Listeners.ForEach(delegate(ListenersWithPriority l)
		{
			l.Listener.OnCommandResolved(command);
		});
		// Only Instant commands invalidate the modifier cache at this point.
		if (commandSpec.Category == NewCombatCommandCategorySpec.CommandCategory.Instant)
		{
			this.ModifierManager.CacheValid = false;
		}
		return list;
	}

	/// <summary>
	/// Allowed only during PlayerTurn or EnemyPlan and when NoRetreat is not in force; otherwise it
	/// returns without doing anything.
	/// </summary>
	public void Retreat()
	{
		if ((this.Round != NewCombatManager.CombatRound.PlayerTurn && this.Round != NewCombatManager.CombatRound.EnemyPlan) || this.SpecialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.NoRetreat))
        {
			return;
		}
		List<NewCombatActor> combatActors = this.Actors.Where((NewCombatActor a) => this.CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.CrewMember)).ToList<NewCombatActor>();
		List<NewCombatEffect> newEffects = new List<NewCombatEffect>();
		// Pirate encounters use Surrender; every other encounter type uses Escaping.
		NewCombatStatusSpec.StatusType status = (this.CombatUtils.GetEncounterType() == EnemiesDB.EnemyType.Pirate) ? NewCombatStatusSpec.StatusType.Surrender : NewCombatStatusSpec.StatusType.Escaping;
		foreach (NewCombatActor combatActor in combatActors)
		{
			// One CheckAddStatus effect is built per crew member, with no issuer. Its Parameters
			// hold the status type followed by 1 and -1.
			NewCombatEffect checkStatus = new NewCombatEffect(NewCombatEffectSpec.EffectType2.CheckAddStatus);
			checkStatus.IDIssuer = -1;
			checkStatus.IDTargets.Add(combatActor.ID);
			checkStatus.Parameters.Add((int)status);
			checkStatus.Parameters.Add(1);
			checkStatus.Parameters.Add(-1);
			checkStatus.Source = NewCombatEffectSpec.EffectSource.Other;
			newEffects.Add(checkStatus);
		}
		// Goes through the list overload, so the queued effects are new instances built from
		// these.
		this.AddEffects(newEffects);
	}

	/// <summary>
	/// Sorts Commands by category enum value, highest first. The sort is stable, so commands in one
	/// category keep their order, and ResolveNextCommand follows this order.
	/// </summary>
	public void OrderCommands()
	{
		this.Commands = (from c in this.Commands
		orderby this.Specs.CommandSpecs.First((NewCombatCommandSpec s) => s.Command == c.CommandType).Category descending
		select c).ToList<NewCombatCommand>();
	}

	/// <summary>
	/// Lists candidate single targets for a command type. Each possible target actor or command is
	/// expanded to the full target set it would produce and kept only if prerequisites hold for
	/// that set. Unlike GetAllSingleTargetsForCommand, RemoveNotTargetableActors is not applied
	/// first.
	/// </summary>
	public List<int> GetAllSingleTargetsForCommandUnfiltered(NewCombatCommandSpec.CommandType command, int issuer)
	{
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command);
		NewCombatCommand command2 = new NewCombatCommand(command, issuer);
		if (NewCombatTargetSpec.IsCommandTarget(newCombatCommandSpec.Target))
		{
			List<int> targettableActors = (from a in this.GetPossibleCommandTargets(command2, newCombatCommandSpec.Target, false)
			select a.ID).ToList<int>();
			List<int> list = new List<int>();
			foreach (int curTargettableTarget in targettableActors)
			{
				NewCombatActor newCombatActor = this.Actors.First((NewCombatActor a) => a.ID == curTargettableTarget);
                // The same scratch command is reused, with its targets replaced for each
                // candidate.
                command2.IDTargets = (from a in this.GetAdjustedCommandTargets(command2, newCombatCommandSpec.Target, newCombatActor, false)
				select a.ID).ToList<int>();
				if (newCombatCommandSpec.ArePrerequisiteSatisfied(command2, false))
				{
					list.Add(curTargettableTarget);
				}
			}
            return list;
        }
        if (NewCombatTargetSpec.IsCommandOutput(newCombatCommandSpec.Target))
        {
			List<int> issuerCommands = (from a in this.GetPossibleTargetCommands(command2, newCombatCommandSpec.Target)
			select a.ID).ToList<int>();
			List<int> list2 = new List<int>();
			foreach (int curTarget in issuerCommands)
			{
				NewCombatCommand commandTarget = this.Commands.First((NewCombatCommand c) => c.ID == curTarget);
				command2.IDTargets = (from a in this.GetAdjustedTargetCommands(command2, newCombatCommandSpec.Target, commandTarget)
				select a.ID).ToList<int>();
				if (newCombatCommandSpec.ArePrerequisiteSatisfied(command2, false))
				{
					list2.Add(curTarget);
				}
			}
            return list2;
        }
        // A target spec that is neither actor-based nor command-based has no single targets.
        return new List<int>();
    }

	/// <summary>
	/// Same as the unfiltered version, except that candidates first pass through
	/// RemoveNotTargetableActors, so modifier-based bans are honoured.
	/// </summary>
	public List<int> GetAllSingleTargetsForCommand(NewCombatCommandSpec.CommandType command, int issuer)
	{
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command);
		NewCombatCommand command2 = new NewCombatCommand(command, issuer);
		if (NewCombatTargetSpec.IsCommandTarget(newCombatCommandSpec.Target))
		{
			List<int> possibleTargettableActors = (from a in this.GetPossibleCommandTargets(command2, newCombatCommandSpec.Target, false)
			select a.ID).ToList<int>();
			List<int> targettableActors = this.RemoveNotTargetableActors(command2, possibleTargettableActors);
			List<int> list = new List<int>();
			foreach (int curTargettableTarget in targettableActors)
			{
				NewCombatActor newCombatActor = this.Actors.First((NewCombatActor a) => a.ID == curTargettableTarget);
                command2.IDTargets = (from a in this.GetAdjustedCommandTargets(command2, newCombatCommandSpec.Target, newCombatActor, false)
				select a.ID).ToList<int>();
				if (newCombatCommandSpec.ArePrerequisiteSatisfied(command2, false))
				{
					list.Add(curTargettableTarget);
				}
			}
            return list;
        }
        if (NewCombatTargetSpec.IsCommandOutput(newCombatCommandSpec.Target))
        {
			List<int> possibleIssuerCommands = (from a in this.GetPossibleTargetCommands(command2, newCombatCommandSpec.Target)
			select a.ID).ToList<int>();
			List<int> issuerCommands = this.RemoveNotTargetableActors(command2, possibleIssuerCommands);
			List<int> list2 = new List<int>();
			foreach (int curTarget in issuerCommands)
			{
				NewCombatCommand commandTarget = this.Commands.First((NewCombatCommand c) => c.ID == curTarget);
				command2.IDTargets = (from a in this.GetAdjustedTargetCommands(command2, newCombatCommandSpec.Target, commandTarget)
				select a.ID).ToList<int>();
				if (newCombatCommandSpec.ArePrerequisiteSatisfied(command2, false))
				{
					list2.Add(curTarget);
				}
			}
            return list2;
        }
        return new List<int>();
    }

	public List<int> GetAllSingleTargetsForCommand(NewCombatCommand command)
	{
        return this.GetAllSingleTargetsForCommand(command.CommandType, command.IDIssuer);
	}

	/// <summary>
	/// Returns the full target set produced by choosing target. The actor branch expands around
	/// that actor, while the command branch expands around the command's current first target
	/// instead. target is looked up as an actor in both branches, so it must be an actor ID.
	/// </summary>
	public List<int> GetTargetsForCommand(NewCombatCommand command, int target)
	{
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command.CommandType);
		NewCombatActor newCombatActor = this.Actors.First((NewCombatActor a) => a.ID == target);
		if (NewCombatTargetSpec.IsCommandTarget(newCombatCommandSpec.Target))
		{
			List<int> possibleTargettableActors = (from a in this.GetAdjustedCommandTargets(command, newCombatCommandSpec.Target, newCombatActor, false)
			select a.ID).ToList<int>();
			return this.RemoveNotTargetableActors(command, possibleTargettableActors);
		}
		if (NewCombatTargetSpec.IsCommandOutput(newCombatCommandSpec.Target))
		{
			List<int> possibleIssuerCommands = (from a in this.GetAdjustedTargetCommands(command, newCombatCommandSpec.Target, this.Commands.First((NewCombatCommand c) => c.ID == command.IDTargets[0]))
			select a.ID).ToList<int>();
			return this.RemoveNotTargetableActors(command, possibleIssuerCommands);
		}
		return new List<int>();
	}

	/// <summary>
	/// Lists every possible target before expansion, with modifier bans applied but no prerequisite
	/// check.
	/// </summary>
	public List<int> GetPossibleTargetsForCommand(NewCombatCommand command)
	{
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command.CommandType);
		if (NewCombatTargetSpec.IsCommandTarget(newCombatCommandSpec.Target))
		{
			List<int> possibleTargettableActors = (from a in this.GetPossibleCommandTargets(command, newCombatCommandSpec.Target, false)
			select a.ID).ToList<int>();
			return this.RemoveNotTargetableActors(command, possibleTargettableActors);
		}
		if (NewCombatTargetSpec.IsCommandOutput(newCombatCommandSpec.Target))
		{
			List<int> possibleIssuerCommands = (from a in this.GetPossibleTargetCommands(command, newCombatCommandSpec.Target)
			select a.ID).ToList<int>();
			return this.RemoveNotTargetableActors(command, possibleIssuerCommands);
		}
		return new List<int>();
	}

	/// <summary>
	/// True when every given ID is among the possible targets. An empty list is true, and a target
	/// spec of neither kind is false.
	/// </summary>
	public bool AreTargetsOKForCommand(NewCombatCommand command, List<int> targets)
	{
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec s) => s.Command == command.CommandType);
		if (NewCombatTargetSpec.IsCommandTarget(newCombatCommandSpec.Target))
		{
			List<NewCombatActor> possibleTargets = this.GetPossibleCommandTargets(command, newCombatCommandSpec.Target, false);
			return targets.Count((int t) => possibleTargets.FirstOrDefault((NewCombatActor p) => p.ID == t) == null) == 0;
		}
		if (NewCombatTargetSpec.IsCommandOutput(newCombatCommandSpec.Target))
		{
			List<NewCombatCommand> possibleTargets2 = this.GetPossibleTargetCommands(command, newCombatCommandSpec.Target);
			return targets.Count((int t) => possibleTargets2.FirstOrDefault((NewCombatCommand p) => p.ID == t) == null) == 0;
		}
		return false;
	}

	/// <summary>
	/// For actor-targeting commands, only attack commands are filtered, through CantAttack;
	/// non-attack commands get the same list instance back. Command-targeting ones drop commands
	/// ModifierManager says cannot be targeted. Every ID must exist, since First throws otherwise.
	/// </summary>
	public List<int> RemoveNotTargetableActors(NewCombatCommand command, List<int> targets)
	{
		NewCombatCommandSpec newCombatCommandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command.CommandType);
		if (NewCombatTargetSpec.IsCommandOutput(newCombatCommandSpec.Target))
		{
			List<NewCombatCommand> targettableTargetCommands = (from t in targets
			select this.Commands.First((NewCombatCommand a) => a.ID == t)).ToList<NewCombatCommand>();
			targettableTargetCommands.RemoveAll((NewCombatCommand c) => this.ModifierManager.CantActorTargetCommand(command, c));
			return (from a in targettableTargetCommands
			select a.ID).ToList<int>();
		}
		if (NewCombatTargetSpec.IsCommandTarget(newCombatCommandSpec.Target))
		{
			if (newCombatCommandSpec.Category != NewCombatCommandCategorySpec.CommandCategory.Attack)
			{
				return targets;
			}
			NewCombatActor issuer = this.Actors.First((NewCombatActor a) => a.ID == command.IDIssuer);
			List<NewCombatActor> targettableActors = (from t in targets
			select this.Actors.First((NewCombatActor a) => a.ID == t)).ToList<NewCombatActor>();
			targettableActors.RemoveAll((NewCombatActor a) => this.ModifierManager.CantAttack(issuer, a));
			return (from a in targettableActors
			select a.ID).ToList<int>();
		}
		return targets;
	}

	/// <summary>
	/// Second half of the two-step flow; it applies only to Inactive commands, such as those from
	/// EnableCommand.
	/// </summary>
	public bool AddTargetsToCommand(NewCombatCommand command, List<int> targets)
	{
		if (command.Phase != NewCombatManager.CombatPhase.Inactive)
		{
			return false;
		}
		if (!this.AreTargetsOKForCommand(command, targets))
		{
			return false;
		}
		command.IDTargets = new List<int>(this.RemoveNotTargetableActors(command, targets));
		// A target set emptied by filtering fails, and the empty filtered list is left on the
		// command.
		if (command.IDTargets.Count == 0)
		{
			return false;
		}
		NewCombatCommandSpec commandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command.CommandType);
		if (!commandSpec.ArePrerequisiteSatisfied(command, false))
		{
			// Failed prerequisites clear the targets, so the command stays Inactive and
			// untargeted.
			command.IDTargets.Clear();
			return false;
		}
		// Only on success does the command become Unresolved. Then the issuer and siblings pay AP
		// exactly as in AddCommand.
		command.Phase = NewCombatManager.CombatPhase.Unresolved;
		NewCombatActor issuerActor = this.Actors.First((NewCombatActor a) => a.ID == command.IDIssuer);
		List<NewCombatActor> actorAndSiblings = this.CombatUtils.GetActorAndSiblings(issuerActor);
		actorAndSiblings.ForEach(delegate(NewCombatActor a)
		{
			a.ActionPointsLeft -= commandSpec.APCost;
		});
		this.InvalidateAvailableCommandsCache();
		this.ModifierManager.CacheValid = false;
		this.Listeners.ForEach(delegate(ListenersWithPriority l)
		{
			l.Listener.OnCommandAssigned(command);
		});
		return true;
	}

	/// <summary>
	/// Replaces targets with no phase, prerequisite or AP checks and without notifying listeners.
	/// </summary>
	public bool ChangeTargetsToCommand(NewCombatCommand command, List<int> targets)
	{
		if (!this.AreTargetsOKForCommand(command, targets))
		{
			return false;
		}
		command.IDTargets = new List<int>(this.RemoveNotTargetableActors(command, targets));
		return true;
	}

	/// <summary>
	/// Requires combat Going, the command Unresolved and no unresolved effects queued. Player
	/// commands resolve in PlayerTurn and need targets. Enemy commands resolve in EnemyTurn unless
	/// they are Instant.
	/// </summary>
	public bool CanResolveCommand(NewCombatCommand command)
	{
		if (this.Result != NewCombatManager.CombatResult.Going)
		{
			return false;
		}
		NewCombatCommandSpec commandSpec = this.Specs.CommandSpecs.First((NewCombatCommandSpec c) => c.Command == command.CommandType);
		NewCombatActor combatActor = this.Actors.First((NewCombatActor a) => a.ID == command.IDIssuer);
		return command.Phase == NewCombatManager.CombatPhase.Unresolved && this.GetEffectsToResolve().Count == 0 && ((this.Round == NewCombatManager.CombatRound.PlayerTurn && combatActor.Side == NewCombatManager.CombatSide.Player && command.IDTargets.Count > 0) || (this.Round == NewCombatManager.CombatRound.EnemyTurn && combatActor.Side == NewCombatManager.CombatSide.Enemy && commandSpec.Category != NewCombatCommandCategorySpec.CommandCategory.Instant));
	}

	public bool IsCommandBeingResolved(NewCombatCommand command)
	{
		return command.Phase == NewCombatManager.CombatPhase.Resolving;
	}

	public List<NewCombatCommand> GetCommandsToResolve()
	{
		return (from c in this.Commands
		where this.CanResolveCommand(c)
		select c).ToList<NewCombatCommand>();
	}

	public List<NewCombatCommand> GetCommandsBeingResolved()
	{
		return (from c in this.Commands
		where this.IsCommandBeingResolved(c)
		select c).ToList<NewCombatCommand>();
	}

	/// <summary>
	/// Builds preview commands from queued AddCommand effects of any phase, reading the command
	/// type from the first parameter. These are new objects and are not in Commands.
	/// </summary>
	public List<NewCombatCommand> GetCommandsToBeResolved()
	{
		List<NewCombatEffect> list = (from e in this.Effects
		where e.Effect2 == NewCombatEffectSpec.EffectType2.AddCommand
		select e).ToList<NewCombatEffect>();
		return (from e in list
		select new NewCombatCommand((NewCombatCommandSpec.CommandType)e.Parameters[0], e.IDIssuer, e.IDTargets)).ToList<NewCombatCommand>();
	}

	public List<NewCombatEffect> GetEffectsToResolve()
	{
		return (from e in this.Effects
		where e.Phase == NewCombatManager.CombatPhase.Unresolved
		select e).ToList<NewCombatEffect>();
	}

	/// <summary>
	/// Takes the front-most Unresolved effect, which is the most recently queued one.
	/// </summary>
	public NewCombatEffect GetNextEffectToResolve()
	{
		return this.Effects.FirstOrDefault((NewCombatEffect e) => e.Phase == NewCombatManager.CombatPhase.Unresolved);
	}

	public bool AreThereEffectsToResolve()
	{
		return this.Effects.FirstOrDefault((NewCombatEffect e) => e.Phase == NewCombatManager.CombatPhase.Unresolved) != null;
	}

	public List<NewCombatEffect> GetEffectsBeingResolved()
	{
		return (from e in this.Effects
		where e.Phase == NewCombatManager.CombatPhase.Resolving
		select e).ToList<NewCombatEffect>();
	}

	public NewCombatEffect GetNextEffectBeingResolved()
	{
		return this.Effects.FirstOrDefault((NewCombatEffect e) => e.Phase == NewCombatManager.CombatPhase.Resolving);
	}

	/// <summary>
	/// Marks the effects Resolving and tells listeners before any callback runs.
	/// </summary>
	public void StartResolvingEffects(List<NewCombatEffect> effects)
	{
		effects.ForEach(delegate(NewCombatEffect e)
		{
			e.Phase = NewCombatManager.CombatPhase.Resolving;
		});
		this.Listeners.ForEach(delegate(ListenersWithPriority l)
		{
			l.Listener.OnEffectsResolveStart(effects);
		});
	}

	/// <summary>
	/// For each effect still Resolving, runs its spec callback, queues the effects it outputs just
	/// ahead of it and marks it Resolved. Effects not in Resolving phase are skipped and are not
	/// reported to listeners.
	/// </summary>
	public List<NewCombatEffect> EndResolvingEffects(List<NewCombatEffect> effects)
	{
		List<NewCombatEffect> newEffects = new List<NewCombatEffect>();
		List<NewCombatEffect> resolvedEffects = new List<NewCombatEffect>();
		foreach (NewCombatEffect effect in effects)
		{
			if (effect.Phase != NewCombatManager.CombatPhase.Resolving)
			{
				continue;
			}
			resolvedEffects.Add(effect);
			NewCombatEffectSpec newCombatEffectSpec = this.Specs.EffectSpecs.First((NewCombatEffectSpec e) => e.Effect == effect.Effect2);
			// Input and output pass through fields on the shared spec object, so a callback must
			// finish before the same spec is used again.
			newCombatEffectSpec.in_Effect = effect;
			newCombatEffectSpec.out_Effects = new List<NewCombatEffect>();
			newCombatEffectSpec.Callback.Invoke();
			newEffects.AddRange(newCombatEffectSpec.out_Effects);
			// Inserting at the effect's index places the outputs before it. Since resolution takes
			// the first Unresolved entry, they run next: [A, B] with A producing C becomes [C, A,
			// B], so C runs before B.
			this.Effects.InsertRange(this.Effects.IndexOf(effect), newEffects);
			newEffects.ForEach(delegate(NewCombatEffect e)
			{
				e.ID = Utils.GetFirstAvailableInt((from f in this.Effects
				select f.ID).ToArray<int>());
			});
			effect.Phase = NewCombatManager.CombatPhase.Resolved;
			this.ModifierManager.CacheValid = false;
		}
		this.Listeners.ForEach(delegate(ListenersWithPriority l)
		{
			l.Listener.OnEffectsResolveEnd(resolvedEffects);
		});
		return newEffects;
	}

	/// <summary>
	/// Resolves the first resolvable command in Commands order and returns it, or null when none
	/// can resolve.
	/// </summary>
	public NewCombatCommand ResolveNextCommand()
	{
		List<NewCombatCommand> list = this.GetCommandsToResolve();
		if (list.Count == 0)
		{
			return null;
		}
		this.ResolveCommand(list[0]);
		return list[0];
	}

	/// <summary>
	/// Starts only the first unresolved effect, so effects resolve one at a time.
	/// </summary>
	public NewCombatEffect StartResolvingNextEffect()
	{
		List<NewCombatEffect> list = this.GetEffectsToResolve();
		if (list.Count == 0)
		{
			return null;
		}
		this.StartResolvingEffects(list.GetRange(0, 1));
		return list[0];
	}

	public NewCombatEffect EndResolvingNextEffect()
	{
		List<NewCombatEffect> list = this.GetEffectsBeingResolved();
		if (list.Count == 0)
		{
			return null;
		}
		this.EndResolvingEffects(list.GetRange(0, 1));
		return list[0];
	}

	/// <summary>
	/// Drains the queue synchronously, looping as long as callbacks keep producing new unresolved
	/// effects.
	/// </summary>
	public void ResolveAllEffects()
	{
		while (this.AreThereEffectsToResolve())
		{
			this.StartResolvingNextEffect();
			this.EndResolvingNextEffect();
		}
	}

    /// <summary>
    /// Advancing requires four things. Every effect must be Resolved and no command may be
    /// resolving or resolvable. Result must be Going or Deployment. Outside Deployment, the round
    /// must not be the configured stop round.
    /// </summary>
    public bool CanAdvanceCombatPhase()
	{
		return this.Effects.Count((NewCombatEffect e) => e.Phase != NewCombatManager.CombatPhase.Resolved) == 0 && this.GetCommandsBeingResolved().Count == 0 && this.GetCommandsToResolve().Count == 0 && (this.Result == NewCombatManager.CombatResult.Going || this.Result == NewCombatManager.CombatResult.Deployment) && (this.Result == NewCombatManager.CombatResult.Deployment || !this.StopCombatOnPhase || this.Round != this.StopRound);
	}

    /// <summary>
    /// Clears the resolved effects and queues the end effects of the phase spec for the current
    /// Result and Round. Round and Turn are not changed here.
    /// </summary>
    public bool AdvanceCombatPhase()
	{
		if (!this.CanAdvanceCombatPhase())
		{
			return false;
		}
		this.Effects.Clear();
		NewCombatPhaseSpec newCombatPhaseSpec = this.Specs.PhaseSpecs.FirstOrDefault((NewCombatPhaseSpec s) => s.Phase == this.Result && s.Round == this.Round);
		if (newCombatPhaseSpec != null)
		{
			List<NewCombatEffectSpec.EffectType2> effects = newCombatPhaseSpec.EffectsEnd;
			this.AddEffects(effects, NewCombatEffectSpec.EffectSource.Round);
			this.ModifierManager.CacheValid = false;
		}
		return true;
	}

	/// <summary>
	/// Queues the start effects of the phase spec matching the current Result and Round; nothing is
	/// queued when no spec matches.
	/// </summary>
	public void AddStartPhaseEffects()
	{
		NewCombatPhaseSpec newCombatPhaseSpec = this.Specs.PhaseSpecs.FirstOrDefault((NewCombatPhaseSpec s) => s.Phase == this.Result && s.Round == this.Round);
		if (newCombatPhaseSpec != null)
		{
			List<NewCombatEffectSpec.EffectType2> effects = newCombatPhaseSpec.EffectsStart;
			this.AddEffects(effects, NewCombatEffectSpec.EffectSource.Round);
			this.ModifierManager.CacheValid = false;
		}
	}

	/// <summary>
	/// Expiry is decided by CombatUtils from the turn the status started and its stored expiry
	/// value.
	/// </summary>
	public bool IsStatusExpired(NewCombatStatus status)
	{
		return this.CombatUtils.IsExpired(status.TurnStarted, status.TurnExpires);
	}

	/// <summary>
	/// These target helpers find the target spec with First, which throws if none matches, and
	/// delegate to it.
	/// </summary>
	public List<NewCombatActor> GetPossibleTargets(NewCombatActor actor, NewCombatTargetSpec.CombatTarget target, bool includeParent)
	{
		NewCombatTargetSpec newCombatTargetSpec = this.Specs.TargetSpecs.First((NewCombatTargetSpec t) => t.Target == target);
		return newCombatTargetSpec.GetPossibleTargets(actor, includeParent);
	}

	public List<NewCombatActor> GetAdjustedTargets(NewCombatActor actor, NewCombatTargetSpec.CombatTarget target, bool includeParent)
	{
		NewCombatTargetSpec newCombatTargetSpec = this.Specs.TargetSpecs.First((NewCombatTargetSpec t) => t.Target == target);
		return newCombatTargetSpec.GetAdjustedTargets(actor, includeParent);
	}

	public List<NewCombatActor> GetPossibleCommandTargets(NewCombatCommand command, NewCombatTargetSpec.CombatTarget target, bool includeParent)
	{
		NewCombatTargetSpec newCombatTargetSpec = this.Specs.TargetSpecs.First((NewCombatTargetSpec t) => t.Target == target);
		return newCombatTargetSpec.GetPossibleCommandTargets(command, includeParent);
	}

	public List<NewCombatActor> GetAdjustedCommandTargets(NewCombatCommand command, NewCombatTargetSpec.CombatTarget target, NewCombatActor selectedTarget, bool includeParent)
	{
		NewCombatTargetSpec newCombatTargetSpec = this.Specs.TargetSpecs.First((NewCombatTargetSpec t) => t.Target == target);
		return newCombatTargetSpec.GetAdjustedCommandTargets(command, selectedTarget, includeParent);
	}

	/// <summary>
	/// Uses the command's issuer as the selected actor for expansion.
	/// </summary>
	public List<NewCombatActor> GetAdjustedCommandIssuerTargets(NewCombatCommand command, NewCombatTargetSpec.CombatTarget target, bool includeParent)
	{
		return this.GetAdjustedCommandTargets(command, target, this.Actors.First((NewCombatActor a) => a.ID == command.IDIssuer), includeParent);
	}

	public List<NewCombatCommand> GetPossibleTargetCommands(NewCombatCommand command, NewCombatTargetSpec.CombatTarget target)
	{
		NewCombatTargetSpec newCombatTargetSpec = this.Specs.TargetSpecs.First((NewCombatTargetSpec t) => t.Target == target);
		return newCombatTargetSpec.GetPossibleTargetCommands(command);
	}

	public List<NewCombatCommand> GetAdjustedTargetCommands(NewCombatCommand command, NewCombatTargetSpec.CombatTarget target, NewCombatCommand commandTarget)
	{
		NewCombatTargetSpec newCombatTargetSpec = this.Specs.TargetSpecs.First((NewCombatTargetSpec t) => t.Target == target);
		return newCombatTargetSpec.GetAdjustedTargetCommands(command, commandTarget);
	}

	/// <summary>
	/// Runs the win callback of the outcome spec matching Victory, passing VictoryParameter in and
	/// reading out_Win back through fields on that shared spec.
	/// </summary>
	public bool IsCombatWon()
	{
		NewCombatOutcomeSpec newCombatOutcomeSpec = this.Specs.OutcomeSpecs.First((NewCombatOutcomeSpec o) => o.Victory == this.Victory);
		newCombatOutcomeSpec.in_Parameter = this.VictoryParameter;
		newCombatOutcomeSpec.WinConditionCallback.Invoke();
		return newCombatOutcomeSpec.out_Win;
	}

	/// <summary>
	/// Same pattern as IsCombatWon, using the fail callback and out_Fail.
	/// </summary>
	public bool IsCombatFailed()
	{
		NewCombatOutcomeSpec newCombatOutcomeSpec = this.Specs.OutcomeSpecs.First((NewCombatOutcomeSpec o) => o.Victory == this.Victory);
		newCombatOutcomeSpec.in_Parameter = this.VictoryParameter;
		newCombatOutcomeSpec.FailConditionCallback.Invoke();
		return newCombatOutcomeSpec.out_Fail;
	}

	/// <summary>
	/// True when CombatUtils counts no crew member as still in combat, which also holds when there
	/// are no crew members at all.
	/// </summary>
	public bool IsCombatEscaped()
	{
		return this.CombatUtils.GetActorsOfCategory(NewCombatActorSpec.ActorCategory.CrewMember).Count((NewCombatActor a) => !this.CombatUtils.IsActorOutOfCombat(a)) == 0;
	}

	/// <summary>
	/// Every result other than Going and Deployment counts as finished.
	/// </summary>
	public bool IsCombatFinished()
	{
		return this.Result != NewCombatManager.CombatResult.Going && this.Result != NewCombatManager.CombatResult.Deployment;
	}

	/// <summary>
	/// Drops transient modifiers whose modifier ModifierManager reports as expired.
	/// </summary>
	public void CheckExpirationTransientModifiers()
	{
		this.TransientModifiers.RemoveAll((TransientModifier m) => this.ModifierManager.IsModifierExpired(m.Modifier));
	}

	/// <summary>
	/// A command counts as revealed when flagged, or when a modifier currently forces it to be
	/// shown.
	/// </summary>
	public bool IsCommandCardRevealed(NewCombatCommand command)
	{
		return command.Revealed || this.ModifierManager.MustCommandBeRevealed(command);
	}

	/// <summary>
	/// Adds actors from a pirate guard encounter built from the first PirateGuard actor's type and
	/// a level near its own. Such an actor must exist, since First throws otherwise.
	/// </summary>
	public void SpawnPirate()
	{
		NewCombatActor pirateGuardActor = this.Actors.First((NewCombatActor a) => this.CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.PirateGuard));
		int level = pirateGuardActor.Level;
		// Random.Range with ints excludes the maximum, so level 5 with offset 2 gives 3 to 6. The
		// result is then clamped to the range 1 to 8.
		int num = UnityEngine.Random.Range(level - this.Specs.NoQuarterPirateLevelOffset, level + this.Specs.NoQuarterPirateLevelOffset);
		num = Mathf.Clamp(num, 1, 8);
		List<int> levels = new List<int>();
		levels.Add(num);
		this.Actors.AddRange(this.EncountersGenerator.GetPirateGuardEncounter2(levels, pirateGuardActor.Actor));
	}

	/// <summary>
	/// Deployment needs at least one crew member and, when CaptainMustBeDeployed is in force, a
	/// Captain actor.
	/// </summary>
	public bool IsDeploymentPossible()
	{
		return this.Actors.FirstOrDefault((NewCombatActor a) => this.CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.CrewMember)) != null && (!this.SpecialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.CaptainMustBeDeployed) || this.Actors.FirstOrDefault((NewCombatActor a) => a.Actor == NewCombatActorSpec.ActorType.Captain) != null);
	}
    #endregion
}
