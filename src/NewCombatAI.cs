/*
 * Chooses commands and targets for enemy actors during the EnemyPlan round. Think takes the
 * enemies able to act, highest level first, draws each one a command from its deck, resolves
 * targets and queues the result with Manager.AddAICommand. Init fills TargetChoiceBehaviours from
 * the AITarget_ methods and must run before Think. Those methods take no parameters and share
 * state: GetTargetsForCommand sets inout_Command and a fresh out_Targets, and each behaviour
 * appends to out_Targets. Target choice falls back from a forced target, to the group behaviour,
 * to the round behaviour, to random.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;

public class NewCombatAI : MonoBehaviour {
	/// <summary>
	/// Each value's integer is used directly as an index into TargetChoiceBehaviours.
	/// </summary>
	public enum AITargetChoiceBehaviour{
		RandomChoice,
		None,
		Position,
		Response,
		TillDeath,
		Spread,
		Alpha,
		SharpTeethSpecialRule,
		OpportunisticAttackSpecialRule,
		PowerfulGripSpecialRule,
		LearningPathSpecialRule,
		BloodFrenzySpecialRule,
		NoMercySpecialRule,
		WarChantSpecialRule
	}

	public enum AICommandChoiceBehaviour{
		RandomChoice,
		None,
		StandardRule,
		NoQuarterSpecialRule,
		MiracleOintmentSpecialRule
	}

	public enum AIInspirationChoiceBehaviour{
		RandomChoice,
		HighestLevel
	}

	public NewCombatManager Manager;
	public NewCombatSpecs Specs;
	public NewCombatUtils CombatUtils;

	/// <summary>
	/// Read by the Response and TillDeath behaviours.
	/// </summary>
	private NewCombatHistory History;

	private NewCombatCommand inout_Command;
	private List<int> out_Targets;

	private UnityAction[] TargetChoiceBehaviours;
	/// <summary>
	/// Copies Manager.History, so the manager's history must exist before this is called.
	/// </summary>
	public void Init(){
		History = Manager.History;

		TargetChoiceBehaviours = Utils.GetActionsFromEnum<AITargetChoiceBehaviour>(this, "AITarget_");
	}

	/// <summary>
	/// A card is skipped once its used count equals its Number, or when its command has no single
	/// target. Example: a Strike card with Number 2 that has been used twice drops out.
	/// </summary>
	private List<NewCombatCommandSpec.CommandType> GetPossibleCommands(NewCombatDeck deck, NewCombatActor actor, List<NewCombatCommandSpec.CommandType> usedCommands){
		List<NewCombatCommandSpec.CommandType> possibleCards = new List<NewCombatCommandSpec.CommandType>();

		foreach (CardInDeck card in deck.Cards) {
			NewCombatCommandSpec.CommandType curCommand = card.Command;
			if (usedCommands.Count (c => c == curCommand) == card.Number) {continue;}

			NewCombatCommand commandToExec = new NewCombatCommand(curCommand, actor.ID);

			// Only the count of this list matters here.
			List<NewCombatActor> targets = Manager.GetAllSingleTargetsForCommand (commandToExec).Select (t => Manager.Actors.First (a => a.ID == t)).ToList ();
			if (targets.Count == 0) {continue;}

			possibleCards.Add (curCommand);
		}

		//Special AI Logic for the Abyss Enemy
		if (possibleCards.Contains (NewCombatCommandSpec.CommandType.AbyssCloak)) {
			// Rolls 0 to 99 against the chance. With a chance of 30, rolls 0 to 29 leave
			// AbyssCloak as the only option, and any other roll removes it. Removing it can empty
			// the list, which triggers the deck reset in GetCommandFromDeck.
			int abyssCloakChance = CombatUtils.GetAbyssCloakChance (actor);

			int randomValue = UnityEngine.Random.Range (0, 100);
			if (randomValue < abyssCloakChance) {
				possibleCards.RemoveAll (c => c != NewCombatCommandSpec.CommandType.AbyssCloak);
			} else {
				possibleCards.RemoveAll (c => c == NewCombatCommandSpec.CommandType.AbyssCloak);
			}
		}

		return possibleCards;
	}

	/// <summary>
	/// Returns false only if even a freshly reset deck yields nothing. The Strike value set then
	/// goes unused, because Think acts only on true.
	/// </summary>
	private bool GetCommandFromDeck(NewCombatActor actor, out NewCombatCommandSpec.CommandType command){
		NewCombatActorSpec spec = Specs.GetActorSpec (actor);
		List<NewCombatCommandSpec.CommandType> possibleCards = GetPossibleCommands (spec.Deck, actor, actor.CommandsUsedCurrentDeck);

		if (possibleCards.Count == 0) {
			// Starts the deck over once every card is used up or untargetable.
			actor.CommandsUsedCurrentDeck.Clear ();
			possibleCards = GetPossibleCommands (spec.Deck, actor, actor.CommandsUsedCurrentDeck);
		}

		if (possibleCards.Count > 0) {
			command = Utils.GetRandomListElement (possibleCards);
			return true;
		}

		Debug.LogWarning ("Impossible to find command AI");
		command = NewCombatCommandSpec.CommandType.Strike;
		return false;
	}

	/// <summary>
	/// Collapses the candidates to one random anchor and then expands it through
	/// GetAdjustedCommandTargets, using the target kind from the command's spec. Duplicates are
	/// dropped, and empty input gives an empty list.
	/// </summary>
	private List<int> AdjustTargets(NewCombatCommand command, List<int> targets){
		if (targets.Count == 0) {return new List<int>();}

		List<int> adjustedTargets = new List<int> ();

		int randomTarget = Utils.GetRandomListElement (targets);


		NewCombatCommandSpec commandSpec = Specs.CommandSpecs.First (c => c.Command == command.CommandType);
		adjustedTargets.AddRange( Manager.GetAdjustedCommandTargets (command, commandSpec.Target, Manager.Actors.First (a => a.ID == randomTarget), false).Select (a => a.ID));

		return adjustedTargets.Distinct().ToList();
	}

	private List<int> GetTargetsForCommand(NewCombatCommand command, NewCombatActor actor){
		NewCombatActorSpec spec = Specs.GetActorSpec (actor);

		inout_Command = command;
		out_Targets = new List<int>();

		// A forced target is used only if it survives adjustment; otherwise the normal behaviours
		// run.
		ForcedAITarget forcedTarget = Manager.ForcedAiTargets.FirstOrDefault (f => f.Command == command.CommandType);
		if (forcedTarget != null) {
			out_Targets = Manager.Actors.Where (a => a.IDRef == forcedTarget.ActorIDRef && a.Side == NewCombatManager.CombatSide.Player).Select(a => a.ID).ToList();
			out_Targets = AdjustTargets (command, out_Targets);

			if (out_Targets.Count > 0) {return out_Targets;}
		}

		// Counts the enemies that could act regardless of action points. The group behaviour
		// applies only when there is more than one.
		List<NewCombatActor> enemyActorCards = CombatUtils.GetActorCardsThatCanIssueCommandsIgnoreAP (NewCombatManager.CombatSide.Enemy);

		if (enemyActorCards.Count > 1) {
			TargetChoiceBehaviours[(int) spec.AIGroupBehaviour].Invoke ();
			if (out_Targets.Count > 0){
				return AdjustTargets (command, out_Targets);
			}
		}

		// Turn 0 uses the Round1 behaviour and every later turn uses Round1Plus.
		if (Manager.Turn == 0) {
			TargetChoiceBehaviours[(int) spec.AIRound1Behaviour].Invoke ();
			if (out_Targets.Count > 0){
				return AdjustTargets (command, out_Targets);}
		} else {
			TargetChoiceBehaviours[(int) spec.AIRound1PlusBehaviour].Invoke ();
			if (out_Targets.Count > 0){
				return AdjustTargets (command, out_Targets);}
		}

		// This is the last resort, and it may still leave no target, in which case Think does not
		// queue the command.
		TargetChoiceBehaviours[(int) AITargetChoiceBehaviour.RandomChoice].Invoke ();
		return AdjustTargets(command, out_Targets);
	}

	public void Think(){
		// Does nothing outside EnemyPlan or while auto-combat is on.
		if (Manager.Round != NewCombatManager.CombatRound.EnemyPlan || Manager.AutoCombat) {return;}

		List<NewCombatActor> actorCards = CombatUtils.GetActorCardsThatCanIssueCommands (NewCombatManager.CombatSide.Enemy).OrderByDescending(a => a.Level).ToList();

		foreach (NewCombatActor enemyActor in actorCards) {
			NewCombatCommandSpec.CommandType command;
			if (GetCommandFromDeck (enemyActor, out command)) {
				NewCombatCommand commandEnemy = new NewCombatCommand (command, enemyActor.ID);
				commandEnemy.IDTargets = GetTargetsForCommand (commandEnemy, enemyActor);

				if (commandEnemy.IDTargets.Count > 0) {
					Manager.AddAICommand (commandEnemy);
					// A command counts as used only once it has been queued, so a command that
					// found no target stays in the deck.
					enemyActor.CommandsUsedCurrentDeck.Add (commandEnemy.CommandType);
				}
			}
		}
	}

	//AI Target Choice Behaviours
	public void AITarget_RandomChoice(){
		// This behaviour and the ones below return without adding anything when no command is set.
		if (inout_Command == null) {return;}

		List<int> allTargets = Manager.GetAllSingleTargetsForCommand (inout_Command);

		if (allTargets.Count > 0) {
			int randomID = Utils.GetRandomListElement (allTargets);
			NewCombatActor target = Manager.Actors.First (a => a.ID == randomID);
			out_Targets.Add (target.ID);
		}
	}

	/// <summary>
	/// Mirrors the issuer's slot: the third enemy card targets the third player card, or any target
	/// whose parent is that card. If there are more enemies than player cards, nothing is added.
	/// </summary>
	public void AITarget_Position(){
		if (inout_Command == null) {return;}

		List<int> allTargets = Manager.GetAllSingleTargetsForCommand (inout_Command);
		NewCombatActor issuer = Manager.Actors.First (a => a.ID == inout_Command.IDIssuer);
		int issuerIndex = CombatUtils.GetActorCards (NewCombatManager.CombatSide.Enemy).IndexOf (issuer);

		List<NewCombatActor> playerCards = CombatUtils.GetActorCards (NewCombatManager.CombatSide.Player);
		if (issuerIndex < playerCards.Count) {
			out_Targets.AddRange(allTargets.Where(t => CombatUtils.GetActorOrParent(t) == playerCards[issuerIndex]));
		}
	}

	/// <summary>
	/// Retaliates against everyone who damaged the issuer on the latest turn with such damage.
	/// Example: hit by A on turn 1 and by B and C on turn 3, the candidates are B and C.
	/// </summary>
	public void AITarget_Response(){
		if (inout_Command == null) {return;}

		List<int> allTargets = Manager.GetAllSingleTargetsForCommand (inout_Command);
		List<CombatHistoryItem> pastAttacks = History.Items.Where (i => i.Item == NewCombatHistory.ItemType.DamageDealt && i.IDTargets.Contains (inout_Command.IDIssuer)).OrderByDescending(i => i.Turn).ToList ();	

		if (pastAttacks.Count == 0) {return;}
		int lastTurn = pastAttacks.Max (i => i.Turn);

		List<int> lastTurnAttackers = pastAttacks.Where(i => i.Turn == lastTurn).Select(i => i.IDIssuer).ToList();

		out_Targets.AddRange(allTargets.Where(t => lastTurnAttackers.Contains(t)));
	}

	/// <summary>
	/// Uses the targets of the issuer's first DamageDealt entry in History.Items order, keeping
	/// those that are still valid targets.
	/// </summary>
	public void AITarget_TillDeath(){
		if (inout_Command == null) {return;}

		List<int> allTargets = Manager.GetAllSingleTargetsForCommand (inout_Command);
		CombatHistoryItem damageDealt = History.Items.FirstOrDefault (i => i.Item == NewCombatHistory.ItemType.DamageDealt && i.IDIssuer == inout_Command.IDIssuer);

		if (damageDealt != null) {
			out_Targets.AddRange (allTargets.Where (t => damageDealt.IDTargets.Contains (t)));
		}
	}

	/// <summary>
	/// Drops player cards where the card or any relative is already hit by a pending attack
	/// command, then adds the remaining cards and their relatives that are valid targets.
	/// </summary>
	public void AITarget_Spread(){
		if (inout_Command == null) {return;}

		List<int> targets = Manager.GetAllSingleTargetsForCommand (inout_Command);
		List<NewCombatCommand> attackCommands = Manager.GetCommandsToBeResolved ().Where (c => CombatUtils.GetCommandCategory (c.CommandType) == NewCombatCommandCategorySpec.CommandCategory.Attack).ToList ();

		List<NewCombatActor> alreadyAttacked = new List<NewCombatActor> ();
		attackCommands.ForEach (c => alreadyAttacked.AddRange (c.IDTargets.Select (a => Manager.Actors.First (ac => ac.ID == a))));

		List<NewCombatActor> playerCards = CombatUtils.GetActorCards (NewCombatManager.CombatSide.Player);
		playerCards.RemoveAll (t => CombatUtils.GetActorAndAnyRelative (t.ID).Count (a => alreadyAttacked.Contains (a)) > 0);

		playerCards.ForEach (t => out_Targets.AddRange (CombatUtils.GetActorAndAnyRelative (t.ID).Select (r => r.ID).Where (r => targets.Contains (r))));
	}

	/// <summary>
	/// Joins the pending attacks of the highest-level enemy; on a tie, the first in GetActorCards
	/// order leads. If that enemy has no pending attack, nothing is added.
	/// </summary>
	public void AITarget_Alpha(){
		if (inout_Command == null) {return;}

		List<int> targets = Manager.GetAllSingleTargetsForCommand (inout_Command);

		List<NewCombatActor> allEnemies = CombatUtils.GetActorCards (NewCombatManager.CombatSide.Enemy);
		int maxLevelEnemies = allEnemies.Max (a => a.Level);
		NewCombatActor maxLevelMate = allEnemies.First (e => e.Level == maxLevelEnemies);

		List<NewCombatCommand> attackCommands = Manager.GetCommandsToBeResolved ().Where (c => c.IDIssuer == maxLevelMate.ID && CombatUtils.GetCommandCategory (c.CommandType) == NewCombatCommandCategorySpec.CommandCategory.Attack).ToList ();
		out_Targets.AddRange (targets.Where (t => attackCommands.FirstOrDefault (c => c.IDTargets.Contains(t)) != null));
	}
}
