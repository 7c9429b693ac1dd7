using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Rules are data configured in the inspector. This class only picks the first matching rule for
/// each highlighting level and evaluates its conditions.
/// </summary>
public class NewCombatGUIHighlightManager : MonoBehaviour 
{
	#region Enums

	public enum Condition
	{
		// Deployment.
		DeploymentSelectedActor,
		// Default.
		Default,
		// Player.
		AIActorPlayingCard,
		ActorNotPlayingCard,
		CantClickContinue,
		ActorDiceNotRolled,
		DiceSideRolled,
		DiceSideNonSelectable,
		ActorHasCommandEnabled,
		AIActorNotTargettable,
		ActorNotTarget,
		ActorTargettable,
		ActorIssuingCommand,
		ActorNotIssuingCommand,
		CommandBeingResolved,
		CommandNotBeingResolved,
		AiCommandNotTargettableNotHovered,
		CommandTargettable,
		CommandNotTargetNotHovered,
		CommandBeingPlayed,
		CommandNotBeingPlayed,
		CommandEnabledAndPlayable,
		AiActorNotIssuingCommand,
		CommandBeingAssigned,
		ActorNotTargettable,
		DiceSideNotRolled,
		ActorNotIssuingCommandBeingAssigned,
		PlayerActorNotIssuingCommandBeingAssigned,
		NoCommandBeingAssignedOrResolved,
		DiceSideSelectable,
		DiceSideDisabled,
		AbilityDiceSideUseless,
		EnabledCommandNotPlayable,
		NoCommandIsBeingResolved,
		CommandIsAdjustedTargetWhileAnotherTargetIsHovered,
		ActorIsAdjustedTargetWhileAnotherTargetIsHovered,
		ActorIsIssuerOfCommandTargetHovered,
		ActorTargetOfAIPlayingCard,
		ActorIsTargetOfAIOffensiveCommandHovered,
		ActorIsIssuerOfAICommandHovered,
		ActorIssuerOfAIPlayingCard,
		ActorTargetOfCommand,
	}

	public enum Highlighting
	{
		Highlight,
		HighlightOnHover,
		Shaded,
		None,
	}

	// Specifies the type of a card.
	public enum CardType
	{
		Actor,
		ActorDiceSide,
		Command,
	}

	#endregion

	#region Inspector variables

	public Combat2GUIManager GuiManager = null;
	public NewCombatManager Manager = null;
	public NewCombatModifierManager ModifierManager = null;
	public NewCombatAnimationController AnimController = null;
	public NewCombatSpecs Specs = null;
	public NewCombatUtils CombatUtils = null;

	// Any card which doesn't satisfy any of the rules is unhighlighted.
	public HighlightRulesRound[] Rules = null;
	// Specifies the priority for evaluating the rules.
	public Highlighting[] HighlightPriority = null;

	#endregion

	#region Private member variables

	/// <summary>
	/// Indexed by (int)Condition. Filled once in Awake, so GetHighlightingForCard must not run
	/// before Awake.
	/// </summary>
	private UnityEngine.Events.UnityAction[] ConditionCallbacks = null;

	/// <summary>
	/// Holds an actor ID or a command ID, depending on the card type being evaluated. Set only by
	/// GetHighlightingForCard, and read by every condition method.
	/// </summary>
	private int in_ActorCommandIndex = -1;
	private int in_DiceSideIndex = -1;
	/// <summary>
	/// The condition methods have no return value and report their result here. It is reset to
	/// false before each call, so a method that forgets to set it counts as false.
	/// </summary>
	private bool out_Condition = false;

	#endregion

	#region Monobehaviour functions

	void Awake()
	{
		// Each Condition member is bound to a method named "Condition_" plus the member name, and
		// the array is indexed by the member's integer value. A new Condition member therefore
		// needs a matching public Condition_ method, and the enum's order must match the array's
		// order.
		this.ConditionCallbacks = Utils.GetActionsFromEnum<Condition>(this, "Condition_");
	}

	#endregion

	#region Public functions

