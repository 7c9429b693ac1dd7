/*
 * Decides whether each combat command is offered to an actor and whether it can be aimed at a
 * given target, then queues it, rolls its dice and applies its result to the shared combat state.
 * Init must run first so the handler holds the CombatUtils helper and its State. Before each call,
 * SetParams loads the issuer, targets, command type and command into fields. The methods return
 * nothing: checks report through out_Result, and Assign and the roll methods write to
 * inout_Command. The IsAvailable, CanAssign, Assign, OnCombatRoll and OnExecute methods read and
 * change State.CurrentCommands, State.Actors and the actors' status lists, so what one call queues
 * or changes shapes later checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatCommandHandler : MonoBehaviour
{
	/// <summary>
	/// Tuning values; only Fasten_OnExecute reads it here, for BleedingDamageMultiplier.
	/// </summary>
	public CombatSpecs Specs;
	/// <summary>
	/// Helper for rolls, damage, defender lookup and slot queries; set by Init together with State,
	/// and every method below uses one or both.
	/// </summary>
	private CombatUtils CombatUtils;
	private CombatState State;
	/// <summary>
	/// Inputs written by SetParams. The in_ fields are only read, inout_Command is read by the roll
	/// and execute methods and replaced by Assign, and out_Result is where the checks leave their
	/// answer.
	/// </summary>
	private CombatActor in_Issuer;
	private List<CombatActor> in_Targets;
	private CombatCommandSpec.CommandType in_CommandType;
	private Combat2Command inout_Command;
	/// <summary>
	/// Public so the caller can read the verdict of the last IsAvailable or CanAssign call. A check
	/// overwrites it on every path, so a stale value from an earlier call never survives a new
	/// check.
	/// </summary>
	public bool out_Result;

	/// <summary>
	/// Must run before any other method, because every check and execute step goes through State or
	/// CombatUtils, and both are null until this runs.
	/// </summary>
	public void Init(CombatUtils utils)
	{
		this.CombatUtils = utils;
		this.State = utils.State;
	}

	/// <summary>
	/// Loads the inputs that every following call works on. The roll and execute methods read only
	/// inout_Command and State, so they need the command; the checks need issuer and targets.
	/// </summary>
	public void SetParams(CombatActor issuer, List<CombatActor> targets, CombatCommandSpec.CommandType commandType, Combat2Command command)
	{
		in_Issuer = issuer;
		// The targets are copied into a new list, so later changes to the caller's list do not
		// affect the checks or Assign. Most checks call First() on this copy, so it needs at least
		// one entry; an empty list makes First() throw.
		in_Targets = targets.ToList();
		in_CommandType = commandType;
		inout_Command = command;
	}

	/// <summary>
	/// A whaleboat on the attacking side can attack a creature only if it has no queued command, at
	/// least one sea creature is among the actors, and one of its own actors sits at the Bow, alive
	/// and not at sea.
	/// </summary>
	public void AttackCreature_IsAvailable()
	{
		// Each IsAvailable below begins with a similar guard, so an actor holds at most one queued
		// command. AttackHuman_IsAvailable is the exception and lets a Joust holder have two.
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsWhaleboat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		// The creature count covers every actor on either side, alive or dead. Whether the
		// creature is alive is checked only per target in CanAssign.
		if (State.Actors.Count(a => CombatActorSpec.IsSeaCreature(a.Actor)) == 0)
		{
			out_Result = false;
			return;
		}
		// The Bow actor is the one that actually strikes: the roll and execute steps look it up
		// again through IDParentActor and Position. A boat whose Bow seat is empty, dead or
		// overboard cannot attack.
		var whaleboat = State.Actors.FirstOrDefault(a => a.Side == in_Issuer.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                 && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                                                 && a.IDParentActor == in_Issuer.ID
		                                                 && a.Position == CombatActorSpec.CombatPosition.Bow);
		out_Result = whaleboat != null;
	}

	/// <summary>
	/// The first target must be a sea creature without a Dead status. Fasten_CanAssign reuses this
	/// check.
	/// </summary>
	public void AttackCreature_CanAssign()
	{
		if (!CombatActorSpec.IsSeaCreature(in_Targets.First().Actor))
		{
			out_Result = false;
			return;
		}
		if (in_Targets.First().ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Builds a new command from the SetParams inputs, replacing whatever command was passed in,
	/// and queues it in State.CurrentCommands. The queued command is what later IsAvailable guards
	/// count and what the dodge checks search.
	/// </summary>
	public void Assign()
	{
		inout_Command = new Combat2Command();
		inout_Command.Command = in_CommandType;
		inout_Command.IDIssuer = in_Issuer.ID;
		// A null target is stored as ID -1. ChangePositions relies on this to leave a position
		// slot empty, and ChangePositions_OnExecute skips negative IDs.
		inout_Command.IDTargets = in_Targets.Select(a => a == null ? -1 : a.ID).ToList();

		var commandsOnTheSameSlot = CombatUtils.GetCommandsOnTheSameSlot(inout_Command);
		// ZOrder is the number of commands already on the same slot before this one is added. The
		// first command on a slot gets 0 and a second one gets 1, so the helper must be asked
		// before the Add below.
		inout_Command.ZOrder = commandsOnTheSameSlot.Count;
		State.CurrentCommands.Add(inout_Command);
	}

	/// <summary>
	/// True only when the first target is the issuer itself, compared by reference rather than by
	/// ID.
	/// </summary>
	public void CanAssignOnlyOnHimself()
	{
		out_Result = in_Issuer == in_Targets.First();
	}

	/// <summary>
	/// The issuer is the whaleboat, but the dice are rolled for its living Bow actor against the
	/// first target. Unlike IsAvailable, this lookup does not exclude a Bow actor that is at sea.
	/// </summary>
	public void AttackCreature_OnCombatRoll()
	{
		CombatActor attackerWhaleboat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor attacker = State.Actors.FirstOrDefault(a => a.Side == attackerWhaleboat.Side
		                                                        && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                        && a.IDParentActor == attackerWhaleboat.ID
		                                                        && a.Position == CombatActorSpec.CombatPosition.Bow);
		CombatActor target = State.Actors.First(a => a.ID == inout_Command.IDTargets.First());
		inout_Command.Roll = CombatUtils.RollDiceAttack(attacker, inout_Command, target);
	}

	/// <summary>
	/// Resolves an attack on a creature: the paired dodge, the hit test, the damage, HP loss and
	/// side effects, and a memory entry. AttackHuman, AttackPistol and AttackBoat resolve the same
	/// way and differ only in how the acting actor and the defender are picked.
	/// </summary>
	public void AttackCreature_OnExecute()
	{
		// A dodge counts only when the two commands point at each other: the dodge targets this
		// attacker, and its issuer is among this command's targets. With no such dodge, defCommand
		// is null and is passed on as null.
		Combat2Command defCommand = State.CurrentCommands.FirstOrDefault(c => c.Command == CombatCommandSpec.CommandType.DodgeSeaCreature
		                                                                       && c.IDTargets.Contains(inout_Command.IDIssuer)
		                                                                       && inout_Command.IDTargets.Contains(c.IDIssuer));
		CombatActor attackerWhaleboat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor attacker = State.Actors.FirstOrDefault(a => a.Side == attackerWhaleboat.Side
		                                                        && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                        && a.IDParentActor == attackerWhaleboat.ID
		                                                        && a.Position == CombatActorSpec.CombatPosition.Bow);
		// Only the first actor in State.Actors whose ID is among the targets is resolved as the
		// defender.
		CombatActor defender = State.Actors.First(a => inout_Command.IDTargets.Contains(a.ID));
		// The attack and defence values come back as out parameters, so the damage and post-damage
		// effects can use the same numbers without rolling again.
		CombatCommandSpec.DamageType dmgType = CombatUtils.IsAttackingRollSuccessful(attacker, inout_Command, defender, defCommand, out int attValue, out int defValue);
		int damage = CombatUtils.GetDamageDealt(attacker, inout_Command, defender, dmgType, attValue, defValue);
		// Damage goes to the list the helper returns for this attacker and defender, which can
		// hold more actors than the defender alone; every entry gets the same damage.
		var targets = CombatUtils.GetDamageTargets(attacker, defender);
		// Zero or negative damage counts as a miss. Either branch records a memory item against
		// only the first target ID.
		if (damage > 0)
		{
			targets.ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.HPDown, damage, attacker.ID, State.Turn));
			targets.ForEach(a => CombatUtils.ApplyPostDamageEffect(attacker, inout_Command, a, defCommand, attValue, defValue));
			State.AddMemoryItem(CombatMemoryItem.ActionType.AttackHit, inout_Command.IDIssuer, inout_Command.IDTargets.First());
		}
		else
		{
			targets.ForEach(a => CombatUtils.ApplyPostMissEffect(attacker, inout_Command, a, defCommand));
			State.AddMemoryItem(CombatMemoryItem.ActionType.AttackMissed, inout_Command.IDIssuer, inout_Command.IDTargets.First());
		}
		// Runs on hit and on miss, after the branch-specific effects.
		targets.ForEach(a => CombatUtils.ApplyPostAttackEffect(attacker, inout_Command, a, defCommand));
	}

	/// <summary>
	/// A sea creature on the attacking side without a Dead status can attack humans. The queue
	/// limit depends on Joust: with no command queued it passes, with one it passes only if the
	/// creature has Joust, and with two it always fails.
	/// </summary>
	public void AttackHuman_IsAvailable()
	{
		int issuerAssignedCommands = State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID);
		// && binds tighter than ||, so this reads as "more than one command, or (no Joust and at
		// least one command)".
		if (issuerAssignedCommands > 1 || !in_Issuer.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Joust) && issuerAssignedCommands > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsSeaCreature(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	public void AttackHuman_CanAssign()
	{
		// Every command the issuer already holds must be an AttackHuman against this same first
		// target. A Joust creature's second attack therefore repeats its first, and any other
		// queued command blocks the assignment.
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID && (c.Command != CombatCommandSpec.CommandType.AttackHuman || c.IDTargets.First() != in_Targets.First().ID )) > 0)
		{
			out_Result = false;
			return;
		}
		// The target must be a whaleboat, or a crew member carrying a ManAtSea status; a crew
		// member still aboard is refused.
		if (!CombatActorSpec.IsWhaleboat(in_Targets.First().Actor) && (!CombatActorSpec.IsCrewMember(in_Targets.First().Actor) || in_Targets.First().ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) <= 0))
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// The command targets a whaleboat or a crew member at sea, and the roll is made against
	/// whoever GetDefenderTarget picks for that actor.
	/// </summary>
	public void AttackHuman_OnCombatRoll()
	{
		CombatActor attacker = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor whaleboat = State.Actors.First(a => a.ID == inout_Command.IDTargets.First());
		CombatActor target = CombatUtils.GetDefenderTarget(whaleboat);
		inout_Command.Roll = CombatUtils.RollDiceAttack(attacker, inout_Command, target);
	}

	public void AttackHuman_OnExecute()
	{
		Combat2Command defCommand = State.CurrentCommands.FirstOrDefault(c => c.Command == CombatCommandSpec.CommandType.DodgeWhaleboat
		                                                                       && c.IDTargets.Contains(inout_Command.IDIssuer)
		                                                                       && inout_Command.IDTargets.Contains(c.IDIssuer));
		CombatActor attacker = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor target = State.Actors.First(a => inout_Command.IDTargets.Contains(a.ID));
		// The hit test and damage use the defender picked from the target, while GetDamageTargets
		// below gets the target itself. This is the reverse of AttackCreature, which passes the
		// defender to both.
		CombatActor defender = CombatUtils.GetDefenderTarget(target);
		CombatCommandSpec.DamageType dmgType = CombatUtils.IsAttackingRollSuccessful(attacker, inout_Command, defender, defCommand, out int atValue, out int defValue);
		int damage = CombatUtils.GetDamageDealt(attacker, inout_Command, defender, dmgType, atValue, defValue);
		var targets = CombatUtils.GetDamageTargets(attacker, target);
		if (damage > 0)
		{
			targets.ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.HPDown, damage, attacker.ID, State.Turn));
			targets.ForEach(a => CombatUtils.ApplyPostDamageEffect(attacker, inout_Command, a, defCommand, atValue, defValue));
			State.AddMemoryItem(CombatMemoryItem.ActionType.AttackHit, inout_Command.IDIssuer, inout_Command.IDTargets.First());
		}
		else
		{
			targets.ForEach(a => CombatUtils.ApplyPostMissEffect(attacker, inout_Command, a, defCommand));
			State.AddMemoryItem(CombatMemoryItem.ActionType.AttackMissed, inout_Command.IDIssuer, inout_Command.IDTargets.First());
		}
		targets.ForEach(a => CombatUtils.ApplyPostAttackEffect(attacker, inout_Command, a, defCommand));
	}

	/// <summary>
	/// A crew member or enemy on board can fire a pistol when it is on the attacking side, has no
	/// queued command, is not Dead and stands on the Deck.
	/// </summary>
	public void AttackPistol_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsCrewMember(in_Issuer.Actor) && !CombatActorSpec.IsEnemyOnBoard(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Position != CombatActorSpec.CombatPosition.Deck)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// The target must be on the other side, be a crew member or enemy on board, stand on the Deck
	/// and not be Dead: the same actor kinds that DodgeDeck allows to dodge.
	/// </summary>
	public void AttackPistol_CanAssign()
	{
		if (in_Targets.First().Side == in_Issuer.Side)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsCrewMember(in_Targets.First().Actor) && !CombatActorSpec.IsEnemyOnBoard(in_Targets.First().Actor))
		{
			out_Result = false;
			return;
		}
		if (in_Targets.First().Position != CombatActorSpec.CombatPosition.Deck)
		{
			out_Result = false;
			return;
		}
		if (in_Targets.First().ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Attacker and target are both the actors named by the command, with no Bow or defender
	/// indirection.
	/// </summary>
	public void AttackPistol_OnCombatRoll()
	{
		CombatActor attacker = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor target = State.Actors.First(a => a.ID == inout_Command.IDTargets.First());
		inout_Command.Roll = CombatUtils.RollDiceAttack(attacker, inout_Command, target);
	}

	public void AttackPistol_OnExecute()
	{
		// Only a DodgeDeck command aimed back at this shooter counts as the defence.
		Combat2Command defCommand = State.CurrentCommands.FirstOrDefault(c => c.Command == CombatCommandSpec.CommandType.DodgeDeck
		                                                                       && c.IDTargets.Contains(inout_Command.IDIssuer)
		                                                                       && inout_Command.IDTargets.Contains(c.IDIssuer));
		CombatActor attacker = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor defender = State.Actors.First(a => inout_Command.IDTargets.Contains(a.ID));
		CombatCommandSpec.DamageType dmgType = CombatUtils.IsAttackingRollSuccessful(attacker, inout_Command, defender, defCommand, out int atValue, out int defValue);
		int damage = CombatUtils.GetDamageDealt(attacker, inout_Command, defender, dmgType, atValue, defValue);
		var targets = CombatUtils.GetDamageTargets(attacker, defender);
		if (damage > 0)
		{
			targets.ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.HPDown, damage, attacker.ID, State.Turn));
			targets.ForEach(a => CombatUtils.ApplyPostDamageEffect(attacker, inout_Command, a, defCommand, atValue, defValue));
			State.AddMemoryItem(CombatMemoryItem.ActionType.AttackHit, inout_Command.IDIssuer, inout_Command.IDTargets.First());
		}
		else
		{
			targets.ForEach(a => CombatUtils.ApplyPostMissEffect(attacker, inout_Command, a, defCommand));
			State.AddMemoryItem(CombatMemoryItem.ActionType.AttackMissed, inout_Command.IDIssuer, inout_Command.IDTargets.First());
		}
		targets.ForEach(a => CombatUtils.ApplyPostAttackEffect(attacker, inout_Command, a, defCommand));
	}

	/// <summary>
	/// A boat on the attacking side can ram or board another boat if it has no queued command, any
	/// boat on the other side exists, and a Bow actor of its own is alive and not at sea.
	/// </summary>
	public void AttackBoat_IsAvailable()
	{
		int issuerAssignedCommands = State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID);
		if (issuerAssignedCommands > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsBoat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		// Enemy boats are counted without checking whether they are alive; that is left to the
		// target check.
		if (State.Actors.Count(a => a.Side != in_Issuer.Side && CombatActorSpec.IsBoat(a.Actor)) == 0)
		{
			out_Result = false;
			return;
		}
		var whaleboat = State.Actors.FirstOrDefault(a => a.Side == in_Issuer.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                 && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                                                 && a.IDParentActor == in_Issuer.ID && a.Position == CombatActorSpec.CombatPosition.Bow);
		out_Result = whaleboat != null;
	}

	/// <summary>
	/// Any boat on the other side passes; no status of the target boat is checked.
	/// </summary>
	public void AttackBoat_CanAssign()
	{
		if (!CombatActorSpec.IsBoat(in_Targets.First().Actor) || in_Targets.First().Side == in_Issuer.Side)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// As with AttackCreature, the boat's living Bow actor rolls, here against the defender that
	/// GetDefenderTarget picks for the target boat.
	/// </summary>
	public void AttackBoat_OnCombatRoll()
	{
		CombatActor boat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor attacker = State.Actors.FirstOrDefault(a => a.Side == boat.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                      && a.IDParentActor == boat.ID && a.Position == CombatActorSpec.CombatPosition.Bow);
		CombatActor target = State.Actors.First(a => a.ID == inout_Command.IDTargets.First());
		CombatActor defender = CombatUtils.GetDefenderTarget(target);
		inout_Command.Roll = CombatUtils.RollDiceAttack(attacker, inout_Command, defender);
	}

	public void AttackBoat_OnExecute()
	{
		// A ramming boat is answered by DodgeWhaleboat, the same dodge that AttackHuman looks for.
		Combat2Command defCommand = State.CurrentCommands.FirstOrDefault(c => c.Command == CombatCommandSpec.CommandType.DodgeWhaleboat
		                                                                       && c.IDTargets.Contains(inout_Command.IDIssuer)
		                                                                       && inout_Command.IDTargets.Contains(c.IDIssuer));
		CombatActor attackerBoat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor attacker = State.Actors.FirstOrDefault(a => a.Side == attackerBoat.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                      && a.IDParentActor == attackerBoat.ID && a.Position == CombatActorSpec.CombatPosition.Bow);
		CombatActor target = State.Actors.First(a => inout_Command.IDTargets.Contains(a.ID));
		CombatActor defender = CombatUtils.GetDefenderTarget(target);
		CombatCommandSpec.DamageType dmgType = CombatUtils.IsAttackingRollSuccessful(attacker, inout_Command, defender, defCommand, out int atValue, out int defValue);
		int damage = CombatUtils.GetDamageDealt(attacker, inout_Command, defender, dmgType, atValue, defValue);
		// As in AttackHuman, damage is spread from the target boat and the roll outcome from its
		// defender.
		var targets = CombatUtils.GetDamageTargets(attacker, target);
		if (damage > 0)
		{
			targets.ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.HPDown, damage, attacker.ID, State.Turn));
			targets.ForEach(a => CombatUtils.ApplyPostDamageEffect(attacker, inout_Command, a, defCommand, atValue, defValue));
			State.AddMemoryItem(CombatMemoryItem.ActionType.AttackHit, inout_Command.IDIssuer, inout_Command.IDTargets.First());
		}
		else
		{
			targets.ForEach(a => CombatUtils.ApplyPostMissEffect(attacker, inout_Command, a, defCommand));
			State.AddMemoryItem(CombatMemoryItem.ActionType.AttackMissed, inout_Command.IDIssuer, inout_Command.IDTargets.First());
		}
		targets.ForEach(a => CombatUtils.ApplyPostAttackEffect(attacker, inout_Command, a, defCommand));
	}

	/// <summary>
	/// A boat on the defending side may dodge only if it has no queued command, GetDefenderTarget
	/// returns a non-boat actor for it, and an AttackHuman or AttackBoat is already queued against
	/// it or against one of its people at sea.
	/// </summary>
	public void DodgeWhaleboat_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side == State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsBoat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		// A null defender or a defender that is itself a boat rules the dodge out.
		CombatActor defender = CombatUtils.GetDefenderTarget(in_Issuer);
		if (defender == null || CombatActorSpec.IsBoat(defender.Actor))
		{
			out_Result = false;
			return;
		}
		// An attack counts if it targets this boat directly, or if its first matching target is
		// assigned on this boat and carries ManAtSea; && binds tighter than ||, so the ManAtSea
		// test applies only to the second case.
		if (State.CurrentCommands.Count(c => (c.Command == CombatCommandSpec.CommandType.AttackHuman || c.Command == CombatCommandSpec.CommandType.AttackBoat)
		                                      && (c.IDTargets.Contains(in_Issuer.ID) || CombatUtils.IsAssignedOnBoat(State.Actors.FirstOrDefault(a => c.IDTargets.Contains(a.ID)), in_Issuer)
		                                      && State.Actors.First(a => c.IDTargets.Contains(a.ID)).ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0)) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// The target must be a creature or boat that has queued an AttackHuman or AttackBoat against
	/// this boat or against one of its people at sea, using the same rule as
	/// DodgeWhaleboat_IsAvailable.
	/// </summary>
	public void DodgeWhaleboat_CanAssign()
	{
		if (!CombatActorSpec.IsSeaCreature(in_Targets.First().Actor) && !CombatActorSpec.IsBoat(in_Targets.First().Actor))
		{
			out_Result = false;
			return;
		}
		// The added final condition ties the attack to the chosen target, so a boat can dodge only
		// an attacker that actually threatens it.
		if (State.CurrentCommands.Count(c => (c.Command == CombatCommandSpec.CommandType.AttackHuman || c.Command == CombatCommandSpec.CommandType.AttackBoat)
		                                      && (c.IDTargets.Contains(in_Issuer.ID) || CombatUtils.IsAssignedOnBoat(State.Actors.FirstOrDefault(a => c.IDTargets.Contains(a.ID)), in_Issuer)
		                                      && State.Actors.FirstOrDefault(a => c.IDTargets.Contains(a.ID)).ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0)
		                                      && c.IDIssuer == in_Targets.First().ID) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// The dodge is rolled by the dodging boat's living Rudder actor, not by the boat itself.
	/// </summary>
	public void DodgeWhaleboat_OnCombatRoll()
	{
		CombatActor boat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor defWhaleboat = State.Actors.FirstOrDefault(a => a.Side == boat.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                        && a.IDParentActor == boat.ID && a.Position == CombatActorSpec.CombatPosition.Rudder);
		CombatActor targets = State.Actors.First(a => a.ID == inout_Command.IDTargets.First());
		// If the attacker is a boat, the roll is made against that boat's living Bow actor. A
		// creature attacker is used as is.
		CombatActor target = CombatActorSpec.IsBoat(targets.Actor) ? State.Actors.FirstOrDefault(a => a.Side == targets.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                                                           && a.IDParentActor == targets.ID && a.Position == CombatActorSpec.CombatPosition.Bow) : targets;
		inout_Command.Roll = CombatUtils.RollDiceDodge(defWhaleboat, inout_Command, target);
	}

	/// <summary>
	/// A sea creature on the defending side can dodge only if it has no queued command and an
	/// AttackCreature or a Fasten is already queued against it.
	/// </summary>
	public void DodgeSeaCreature_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side == State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsSeaCreature(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (State.CurrentCommands.Count(c => (c.Command == CombatCommandSpec.CommandType.AttackCreature || c.Command == CombatCommandSpec.CommandType.Fasten) 
		                                      && c.IDTargets.Contains(in_Issuer.ID)) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// The target must be a whaleboat that has queued an AttackCreature or Fasten against this
	/// creature, so the dodge pairs with that attack in AttackCreature_OnExecute.
	/// </summary>
	public void DodgeSeaCreature_CanAssign()
	{
		if (!CombatActorSpec.IsWhaleboat(in_Targets.First().Actor))
		{
			out_Result = false;
			return;
		}
		if (State.CurrentCommands.Count(c => (c.Command == CombatCommandSpec.CommandType.AttackCreature || c.Command == CombatCommandSpec.CommandType.Fasten)
		                                      && c.IDTargets.Contains(in_Issuer.ID)
		                                      && c.IDIssuer == in_Targets.First().ID) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Here the creature rolls for itself, while a target whaleboat is swapped for its living Bow
	/// actor, mirroring who rolled the attack.
	/// </summary>
	public void DodgeSeaCreature_OnCombatRoll()
	{
		CombatActor boat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor targets = State.Actors.First(a => a.ID == inout_Command.IDTargets.First());
		CombatActor target = CombatActorSpec.IsBoat(targets.Actor) ? State.Actors.FirstOrDefault(a => a.Side == targets.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                                                           && a.IDParentActor == targets.ID && a.Position == CombatActorSpec.CombatPosition.Bow) : targets;
		inout_Command.Roll = CombatUtils.RollDiceDodge(boat, inout_Command, target);
	}

	/// <summary>
	/// An on-board actor on the defending side can dodge a shot only if it has no queued command,
	/// is already targeted by an AttackPistol and stands on the Deck.
	/// </summary>
	public void DodgeDeck_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side == State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsCrewMember(in_Issuer.Actor) && !CombatActorSpec.IsEnemyOnBoard(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (State.CurrentCommands.Count(c => c.Command == CombatCommandSpec.CommandType.AttackPistol
		                                      && c.IDTargets.Contains(in_Issuer.ID)) == 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Position != CombatActorSpec.CombatPosition.Deck)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// The target must be an opposing crew member or enemy on board that has an AttackPistol queued
	/// against this issuer.
	/// </summary>
	public void DodgeDeck_CanAssign()
	{
		if (in_Targets.First().Side == in_Issuer.Side)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsCrewMember(in_Targets.First().Actor) && !CombatActorSpec.IsEnemyOnBoard(in_Targets.First().Actor))
		{
			out_Result = false;
			return;
		}
		if (State.CurrentCommands.Count(c => c.Command == CombatCommandSpec.CommandType.AttackPistol
		                                      && c.IDTargets.Contains(in_Issuer.ID)
		                                      && c.IDIssuer == in_Targets.First().ID) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Both the dodger and its target are used as named by the command.
	/// </summary>
	public void DodgeDeck_OnCombatRoll()
	{
		CombatActor attacker = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor target = State.Actors.First(a => a.ID == inout_Command.IDTargets.First());
		inout_Command.Roll = CombatUtils.RollDiceDodge(attacker, inout_Command, target);
	}

	/// <summary>
	/// A whaleboat can fasten onto a creature if it has no queued command, no actor already carries
	/// a Fastened status issued by it, and its living Bow actor has the Fastener ability; each
	/// whaleboat holds at most one fastening.
	/// </summary>
	public void Fasten_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsWhaleboat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (State.Actors.Count(a => a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Fastened && s.IDIssuer == in_Issuer.ID) > 0) > 0)
		{
			out_Result = false;
			return;
		}
		var whaleboat = State.Actors.FirstOrDefault(a => a.Side == in_Issuer.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                 && a.IDParentActor == in_Issuer.ID && a.Position == CombatActorSpec.CombatPosition.Bow);
		// Unlike AttackCreature, this Bow lookup does not rule out a Bow actor that is at sea.
		out_Result = whaleboat != null && whaleboat.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Fastener);
	}

	/// <summary>
	/// Fasten targets, rolls and strikes exactly like AttackCreature; only the execute step adds
	/// more.
	/// </summary>
	public void Fasten_CanAssign()
	{
		AttackCreature_CanAssign();
	}

	public void Fasten_OnCombatRoll()
	{
		AttackCreature_OnCombatRoll();
	}

	/// <summary>
	/// Runs a normal creature attack first, then fastens the creature if it carries HP loss from
	/// this whaleboat's Bow actor.
	/// </summary>
	public void Fasten_OnExecute()
	{
		AttackCreature_OnExecute();
		CombatActor defender = State.Actors.First(a => inout_Command.IDTargets.Contains(a.ID));
		CombatActor whaleboat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor bowman = State.Actors.FirstOrDefault(a => a.Side == whaleboat.Side && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                               && a.IDParentActor == whaleboat.ID && a.Position == CombatActorSpec.CombatPosition.Bow);

		// The first HPDown status on the defender issued by the Bow actor is taken. Damage dealt
		// by the attack above can supply one, and a miss leaves none unless an earlier hit did.
		CombatActiveStatus fastenStatus = defender.ActiveStatuses.FirstOrDefault(s => s.Status == CombatActorStatus.ActorStatusType.HPDown && s.IDIssuer == bowman.ID);
		if (fastenStatus != null)
		{
			// The Fastened and Bleeding statuses are issued by the whaleboat rather than the
			// bowman, which is what lets Fasten_IsAvailable and Unfasten find them by the
			// whaleboat's ID.
			defender.AddStatus(CombatActorStatus.ActorStatusType.Fastened, -1, inout_Command.IDIssuer, State.Turn);
			// Bleeding equals the HP loss times the multiplier, with 0.999 added before truncation
			// so a fractional result rounds up. With a loss of 5 and a multiplier of 0.5, 2.5 +
			// 0.999 truncates to 3; with 4, 2.0 + 0.999 truncates to 2.
			int calculatedDamage = (int)(fastenStatus.Parameter * Specs.BleedingDamageMultiplier + 0.999f);
			defender.AddStatus(CombatActorStatus.ActorStatusType.Bleeding, calculatedDamage, inout_Command.IDIssuer, State.Turn);
		}
	}

	/// <summary>
	/// Only a whaleboat holding a fastening can release it, and only while at least one of its
	/// actors is aboard and alive.
	/// </summary>
	public void Unfasten_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsWhaleboat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (State.Actors.Count(a => a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Fastened && s.IDIssuer == in_Issuer.ID) > 0) == 0)
		{
			out_Result = false;
			return;
		}
		if (State.Actors.Count(a => a.IDParentActor == in_Issuer.ID
		                                                 && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                                                  && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Removes, from every actor, the Fastened and Bleeding statuses this whaleboat issued, which
	/// ends the bleeding that Fasten_OnExecute started.
	/// </summary>
	public void Unfasten_OnExecute()
	{
		State.Actors.ForEach(a => a.ActiveStatuses.RemoveAll(s => s.Status == CombatActorStatus.ActorStatusType.Fastened && s.IDIssuer == inout_Command.IDIssuer));
		State.Actors.ForEach(a => a.ActiveStatuses.RemoveAll(s => s.Status == CombatActorStatus.ActorStatusType.Bleeding && s.IDIssuer == inout_Command.IDIssuer));
	}

	/// <summary>
	/// A whaleboat can heal through one of its actors that is aboard, alive and has FirstAid; a
	/// crew member can heal if it stands on the Deck, is alive and has FirstAid itself.
	/// </summary>
	public void Heal_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsWhaleboat(in_Issuer.Actor) && !CombatActorSpec.IsCrewMember(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (CombatActorSpec.IsWhaleboat(in_Issuer.Actor) && State.Actors.Count(a => a.IDParentActor == in_Issuer.ID
		                                       && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                                                                          && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                                          && a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.FirstAid)) == 0)
		{
			out_Result = false;
			return;
		}
		if (CombatActorSpec.IsCrewMember(in_Issuer.Actor) && (in_Issuer.Position != CombatActorSpec.CombatPosition.Deck || in_Issuer.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0
		                                                      || !in_Issuer.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.FirstAid)))
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// The healing amount comes from the FirstAid actor: the whaleboat's qualifying actor, or the
	/// crew healer itself. The same amount is added as HPUp to every target.
	/// </summary>
	public void Heal_OnExecute()
	{
		CombatActor healer = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		// The variable holds the whaleboat's qualifying FirstAid actor, not the boat, and this
		// lookup also rules out Escaped actors. First() throws if no such actor remains.
		CombatActor whaleboat = CombatActorSpec.IsWhaleboat(healer.Actor) ? State.Actors.First(a => a.IDParentActor == healer.ID 
		                                                                                            && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                                                                                            && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                                                            && a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.FirstAid)
		                                                                                            && a.Position != CombatActorSpec.CombatPosition.Escaped) : healer;
		int healing = CombatUtils.GetPointsHealed(whaleboat);
		List<CombatActor> targets = null;
		if (CombatActorSpec.IsWhaleboat(healer.Actor))
		{
			// A whaleboat heals its own actors that are not at sea; the Escaped test sits inside
			// the Dead status filter, so as written it only affects the dead test.
			targets = State.Actors.Where(a => a.IDParentActor == healer.ID && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
			                                  && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead && a.Position != CombatActorSpec.CombatPosition.Escaped) == 0).ToList();
		}
		else
		{
			targets = new List<CombatActor>();
			// A crew healer heals every living Player-side actor on the Deck, including itself.
			targets.AddRange(State.Actors.Where(a => a.Side == CombatState.CombatSide.Player && a.Position == CombatActorSpec.CombatPosition.Deck && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0));
		}
		targets.ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.HPUp, healing, healer.ID, State.Turn));
		// Healing clears all Bleeding from each target whoever issued it, which stops a
		// fastening's bleed without releasing the fastening.
		targets.ForEach(a => a.ActiveStatuses.RemoveAll(s => s.Status == CombatActorStatus.ActorStatusType.Bleeding));
	}

	/// <summary>
	/// Only an indigenous boat can use it, and only while one of its actors is aboard, alive and
	/// has MiracleOintment.
	/// </summary>
	public void MiracleOintment_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsIndigenousBoat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (State.Actors.Count(a => a.IDParentActor == in_Issuer.ID
		                            && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                            && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                            && a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.MiracleOintment)) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Works like a whaleboat Heal, except that the MiracleOintment actor supplies the healing
	/// amount and is recorded as the issuer of each HPUp.
	/// </summary>
	public void MiracleOintment_OnExecute()
	{
		CombatActor healer = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		CombatActor realHealer = State.Actors.First(a => a.IDParentActor == healer.ID
		                                              && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                                              && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                              && a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.MiracleOintment)
		                                              && a.Position != CombatActorSpec.CombatPosition.Escaped);
		int healing = CombatUtils.GetPointsHealed(realHealer);
		List<CombatActor> targets = State.Actors.Where(a => a.IDParentActor == healer.ID 
		                            && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                            && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead && a.Position != CombatActorSpec.CombatPosition.Escaped) == 0).ToList();
		targets.ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.HPUp, healing, realHealer.ID, State.Turn));
		targets.ForEach(a => a.ActiveStatuses.RemoveAll(s => s.Status == CombatActorStatus.ActorStatusType.Bleeding));
	}

	/// <summary>
	/// A whaleboat on the attacking side can try to escape while at least one of its actors is not
	/// Dead, aboard or at sea.
	/// </summary>
	public void Escape_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsWhaleboat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (State.Actors.Count(a => a.IDParentActor == in_Issuer.ID 
											   && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Escape is immediate when any living actor aboard has QuickTurn: the boat and everyone aboard
	/// become Escaped. Otherwise the boat only gets an Escaping status.
	/// </summary>
	public void Escape_OnExecute()
	{
		CombatActor whaleboat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		List<CombatActor> targets = State.Actors.Where(a => a.IDParentActor == whaleboat.ID
		                                                    && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0
		                                                    && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                    ).ToList();
		bool escapingSucceeded = false;
		if (targets.Count(m => m.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.QuickTurn)) > 0)
		{
			whaleboat.Position = CombatActorSpec.CombatPosition.Escaped;
			targets.ForEach(a => a.Position = CombatActorSpec.CombatPosition.Escaped);
			escapingSucceeded = true;
		}
		else
		{
			whaleboat.AddStatus(CombatActorStatus.ActorStatusType.Escaping, -1, whaleboat.ID, State.Turn);
		}
		// Living actors of this boat that are at sea are handled after the boat.
		var controls = State.Actors.Where(a => a.IDParentActor == whaleboat.ID
		                                                    && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0
		                                                    && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0
		                                                    ).ToList();
		foreach (var control in controls)
		{
			// A Swimmer at sea always gets away. A non-swimmer gets Escaping only when the boat
			// itself escaped at once, and otherwise nothing.
			if (control.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Swimmer))
			{
				control.Position = CombatActorSpec.CombatPosition.Escaped;
			}
			else if (escapingSucceeded)
			{
				control.AddStatus(CombatActorStatus.ActorStatusType.Escaping, -1, whaleboat.ID, State.Turn);
			}
		}
	}

	/// <summary>
	/// A living crew member on the Deck of the attacking side with no queued command can surrender.
	/// </summary>
	public void Surrender_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsCrewMember(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Position != CombatActorSpec.CombatPosition.Deck)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Surrendering only moves the actor to the Escaped position; no status is added.
	/// </summary>
	public void Surrender_OnExecute()
	{
		CombatActor dude = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		dude.Position = CombatActorSpec.CombatPosition.Escaped;
	}

	/// <summary>
	/// A whaleboat that is not Capsized can rearrange its actors if at least one of them has not
	/// escaped.
	/// </summary>
	public void ChangePositions_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsWhaleboat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (State.Actors.Count(a => a.IDParentActor == in_Issuer.ID && a.Position != CombatActorSpec.CombatPosition.Escaped) == 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Capsized) > 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// The targets must list exactly the boat's non-escaped actors. Every non-null target must
	/// belong to the boat and not be Escaped, and every such actor must appear; null entries are
	/// allowed and leave a slot empty.
	/// </summary>
	public void ChangePositions_CanAssign()
	{
		if (in_Targets.Count(a => a != null && (a.IDParentActor != in_Issuer.ID || a.Position == CombatActorSpec.CombatPosition.Escaped)) > 0)
		{
			out_Result = false;
			return;
		}
		if (State.Actors.Count(a => a.IDParentActor == in_Issuer.ID && a.Position != CombatActorSpec.CombatPosition.Escaped && !in_Targets.Contains(a)) > 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Each target's index in IDTargets becomes its new position, cast to the position enum. For
	/// IDs [7, -1, 9], actor 7 gets position value 0, slot 1 stays empty and actor 9 gets value 2.
	/// </summary>
	public void ChangePositions_OnExecute()
	{
		for (int i = 0; i < inout_Command.IDTargets.Count; i++)
		{
			// The -1 IDs that Assign writes for null targets are skipped here.
			if (inout_Command.IDTargets[i] < 0)
			{
				continue;
			}
			CombatActor a = State.Actors.FirstOrDefault(p => p.ID == inout_Command.IDTargets[i]);
			a.Position = (CombatActorSpec.CombatPosition) i;
		}
	}

	/// <summary>
	/// A Capsized whaleboat can be righted if at least one of its actors is alive and not Escaped.
	/// </summary>
	public void Right_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsWhaleboat(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Capsized) == 0)
		{
			out_Result = false;
			return;
		}
		if (State.Actors.Count(a => a.IDParentActor == in_Issuer.ID
		                            && a.Position != CombatActorSpec.CombatPosition.Escaped
		                            && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0) == 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	/// <summary>
	/// Righting removes every Capsized status from the whaleboat and does nothing else.
	/// </summary>
	public void Right_OnExecute()
	{
		CombatActor whaleboat = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		whaleboat.ActiveStatuses.RemoveAll(s => s.Status == CombatActorStatus.ActorStatusType.Capsized);
	}

	/// <summary>
	/// A living crew member on the Deck of the attacking side with no queued command can take
	/// cover.
	/// </summary>
	public void TakeCover_IsAvailable()
	{
		if (State.CurrentCommands.Count(c => c.IDIssuer == in_Issuer.ID) > 0)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Side != State.AttackingSide)
		{
			out_Result = false;
			return;
		}
		if (!CombatActorSpec.IsCrewMember(in_Issuer.Actor))
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.Position != CombatActorSpec.CombatPosition.Deck)
		{
			out_Result = false;
			return;
		}
		if (in_Issuer.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0)
		{
			out_Result = false;
			return;
		}
		out_Result = true;
	}

	public void TakeCover_OnExecute()
	{
		CombatActor myself = State.Actors.First(a => a.ID == inout_Command.IDIssuer);
		// Adds a Covering status with parameter 0, issued by the actor to itself for the current
		// turn.
		myself.AddStatus(CombatActorStatus.ActorStatusType.Covering, 0, myself.ID, State.Turn);
	}
}