	// Evaluates the card highlighting rules and determines what to do with the given card.
	public Highlighting GetHighlightingForCard(int actorCommandIndex, int diceSideIndex, CardType card)
	{
		// Store the parameters in private variables for later use by the individual condition
		// functions.
		this.in_ActorCommandIndex = actorCommandIndex;
		this.in_DiceSideIndex = diceSideIndex;

		// Outer loop runs over priorities, inner loop over conditions. The result is the
		// highest-priority highlighting for which any condition holds, so a rule's conditions are
		// OR'ed.
		for (int i = 0; i < this.HighlightPriority.Length; ++i)
		{
			// Try to get a matching rule for the card.
			HighlightRulesRound matchingRule = Rules.FirstOrDefault(r => r.Phase == Manager.Result
				&& r.Rounds.Contains(Manager.Round) && r.Card == card && r.HighlightType == HighlightPriority[i]);
			// A priority level with no rule for this phase, round and card type is skipped, not
			// treated as a failure.
			if (matchingRule != null)
			{
				// Evaluate conditions.
				for (int j = 0; j < matchingRule.Conditions.Length; ++j)
				{
					// Evaluate current condition.
					this.out_Condition = false;
					// Conditions run in array order and the loop stops at the first true one.
					// Later conditions of the same rule are not evaluated once one succeeds.
					this.ConditionCallbacks[(int)matchingRule.Conditions[j]]();
					if (this.out_Condition)
					{
						// Condition was true - highlight the current card.
						return this.HighlightPriority[i];
					}
				}
			}
		}

		// No rules for this card - don't highlight.
		return Highlighting.None;
	}

	#endregion

	#region Highlighting rule callback functions

	// Actor in deployment has been selected. Highlight.
	public void Condition_DeploymentSelectedActor()
	{
		this.out_Condition = (this.in_ActorCommandIndex == GuiManager.ActorSelected);
	}

	// Always highlight.
	public void Condition_Default()
	{
		this.out_Condition = true;
	}

	// An AI actor is playing a card. Highlight.
	public void Condition_AIActorPlayingCard()
	{
		// First throws when no actor has this ID. Conditions written this way may only be attached
		// to rules for cards whose index is an actor ID.
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		if (actor.Side == NewCombatManager.CombatSide.Player)
		{
			this.out_Condition = false;
			return;
		}

		// Get all active effects.
		List<NewCombatEffect> activeEffects = this.Manager.GetEffectsBeingResolved();
		// The animated effects are appended to the list returned by GetEffectsBeingResolved. An
		// effect that is still being animated therefore counts as active here too.
		activeEffects.AddRange(this.AnimController.GetEffectsBeingAnimated());

		// Get usable command effects.
		List<NewCombatEffect> commandEffects = activeEffects.Where(e => e.Effect2 == NewCombatEffectSpec.EffectType2.AddCommand).ToList();

		// Check if the current actor has a command active and thus playing it.
		this.out_Condition = (commandEffects.Count(e => e.IDIssuer == actor.ID) > 0);
	}

	// An AI actor is playing a card which is targeting the current player actor. Highlight.
	public void Condition_ActorTargetOfAIPlayingCard()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// Only top-level player actors qualify. A card targeting a child actor is credited to its
		// parent through GetActorAndChildren below.
		if (actor.Side == NewCombatManager.CombatSide.Enemy || actor.IDParentActor != -1)
		{
			this.out_Condition = false;
			return;
		}

		// Get all active effects.
		List<NewCombatEffect> activeEffects = this.Manager.GetEffectsBeingResolved();
		activeEffects.AddRange(this.AnimController.GetEffectsBeingAnimated());

		// Get usable command effects.
		List<NewCombatEffect> commandEffects = activeEffects.Where(e => e.Effect2 == NewCombatEffectSpec.EffectType2.AddCommand
			&& this.Manager.Actors.First(a => a.ID == e.IDIssuer).Side == NewCombatManager.CombatSide.Enemy).ToList();

		// Get actor and children.
		List<int> actorAndChildren = this.CombatUtils.GetActorAndChildren(actor.ID).Select(a => a.ID).ToList();

		// Check if the actor is being targeted by an effect.
		this.out_Condition = (commandEffects.Count(e => e.IDTargets.Count(t => actorAndChildren.Contains(t)) > 0) > 0);
	}

	// Checks whether an actor is playing a card.
	public void Condition_ActorNotPlayingCard()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// Get all active effects.
		List<NewCombatEffect> activeEffects = this.Manager.GetEffectsBeingResolved();
		activeEffects.AddRange(this.AnimController.GetEffectsBeingAnimated());

		// Get usable command effects.
		List<NewCombatEffect> commandEffects = activeEffects.Where(e => e.Effect2 == NewCombatEffectSpec.EffectType2.AddCommand).ToList();

		// Check if the current actor has no command active and thus is not playing one.
		this.out_Condition = (commandEffects.Count(e => e.IDIssuer == actor.ID) == 0);
	}

	// Explicit end turn button has to be clicked, so disable clicking outside.
	public void Condition_CantClickContinue()
	{
		this.out_Condition = !this.GuiManager.CanClickContinue();
	}

	// Actor dice has not been rolled.
	public void Condition_ActorDiceNotRolled()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		// A RollIndex of -1 means the actor's dice has not been rolled.
		this.out_Condition = (actor.RollIndex == -1);
	}

	// Actor dice side has been rolled.
	public void Condition_DiceSideRolled()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		this.out_Condition = (actor.RollIndex == this.in_DiceSideIndex);
	}

	// Actor dice side has not been rolled.
	public void Condition_DiceSideNotRolled()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		// False while the dice is unrolled, so an unrolled dice shows none of its sides as "not
		// rolled". For example, with RollIndex 2, sides 0, 1, 3 and so on are true and side 2 is
		// false.
		this.out_Condition = ((actor.RollIndex != -1) && (actor.RollIndex != this.in_DiceSideIndex));
	}
	
	// Actor dice side is not rolled and can not be selected within ClickOnDiceSide.
	public void Condition_DiceSideNonSelectable()
	{
		// Check if we player can target a dice side at all.
		if (this.GuiManager.CurrentSpecialCase != Combat2GUIManager.SpecialInputCaseType.ClickOnDiceSide)
		{
			this.out_Condition = false;
			return;
		}

		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		// Only the first effect being resolved is consulted. First throws if none is being
		// resolved while in ClickOnDiceSide.
		NewCombatEffect effect = this.Manager.GetEffectsBeingResolved().First();
		this.out_Condition = !effect.IDTargets.Contains(actor.ID);
	}
	
	// Actor dice side is not rolled and can be selected within ClickOnDiceSide.
	public void Condition_DiceSideSelectable()
	{
		// Check if we player can target a dice side at all.
		if (this.GuiManager.CurrentSpecialCase != Combat2GUIManager.SpecialInputCaseType.ClickOnDiceSide)
		{
			this.out_Condition = false;
			return;
		}

		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		NewCombatEffect effect = this.Manager.GetEffectsBeingResolved().First();
		this.out_Condition = effect.IDTargets.Contains(actor.ID);
	}

	public void Condition_DiceSideDisabled()
	{
		// FirstOrDefault allows an index that matches no combat actor. In that case the
		// deployment-selected actor is used, which lets this rule apply during deployment.
		NewCombatActor actor = this.Manager.Actors.FirstOrDefault(a => a.ID == this.in_ActorCommandIndex);
		if (actor == null)
		{
			actor = GuiManager.GetDeploymentSelectedActor();
		}
		List<int> diceSidesDisabled = this.ModifierManager.GetDiceSidesDisabled(actor);
		this.out_Condition = diceSidesDisabled.Contains(this.in_DiceSideIndex);
	}

	public void Condition_AbilityDiceSideUseless()
	{
		// Uses the same deployment fallback as Condition_DiceSideDisabled.
		NewCombatActor actor = this.Manager.Actors.FirstOrDefault(a => a.ID == this.in_ActorCommandIndex);
		if (actor == null)
		{
			actor = GuiManager.GetDeploymentSelectedActor();
		}
		NewCombatDiceFace face = this.CombatUtils.GetDiceSide(actor, this.in_DiceSideIndex);
		this.out_Condition = !this.CombatUtils.IsDiceSideUseful(face);
	}

	// An actor has commands enabled.
	public void Condition_ActorHasCommandEnabled()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// Is actor enabled?
		NewCombatCommand command = this.Manager.Commands.FirstOrDefault(c => c.IDIssuer == actor.ID &&
			c.Phase == NewCombatManager.CombatPhase.Inactive && c.IDTargets.Count == 0);

		// Show when actor has at least one command, which is not being played.
		this.out_Condition = (command != null);
	}

	public void Condition_AIActorNotTargettable()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// If the actor is on the players side or we are not targeting any command, never hightlight the row.
		if (actor.Side == NewCombatManager.CombatSide.Player || this.GuiManager.CommandBeingAssigned == null)
		{
			this.out_Condition = false;
			return;
		}

		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingAssigned.CommandType);
		// When the assigned command does not target actors, every enemy row qualifies.
		if (NewCombatTargetSpec.IsCommandTarget(spec.Target) == false)
		{
			// Set target is not a command - always highlight.
			this.out_Condition = true;
			return;
		}

		// Get all targettable actors.
		List<NewCombatActor> targettableActors = this.Manager.GetAllSingleTargetsForCommand(this.GuiManager.CommandBeingAssigned).Select(t => 
			this.Manager.Actors.First(a => a.ID == t)).ToList();

		// Let's hightlight it if actor is not targeted with selected command.
		this.out_Condition = !targettableActors.Contains(actor);
	}

	public void Condition_ActorNotTargettable()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// If we are not targeting any command, never hightlight the row.
		if (this.GuiManager.CommandBeingAssigned == null)
		{
			this.out_Condition = false;
			return;
		}

		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingAssigned.CommandType);
		// Same as Condition_AIActorNotTargettable, but applies to actors on both sides.
		if (NewCombatTargetSpec.IsCommandTarget(spec.Target) == false)
		{
			// Set target is not a command - always highlight.
			this.out_Condition = true;
			return;
		}

		// Get all targettable actors.
		List<NewCombatActor> targettableActors = this.Manager.GetAllSingleTargetsForCommand(this.GuiManager.CommandBeingAssigned).
			Select(t => this.Manager.Actors.First(a => a.ID == t)).ToList();

		// Let's hightlight it if actor is not targeted with selected command.
		this.out_Condition = !targettableActors.Contains(actor);
	}

	public void Condition_ActorNotTarget()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// Get commands being resolved.
		List<NewCombatCommand> commandsBeingResolved = this.Manager.GetCommandsBeingResolved();

		// Loop over all of them.
		foreach (NewCombatCommand curCommand in commandsBeingResolved)
		{
			// Get the command spec.
			NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == curCommand.CommandType);
			// Only commands whose target kind is an actor count as targeting the row's actor.
			if (NewCombatTargetSpec.IsCommandTarget(spec.Target) == true && curCommand.IDTargets.Contains(actor.ID))
			{
				// Actor is a target to a command, do not highlight it.
				this.out_Condition = false;
				return;
			}
		}

		// Highlight when we have any commands being resolved.
		this.out_Condition = (commandsBeingResolved.Count > 0);
	}

	public void Condition_ActorTargettable()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// If we are not targeting any command, always do not hightlight the row.
		if (this.GuiManager.CommandBeingAssigned == null)
		{
			this.out_Condition = false;
			return;
		}

		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingAssigned.CommandType);
		// Opposite of the not-targettable conditions: when the target kind is not an actor,
		// nothing qualifies.
		if (NewCombatTargetSpec.IsCommandTarget(spec.Target) == false)
		{
			// Set target is not a command - always do not highlight.
			this.out_Condition = false;
			return;
		}

		// Get all targettable actors.
		List<NewCombatActor> targettableActors = this.Manager.GetAllSingleTargetsForCommand(this.GuiManager.CommandBeingAssigned).
			Select(t => this.Manager.Actors.First(a => a.ID == t)).ToList();

		// Only hightlight it if we are targeting it with selected command.
		this.out_Condition = targettableActors.Contains(actor);
	}

	// An actor is issuing a command. Highlight.
	public void Condition_ActorIssuingCommand()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		List<NewCombatCommand> commands = this.Manager.GetCommandsBeingResolved();

		// Check if the current actor has a command active and thus playing it.
		this.out_Condition = (commands.Count(c => c.IDIssuer == actor.ID) > 0);
	}
	
	public void Condition_ActorTargetOfCommand()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		List<NewCombatCommand> commands = this.Manager.GetCommandsBeingResolved();

		// Unlike Condition_ActorNotTarget, the target kind is not checked here, so any resolving
		// command listing this ID counts.
		this.out_Condition = (commands.Count(c => c.IDTargets.Contains(actor.ID)) > 0);
	}

	// An actor is not issuing a command. Highlight.
	public void Condition_ActorNotIssuingCommand()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		List<NewCombatCommand> commands = this.Manager.GetCommandsBeingResolved();

		// Check if the current actor has a command active and thus playing it.
		this.out_Condition = (commands.Count(c => c.IDIssuer == actor.ID) == 0);
	}
	
	public void Condition_ActorNotIssuingCommandBeingAssigned()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		if (this.GuiManager.CommandBeingAssigned == null)
		{
			// If we are not targeting any command, never hightlight the row.
			this.out_Condition = false;
			return;
		}

		this.out_Condition = (this.GuiManager.CommandBeingAssigned.IDIssuer != actor.ID);
	}

	public void Condition_PlayerActorNotIssuingCommandBeingAssigned()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// Player-side counterpart of Condition_ActorNotIssuingCommandBeingAssigned.
		if (actor.Side == NewCombatManager.CombatSide.Enemy || this.GuiManager.CommandBeingAssigned == null)
		{
			// If we are not targeting any command or if the actor is not on the players side, never hightlight
			// the row.
			this.out_Condition = false;
			return;
		}

		this.out_Condition = (this.GuiManager.CommandBeingAssigned.IDIssuer != actor.ID);
	}

	// An ai actor is not issuiung a command. Highlight.
	public void Condition_AiActorNotIssuingCommand()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		// If the actor is on the players side, never hightlight the row.
		if (actor.Side == NewCombatManager.CombatSide.Player)
		{
			this.out_Condition = false;
			return;
		}

		List<NewCombatCommand> commands = this.Manager.GetCommandsBeingResolved();

		// Check if the current actor has a command active and thus playing it.
		this.out_Condition = (commands.Count(c => c.IDIssuer == actor.ID) == 0);
	}

	// Command is being resolved. Highlight.
	public void Condition_CommandBeingResolved()
	{
		// Command conditions read in_ActorCommandIndex as a command ID. First throws when no
		// command has this ID.
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);

		this.out_Condition = (command.Phase == NewCombatManager.CombatPhase.Resolving);
	}

	// Command is being assigned. Highlight.
	public void Condition_CommandBeingAssigned()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);

		// Reference comparison with the command currently being dragged or assigned.
		this.out_Condition = (command == this.GuiManager.CommandBeingAssigned);
	}

	public void Condition_NoCommandBeingAssignedOrResolved()
	{
		this.out_Condition = (this.GuiManager.CommandBeingAssigned == null && this.Manager.GetCommandsBeingResolved().Count == 0);
	}

	// Command is not being resolved. Highlight.
	public void Condition_CommandNotBeingResolved()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);

		this.out_Condition = (command.Phase != NewCombatManager.CombatPhase.Resolving);
	}

	// An AI command is not targettable and not hovered. Highlight.
	public void Condition_AiCommandNotTargettableNotHovered()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == command.IDIssuer);

		// If the command is on the players side or if the command is hovered, never hightlight it.
		if (actor.Side == NewCombatManager.CombatSide.Player || (this.GuiManager.CommandBeingHovered == command &&
			this.GuiManager.CommandBeingAssigned == null))
		{
			this.out_Condition = false;
			return;
		}

		if (this.GuiManager.CommandBeingAssigned == null)
		{
			// If we are not targeting any command, never highlight.
			this.out_Condition = false;
			return;
		}

		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingAssigned.CommandType);
		// Command cards test IsCommandOutput, while actor cards test IsCommandTarget.
		if (NewCombatTargetSpec.IsCommandOutput(spec.Target) == false)
		{
			// Set target is not a command - always highlight.
			this.out_Condition = true;
			return;
		}

		// Get all targettable commands.
		List<NewCombatCommand> targettableCommands = this.Manager.GetAllSingleTargetsForCommand(this.GuiManager.CommandBeingAssigned).
			Select(t => this.Manager.Commands.First(a => a.ID == t)).ToList();

		// Let's hightlight it if the tested command is not targeted with selected command.
		this.out_Condition = !targettableCommands.Contains(command);
	}

	public void Condition_CommandTargettable()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);
		
		if (this.GuiManager.CommandBeingAssigned == null)
		{
			// If we are not targeting any command, always do not hihglight.
			this.out_Condition = false;
			return;
		}
		
		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingAssigned.CommandType);
		if (NewCombatTargetSpec.IsCommandOutput(spec.Target) == false)
		{
			// Set target is not a command - always do not highlight.
			this.out_Condition = false;
			return;
		}
		
		// Get all targettable commands.
		List<NewCombatCommand> targettableCommands = this.Manager.GetAllSingleTargetsForCommand(this.GuiManager.CommandBeingAssigned).
			Select(t => this.Manager.Commands.First(a => a.ID == t)).ToList();
		
		// Let's hightlight it if we are targeting it with selected command.
		this.out_Condition = targettableCommands.Contains(command);
	}
	
	public void Condition_CommandNotTargetNotHovered()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);

		// If the command is hovered, never hightlight it.
		if (this.GuiManager.CommandBeingHovered == command)
		{
			this.out_Condition = false;
			return;
		}

		// Get commands being resolved.
		List<NewCombatCommand> commandsBeingResolved = this.Manager.GetCommandsBeingResolved();

		// Loop over all of them.
		foreach (NewCombatCommand curCommand in commandsBeingResolved)
		{
			// Get the command spec.
			NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == curCommand.CommandType);
			// A command that a resolving command targets is excluded, and so is a hovered one.
			// Every other command is true, including when nothing is resolving.
			if (NewCombatTargetSpec.IsCommandOutput(spec.Target) == true && curCommand.IDTargets.Contains(command.ID))
			{
				// Command is a target to a command, do not highlight it.
				this.out_Condition = false;
				return;
			}
		}

		this.out_Condition = true;
	}

	// A command is being played. Highlight.
	public void Condition_CommandBeingPlayed()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);

		// Get all active effects.
		List<NewCombatEffect> activeEffects = this.Manager.GetEffectsBeingResolved();
		activeEffects.AddRange(this.AnimController.GetEffectsBeingAnimated());

		// Get usable command effects.
		List<NewCombatEffect> commandEffects = activeEffects.Where(e => e.Effect2 == NewCombatEffectSpec.EffectType2.AddCommand).ToList();

		// Check if the current actor has a command active and thus playing it.
		this.out_Condition = (commandEffects.Count(e => e.IDIssuer == command.IDIssuer) > 0);
	}

	// A command is not being played. Highlight.
	public void Condition_CommandNotBeingPlayed()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);
		
		// Get all active effects.
		List<NewCombatEffect> activeEffects = this.Manager.GetEffectsBeingResolved();
		activeEffects.AddRange(this.AnimController.GetEffectsBeingAnimated());
		
		// Get usable command effects.
		List<NewCombatEffect> commandEffects = activeEffects.Where(e => e.Effect2 == NewCombatEffectSpec.EffectType2.AddCommand).ToList();

		// Make sure we have commands that are being resolved.
		if (commandEffects.Count == 0)
		{
			// Do not un-highlight anything if no one is playing.
			this.out_Condition = false;
			return;
		}
		
		// Check if the current actor has a command active and thus playing it.
		this.out_Condition = (commandEffects.Count(e => e.IDIssuer == command.IDIssuer) == 0);
	}

	public void Condition_CommandEnabledAndPlayable()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);
		
		// See if the command is enabled.
		if (command.Phase != NewCombatManager.CombatPhase.Inactive || command.IDTargets.Count > 0)
		{
			this.out_Condition = false;
			return;
		}
		
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == command.IDIssuer);
		
		// See if the command is on the players side.
		if (actor.Side == NewCombatManager.CombatSide.Enemy)
		{
			this.out_Condition = false;
			return;
		}
		
		// Check that we are not in the middle of resolving a command.
		List<NewCombatCommand> commandsBeingResolved = this.Manager.GetCommandsBeingResolved();
		// While another command resolves, the other enabled commands are not playable. The
		// resolving command itself still passes this check.
		if (commandsBeingResolved.Count > 0 && !commandsBeingResolved.Contains(command))
		{
			this.out_Condition = false;
			return;
		}
		
		// Only hightlight commands that are playable.
		this.out_Condition = (this.Manager.GetAllSingleTargetsForCommandUnfiltered(command.CommandType, actor.ID).Count > 0);
	}

	public void Condition_NoCommandIsBeingResolved()
	{
		List<NewCombatCommand> commandsBeingResolved = this.Manager.GetCommandsBeingResolved();
		this.out_Condition = (commandsBeingResolved.Count == 0);
	}
	
	public void Condition_EnabledCommandNotPlayable()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);
		
		// See if the command is enabled.
		if (command.Phase != NewCombatManager.CombatPhase.Inactive || command.IDTargets.Count > 0)
		{
			this.out_Condition = false;
			return;
		}
		
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == command.IDIssuer);
		
		// See if the command is on the players side.
		if (actor.Side == NewCombatManager.CombatSide.Enemy)
		{
			this.out_Condition = false;
			return;
		}
		
		// Check that we are not in the middle of resolving a command.
		List<NewCombatCommand> commandsBeingResolved = this.Manager.GetCommandsBeingResolved();
		// This mirrors Condition_CommandEnabledAndPlayable, so the two are never both true for the
		// same card. The exceptions are the first two exits, where both are false.
		if (commandsBeingResolved.Count > 0 && !commandsBeingResolved.Contains(command))
		{
			// Highlight all other commands from being dragged over.
			this.out_Condition = true;
			return;
		}
		
		// Only hightlight commands that are not playable.
		this.out_Condition = (this.Manager.GetAllSingleTargetsForCommandUnfiltered(command.CommandType, actor.ID).Count == 0);
	}

	public void Condition_CommandIsAdjustedTargetWhileAnotherTargetIsHovered()
	{
		NewCombatCommand command = this.Manager.Commands.First(c => c.ID == this.in_ActorCommandIndex);
		
		if (this.GuiManager.CommandBeingAssigned == null || this.GuiManager.CommandBeingHovered == null)
		{
			// If we are not targeting any command or another command isn't hovered, always do not hihglight.
			this.out_Condition = false;
			return;
		}
		
		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingAssigned.CommandType);
		if (NewCombatTargetSpec.IsCommandOutput(spec.Target) == false)
		{
			// Set target is not a command - always do not highlight.
			this.out_Condition = false;
			return;
		}
		
		// Get all targettable commands.
		List<NewCombatCommand> targettableCommands = this.Manager.GetAllSingleTargetsForCommand(this.GuiManager.CommandBeingAssigned).
			Select(t => this.Manager.Commands.First(a => a.ID == t)).ToList();
		
		// Let's hightlight it if we are hovering over a command that is another target source for this one.
		if (!targettableCommands.Contains(this.GuiManager.CommandBeingHovered))
		{
			this.out_Condition = false;
			return;
		}

		// Check if target is adjusted target source for this command.
		this.out_Condition = this.Manager.GetAdjustedTargetCommands(this.GuiManager.CommandBeingAssigned, spec.Target, this.GuiManager.CommandBeingHovered).Contains(command);
	}

	public void Condition_ActorIsAdjustedTargetWhileAnotherTargetIsHovered()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		
		if (this.GuiManager.CommandBeingAssigned == null || this.GuiManager.ActorBeingHovered == null)
		{
			// If we are not targeting any command or another actor isn't hovered, always do not hihglight.
			this.out_Condition = false;
			return;
		}
		
		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingAssigned.CommandType);
		if (NewCombatTargetSpec.IsCommandTarget(spec.Target) == false)
		{
			// Set target is not an actor - always do not highlight.
			this.out_Condition = false;
			return;
		}
		
		// Get all targettable actors.
		List<NewCombatActor> targettableActors = this.Manager.GetAllSingleTargetsForCommand(this.GuiManager.CommandBeingAssigned).
			Select(t => this.Manager.Actors.First(a => a.ID == t)).ToList();
		
		// Let's hightlight it if we are hovering over an actor that is another target source for this one.
		if (!targettableActors.Contains(this.GuiManager.ActorBeingHovered))
		{
			this.out_Condition = false;
			return;
		}
		
		// Check if target is adjusted target source for this command.
		this.out_Condition = this.Manager.GetAdjustedCommandTargets(this.GuiManager.CommandBeingAssigned, spec.Target, this.GuiManager.ActorBeingHovered, false).Contains(actor);
	}

	public void Condition_ActorIsIssuerOfCommandTargetHovered()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);

		if (this.GuiManager.CommandBeingAssigned == null || this.GuiManager.CommandBeingHovered == null)
		{
			// If we are not targeting any command or another command isn't hovered, always do not hihglight.
			this.out_Condition = false;
			return;
		}

		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingAssigned.CommandType);
		// Only the issuer of the hovered command can qualify, and only when the assigned command
		// targets commands.
		if (NewCombatTargetSpec.IsCommandOutput(spec.Target) == false || this.GuiManager.CommandBeingHovered.IDIssuer != actor.ID)
		{
			// If the spec target is not a command or if the hovered command doesn't belong to the current actor,
			// always do not highlight.
			this.out_Condition = false;
			return;
		}

		// Get all targettable commands.
		List<NewCombatCommand> targettableCommands = this.Manager.GetAllSingleTargetsForCommand(this.GuiManager.CommandBeingAssigned).
			Select(t => this.Manager.Commands.First(a => a.ID == t)).ToList();

		// Let's hightlight it if we are hoving its issuer
		this.out_Condition = targettableCommands.Contains(this.GuiManager.CommandBeingHovered);
	}

	public void Condition_ActorIsTargetOfAIOffensiveCommandHovered()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		
		// Applies only to top-level actors while hovering without assigning. Children are covered
		// through their parent's row.
		if (this.GuiManager.CommandBeingHovered == null || actor.IDParentActor != -1 || this.GuiManager.CommandBeingAssigned != null)
		{
			// If we are not hovering over a command, the actor has a parent or we are assigning a command, always do not hihglight.
			this.out_Condition = false;
			return;
		}
		
		// Get current actor and children.
		List<int> actorAndChildren = this.CombatUtils.GetActorAndChildren(actor.ID).Select(a => a.ID).ToList();
		
		// Get the command issuer.
		NewCombatActor issuer = this.Manager.Actors.First(a => a.ID == this.GuiManager.CommandBeingHovered.IDIssuer);
		
		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingHovered.CommandType);
		
		// See if we are hovering over an offensive command owned by an opponent that targets the current actor / party member.
		this.out_Condition = (NewCombatTargetSpec.IsCommandTarget(spec.Target) == true && this.GuiManager.CommandBeingHovered.IDTargets.Count(
			t => actorAndChildren.Contains(t)) > 0 && issuer.Side == NewCombatManager.CombatSide.Enemy);
	}

	public void Condition_ActorIsIssuerOfAICommandHovered()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		
		if (this.GuiManager.CommandBeingHovered == null || this.GuiManager.CommandBeingHovered.IDIssuer != actor.ID || this.GuiManager.CommandBeingAssigned != null)
		{
			// If we are not hovering over an actor's command or we are assigning a command, always do not hihglight.
			this.out_Condition = false;
			return;
		}
		
		// Get the current command type spec.
		NewCombatCommandSpec spec = this.Specs.CommandSpecs.First(c => c.Command == this.GuiManager.CommandBeingHovered.CommandType);
		
		// See if we are hovering over a command target which is owned by an opponent.
		this.out_Condition = (NewCombatTargetSpec.IsCommandTarget(spec.Target) == true && actor.Side == NewCombatManager.CombatSide.Enemy);
	}

	// An AI actor is playing a command card.
	public void Condition_ActorIssuerOfAIPlayingCard()
	{
		NewCombatActor actor = this.Manager.Actors.First(a => a.ID == this.in_ActorCommandIndex);
		
		if (actor.Side == NewCombatManager.CombatSide.Player)
		{
			this.out_Condition = false;
			return;
		}
		
		// Get all active effects.
		List<NewCombatEffect> activeEffects = this.Manager.GetEffectsBeingResolved();
		activeEffects.AddRange(this.AnimController.GetEffectsBeingAnimated());
		
		// Make sure there is at least one command effect issued by the actor.
		this.out_Condition = (activeEffects.Count(e => e.Effect2 == NewCombatEffectSpec.EffectType2.AddCommand && e.IDIssuer == actor.ID) > 0);
	}
	#endregion
}
