/*
 * Refreshes the combat screen's components: the random-condition, victory-condition and round
 * labels, the command cards and their effect slots, and the actor layout slots. Each Update method
 * receives one GUI component and reads the current state from CombatManager, CombatSpecs,
 * CombatUtils and the CombatGUISingleton configuration. It then pushes text, materials, shader
 * bool or colour properties, tooltips or active state into that component. The command methods
 * share GetCommandFromGUIComponent, which returns the command plus a tooltip-mode flag; in tooltip
 * mode a card is drawn for ActorBeingHovered instead of being placed in its slot. A card counts as
 * face-up or face-down according to whether it is in CombatManager.Commands and whether it has
 * been revealed, and the face and back components take opposite sides of that test.
 */
using UnityEngine;

using System.Linq;
using System.Collections.Generic;
using System.Text;
using Smooth.Slinq;
using Smooth.Delegates;

public partial class Combat2GUIManager : GUIManager
{
	/// <summary>
	/// The pot is found by matching CombatManager.ConditionPot, so CombatSpecs.ConditionPots is
	/// expected to hold a matching entry. Whenever the result is anything other than Going,
	/// including Deployment, only the pot name is shown. While Going, RandomConditionText receives
	/// the pot name as argument 0 and the name of the current random condition's spec as argument
	/// 1.
	/// </summary>
	private	void			UpdateRandomConditionName(CombatTextGUIComponent guiComp)
	{
		NewCombatConditionPot condPot = this.CombatSpecs.ConditionPots.Slinq().First(delegate(NewCombatConditionPot c) { return c.Pot == this.CombatManager.ConditionPot; });
		
		if (this.CombatManager.Result != NewCombatManager.CombatResult.Going)
		{
			guiComp.Change(condPot.Name);
		}
		else
		{		
			NewCombatConditionSpec condSpec = this.CombatSpecs.ConditionSpecs.Slinq().First(delegate(NewCombatConditionSpec c) { return c.Condition == this.CombatManager.RandomCondition; });
			guiComp.Change(string.Format(Singleton<CombatGUISingleton>.Instance.RandomConditionText, condPot.Name, condSpec.Name));
		}
	}
	
	/// <summary>
	/// Follows the same result test as UpdateRandomConditionName. The text is blanked unless the
	/// result is Going; otherwise it comes from the spec whose Condition equals
	/// CombatManager.RandomCondition.
	/// </summary>
	private	void			UpdateRandomConditionDescription(CombatTextGUIComponent guiComp)
	{
		if (this.CombatManager.Result != NewCombatManager.CombatResult.Going)
		{
			guiComp.Change(string.Empty);
		}
		else
		{		
			NewCombatConditionSpec condSpec = this.CombatSpecs.ConditionSpecs.Slinq().First(delegate(NewCombatConditionSpec c) { return c.Condition == this.CombatManager.RandomCondition; });
			guiComp.Change(condSpec.Description);
		}
	}
	
	/// <summary>
	/// The outcome spec is chosen by matching CombatManager.Victory. Its Description is a format
	/// string whose argument 0 is the value CombatUtils.GetOutcomeParameter returns for that spec's
	/// ParamType.
	/// </summary>
	private	void			UpdateVictoryConditionDescription(CombatTextGUIComponent guiComp)
	{
		NewCombatOutcomeSpec outcomeSpec = this.CombatSpecs.OutcomeSpecs.Slinq().First(delegate(NewCombatOutcomeSpec c) { return c.Victory == this.CombatManager.Victory; });
		guiComp.Change(string.Format(outcomeSpec.Description, this.CombatUtils.GetOutcomeParameter(outcomeSpec.ParamType)));
	}
	
	/// <summary>
	/// During Deployment a fixed label replaces the round counter. In every other result state
	/// RoundNumberText is formatted with CombatManager.Turn; for example, Turn 3 supplies "3".
	/// </summary>
	private	void			UpdateRoundDescription(CombatTextGUIComponent guiComp)
	{
		if (this.CombatManager.Result == NewCombatManager.CombatResult.Deployment)
		{
			guiComp.Change(Singleton<CombatGUISingleton>.Instance.DeploymentText);
		}
		else
		{
			guiComp.Change(string.Format(Singleton<CombatGUISingleton>.Instance.RoundNumberText, this.CombatManager.Turn.ToString()));
		}
	}
	
	/// <summary>
	/// Decides whether a command card is drawn highlighted, finding the issuer by matching
	/// command.IDIssuer against actor IDs. A CantClickOnCommandsExcept of -2 means no restriction;
	/// otherwise a card whose issuer's IDRef equals that value returns false at once. Past that
	/// check, a card with Highlighting None is always highlighted, a HighlightOnHover card only
	/// while its sprite's UIIndex equals CommandHighlight, and a Shaded card never.
	/// </summary>
	private	bool			IsCommandHighlight(NewCombatCommand command)
	{
		NewCombatActor		actor			= this.CombatManager.Actors.Slinq().First(delegate (NewCombatActor a) { return a.ID == command.IDIssuer; } );
		if (this.CantClickOnCommandsExcept != -2 && actor.IDRef == this.CantClickOnCommandsExcept)	{ return false; }
		
		NewCombatGUIHighlightManager.Highlighting	highlighting	= this.HighlightManager.GetHighlightingForCard(command.ID, -1, NewCombatGUIHighlightManager.CardType.Command);
		CombatSpriteGUIComponent	cardComp		= GetCommandGameObjectFromCommand(command).GetComponent<CombatSpriteGUIComponent>();
		
		return	highlighting == NewCombatGUIHighlightManager.Highlighting.None ||
		       (highlighting == NewCombatGUIHighlightManager.Highlighting.HighlightOnHover && cardComp.UIIndex == this.CommandHighlight);
	}
	
	/// <summary>
	/// True only for Highlighting.Shaded. It queries the same arguments as IsCommandHighlight,
	/// which returns false for Shaded, so a shaded card is not highlighted.
	/// </summary>
	private	bool			IsCommandShaded(NewCombatCommand command)
	{
		NewCombatGUIHighlightManager.Highlighting	highlighting	= this.HighlightManager.GetHighlightingForCard(command.ID, -1, NewCombatGUIHighlightManager.CardType.Command);
		
		return	highlighting == NewCombatGUIHighlightManager.Highlighting.Shaded;
	}
	
	/// <summary>
	/// Draws the face of a command card and builds its hover tooltip. A component with no command
	/// is deactivated and its tooltip cleared, so stale text does not survive. The same happens to
	/// a component that is not the tooltip card while the panel is hidden.
	/// </summary>
	private	void			UpdateCommandBackground(CombatSpriteGUIComponent guiComp)
	{
		bool				tooltipMode;
		NewCombatCommand	command			= GetCommandFromGUIComponent(guiComp, out tooltipMode);
		
		if (command == null || (!IsShown() && guiComp.UIIndex != this.CommandTooltipGUIIndex))
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		Transform			rightParent		= GetCommandParentTransformFromGUIComponent(guiComp);
		
		// Only slot cards are reparented, given a z-order group from GetCommandZOrder and reset to
		// zero local position. The tooltip card keeps its own placement.
		if (rightParent != null && !tooltipMode)
		{
			guiComp.transform.parent	= rightParent;
		}
		
		if (!tooltipMode)
		{
			int					order		= GetCommandZOrder(guiComp);
			
			guiComp.GetComponent<ZOrderController>().SetOrderGroup(order);
			guiComp.transform.localPosition	= Vector3.zero;
		}
		
		// The panel material depends only on the command type, looked up in CommandsElements by
		// Command2.
		CommandGUIElements	cardElements	= Singleton<CombatGUISingleton>.Instance.CommandsElements.Slinq().First(delegate (CommandGUIElements c) { return c.Command2 == command.CommandType; } );
		Material			material		= cardElements.PanelMaterial;
		Renderer			renderer		= guiComp.UISpriteObject.GetComponent<Renderer>();
		renderer.material			= material;
		
		// A card is treated as face-up when it is drawn as a tooltip, when it is not in
		// CombatManager.Commands, or when the manager reports it revealed.
		bool				isCardVisible	= tooltipMode || !this.CombatManager.Commands.Contains(command) || this.CombatManager.IsCommandCardRevealed(command);
		// Tooltip cards take their tint and legendary state from the hovered actor; slot cards
		// take them from the command's issuer.
		NewCombatActor		actor			= tooltipMode ? this.ActorBeingHovered : this.CombatManager.Actors.Slinq().First(delegate (NewCombatActor a) { return a.ID == command.IDIssuer; } );
		int					issuerIndex		= this.CombatUtils.GetActorCardIndex(actor);
		// Only enemy cards get a colour parameter, picked from CardInfo by the issuer's card
		// index. For player cards the name is empty, so the loop below turns every colour flag
		// off. For an enemy, exactly the named flag is turned on and all others off.
		string				colorPropName	= actor.Side == NewCombatManager.CombatSide.Enemy ? this.CardInfo.Slinq().First(delegate(ActorCardInfo c) { return c.CardIndex == issuerIndex; } ).ColorParamName : string.Empty;
		
		foreach(string s in AllColorParamNames)
		{
			guiComp.ChangeBoolProperty(s, colorPropName == s);
		}
		
		// While a click restriction is active, cards of any actor other than the excepted one are
		// not highlighted.
		bool				highlightCard	= this.CantClickOnCommandsExcept != -2 && actor.IDRef != this.CantClickOnCommandsExcept;
		bool				isHighlight		= !tooltipMode && !highlightCard && this.IsCommandHighlight(command);
		guiComp.ChangeBoolProperty("_isHighlight", isHighlight);
		// Tooltip cards are never highlighted or faded.
		guiComp.ChangeBoolProperty("_isFaded", !tooltipMode && this.IsCommandShaded(command));
		
		guiComp.gameObject.SetActive(true);
		// Only the sprite renderer follows the face-up state. The object itself stays active
		// whether the card is face-up or face-down.
		guiComp.UISpriteObject.GetComponent<SpriteRenderer>().enabled = isCardVisible;
		
		// The legendary flag needs both the SeaCreature category and an actor level of at least 4,
		// so a level 3 sea creature stays ordinary. UpdateCommandBack applies the same test, and
		// the two must stay in step.
		bool				isLegendary		= this.CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.SeaCreature) && actor.Level >= 4;
		guiComp.ChangeBoolProperty("_isLegendary", isLegendary);
		
		// Tooltip cards stop here, so their tooltip text is not rewritten by this method.
		if (tooltipMode)
		{
			return;
		}
		
		NewCombatCommandSpec	commandSpec		= this.CombatSpecs.CommandSpecs.Slinq().First(delegate(NewCombatCommandSpec s) { return s.Command == command.CommandType; } );
		StringBuilder			builder			= new StringBuilder(400);
		
		// Tooltip text is built only during Deployment or Going. In any other result state the
		// builder stays empty, and the card's tooltip is set to an empty string below.
		if (this.CombatManager.Result == NewCombatManager.CombatResult.Deployment || this.CombatManager.Result == NewCombatManager.CombatResult.Going)
		{
			// Face-down cards skip the name and effect lines, so their contents are not disclosed
			// in the tooltip.
			if (isCardVisible)
			{
				builder.AppendLine(GetFilledTooltip(this.tp_COMBATCOMMAND_00, commandSpec.Name.ToBold()));
				builder.AppendLine(GetTooltip(this.tp_COMBATCOMMAND_07));
				
				CommandGUIElements	commandElements	= Singleton<CombatGUISingleton>.Instance.CommandsElements.Slinq().First(delegate (CommandGUIElements c) { return c.Command2 == command.CommandType; } );
				
				// Each effect slot adds one line starting with "* ". For damage and heal slots,
				// the spec effect used is the first of the command's effects whose Effect appears
				// in the matching CommandEffectValueStrings entry. Parameters[0] is cast to the
				// damage or heal type, Parameters[1] is passed as the amount, and the target
				// argument is null.
				for(int i = 0; i < commandElements.EffectElements.Length; i++)
				{
					CommandEffectGUIElements		effectElements	= commandElements.EffectElements[i];
					
					builder.Append("* ");
					
					switch (effectElements.ValueType)
					{
						case CommandEffectValueString.CommandEffectValueType.None:
						{
							builder.AppendLine(GetTooltip(effectElements.Tooltip));
						}
						break;
						
						case CommandEffectValueString.CommandEffectValueType.Damage:
						{
							CommandEffectValueString	dmgString		= Singleton<CombatGUISingleton>.Instance.CommandEffectValueStrings.Slinq().First(delegate(CommandEffectValueString e) { return e.ValueType == CommandEffectValueString.CommandEffectValueType.Damage; } );
							NewCombatEffect						damageEffect	= new NewCombatEffect(command, commandSpec.Effects.Slinq().First(delegate(NewCombatEffectWithTarget e) { return dmgString.Effects.Slinq().Contains(e.Effect); } ));
							
							int									dmgAmt			= this.CombatManager.GetModifiedDamageAmount(damageEffect, null, (NewCombatEffectSpec.DamageType)damageEffect.Parameters[0], damageEffect.Parameters[1]);
							builder.AppendLine(GetFilledTooltip(effectElements.Tooltip, dmgAmt.ToString()));
						}
						break;
						
						case CommandEffectValueString.CommandEffectValueType.Heal:
						{
							CommandEffectValueString	healString		= Singleton<CombatGUISingleton>.Instance.CommandEffectValueStrings.Slinq().First(delegate(CommandEffectValueString e) { return e.ValueType == CommandEffectValueString.CommandEffectValueType.Heal; } );
							NewCombatEffect						healEffect		= new NewCombatEffect(command, commandSpec.Effects.Slinq().First(delegate(NewCombatEffectWithTarget e) { return healString.Effects.Slinq().Contains(e.Effect); } ));
							
							int									healAmt			= this.CombatManager.GetModifiedHealAmount(healEffect, null, (NewCombatEffectSpec.HealType)healEffect.Parameters[0], healEffect.Parameters[1]);
							builder.AppendLine(GetFilledTooltip(effectElements.Tooltip, healAmt.ToString()));
						}
						break;
					}
				}
				
				builder.TrimEnd();
			}
			
			// While another command is being assigned, this card's tooltip describes how it
			// relates to that assignment.
			if (this.CommandBeingAssigned != null)
			{
				NewCombatCommandSpec	targetingCommandSpec	= this.CombatSpecs.CommandSpecs.Slinq().First(delegate(NewCombatCommandSpec s) { return s.Command == this.CommandBeingAssigned.CommandType; } );
		
				// Three conditions must all hold: the assigning command's target spec is a command
				// output, this card's ID is among its single targets, and the pointer is over this
				// card. The separator is added only when face text precedes it.
				if (NewCombatTargetSpec.IsCommandOutput(targetingCommandSpec.Target) && this.CombatManager.GetAllSingleTargetsForCommand(this.CommandBeingAssigned).Contains(command.ID) && this.CommandHighlight == guiComp.UIIndex)
				{
					if (isCardVisible)
					{
						builder.Append("\n----\n");
					}
					
					builder.AppendLine(GetFilledTooltip(this.tp_COMBATCOMMAND_04, targetingCommandSpec.Name));
					builder.Append(GetTooltip(this.tp_COMBATACTOR_06));
				}
				else if (this.CombatUtils.IsCommandAssignable(command) && command != this.CommandBeingAssigned)
				{
					// Any other assignable card, apart from the one being assigned, gets a
					// separator and a single hint instead.
					builder.Append("\n----\n");
					builder.Append(GetTooltip(this.tp_COMBATCOMMAND_05));
				}
			}
			else if (command.Phase == NewCombatManager.CombatPhase.Inactive && command.IDTargets.Count == 0 && actor.Side == NewCombatManager.CombatSide.Player)
			{
				// With no assignment running, an inactive player command with no targets gets a
				// hint. Which hint depends on whether its type has any single targets for its
				// issuer before filtering.
				builder.Append("\n----\n");
				
				if (this.CombatManager.GetAllSingleTargetsForCommandUnfiltered(command.CommandType,
				                                                               actor.ID).Count > 0)
				{
					builder.Append(GetTooltip(this.tp_COMBATCOMMAND_02));
				}
				else
				{
					builder.Append(GetTooltip(this.tp_COMBATCOMMAND_03));
				}
			}
		}
		
		// The tooltip is written even when the builder is empty, which clears any earlier text.
		guiComp.SetTooltipText(builder.TrimEnd().ToString());
	}
	
	/// <summary>
	/// The overlay never appears in tooltip mode. It is hidden while the card is highlighted or is
	/// the command being assigned. Enemy overlays all follow the single BlinkEnemyCommands flag.
	/// Player overlays show only for the actor whose IDRef equals BlinkCommand, and a BlinkCommand
	/// of -2 turns them all off.
	/// </summary>
	private	void			UpdateCommandOverlay(CombatSpriteGUIComponent guiComp)
	{
		bool				tooltipMode;
		NewCombatCommand	command			= GetCommandFromGUIComponent(guiComp, out tooltipMode);
		
		if (command == null || tooltipMode)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		
		NewCombatActor		actor			= this.CombatManager.Actors.Slinq().First(delegate (NewCombatActor a) { return a.ID == command.IDIssuer; } );
		
		bool				highlightCard	= this.CantClickOnCommandsExcept != -2 && actor.IDRef != this.CantClickOnCommandsExcept;
		bool				isHighlight		= !highlightCard && this.IsCommandHighlight(command);
		
		if (actor.Side == NewCombatManager.CombatSide.Enemy)
		{
			guiComp.gameObject.SetActive(!isHighlight && this.CommandBeingAssigned != command && this.BlinkEnemyCommands);
		}
		else
		{
			guiComp.gameObject.SetActive(!isHighlight && this.CommandBeingAssigned != command && this.BlinkCommand != -2 && this.BlinkCommand == actor.IDRef);
		}
	}
	
	/// <summary>
	/// Draws the back of a card, which is active exactly when the face is hidden. Legendary issuers
	/// use LegendaryCommandCardBackColor; every other issuer needs a CardInfo entry for its card
	/// index to supply the colour.
	/// </summary>
	private	void			UpdateCommandBack(CombatSpriteGUIComponent guiComp)
	{
		bool				tooltipMode;
		NewCombatCommand	command			= GetCommandFromGUIComponent(guiComp, out tooltipMode);
		
		if (command == null || tooltipMode)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		
		bool				isCardVisible	= !this.CombatManager.Commands.Contains(command) || this.CombatManager.IsCommandCardRevealed(command);
		NewCombatActor		actor			= this.CombatManager.Actors.Slinq().First(delegate (NewCombatActor a) { return a.ID == command.IDIssuer; } );
		int					issuerIndex		= this.CombatUtils.GetActorCardIndex(actor);
		bool				isLegendary		= this.CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.SeaCreature) && actor.Level >= 4;
		
		if (isLegendary)
		{
			guiComp.ChangeColorProperty("_CardColor", this.LegendaryCommandCardBackColor);
		}
		else
		{
			Color			color			= this.CardInfo.Slinq().First(delegate(ActorCardInfo c) { return c.CardIndex == issuerIndex; } ).Color;
			
			guiComp.ChangeColorProperty("_CardColor", color);
		}
		
		guiComp.gameObject.SetActive(!isCardVisible);
		
		bool				isHighlight		= this.IsCommandHighlight(command);
		guiComp.ChangeBoolProperty("_isHighlight", isHighlight);
		guiComp.ChangeBoolProperty("_isFaded", this.IsCommandShaded(command));
		
		// The hidden-card tooltip is set on the card component returned by
		// GetCommandComponentFromComponent. This happens only when no assignment is running and
		// the result is Deployment or Going; otherwise that tooltip is left untouched here.
		CombatSpriteGUIComponent	cardComp		= GetCommandComponentFromComponent(guiComp);
		if (!isCardVisible && CommandBeingAssigned == null)
		{
			if (this.CombatManager.Result == NewCombatManager.CombatResult.Deployment || this.CombatManager.Result == NewCombatManager.CombatResult.Going)
				cardComp.SetTooltipText(GetTooltip(this.tp_COMBATCOMMAND_06));
		}
	}
	
	/// <summary>
	/// The name is cleared for a missing command or a face-down card. Tooltip cards always count as
	/// face-up.
	/// </summary>
	private	void			UpdateCommandName(CombatTextGUIComponent guiComp)
	{
		bool				tooltipMode;
		NewCombatCommand	command			= GetCommandFromGUIComponent(guiComp, out tooltipMode);
		
		bool				isCardVisible	= tooltipMode || !this.CombatManager.Commands.Contains(command) || this.CombatManager.IsCommandCardRevealed(command);
		
		if (command == null || !isCardVisible)
		{
			guiComp.Change(string.Empty);
			return;
		}		
	
		NewCombatCommandSpec	cardSpec	= this.CombatSpecs.CommandSpecs.Slinq().First (delegate (NewCombatCommandSpec c) { return c.Command == command.CommandType; } );
		
		guiComp.Change(cardSpec.Name);
	}
	
	/// <summary>
	/// Uses the same visibility rule as UpdateCommandName, but shows the spec's description instead
	/// of its name.
	/// </summary>
	private	void			UpdateCommandDescription(CombatTextGUIComponent guiComp)
	{
		bool				tooltipMode;
		NewCombatCommand	command			= GetCommandFromGUIComponent(guiComp, out tooltipMode);
		
		bool				isCardVisible	= tooltipMode || !this.CombatManager.Commands.Contains(command) || this.CombatManager.IsCommandCardRevealed(command);
		
		if (command == null || !isCardVisible)
		{
			guiComp.Change(string.Empty);
			return;
		}		
	
		NewCombatCommandSpec	cardSpec	= this.CombatSpecs.CommandSpecs.Slinq().First (delegate (NewCombatCommandSpec c) { return c.Command == command.CommandType; } );
		
		guiComp.Change(cardSpec.Description);
	}
	
	/// <summary>
	/// Each noise sprite stands for one effect slot, chosen by its UIIndex. For a command with two
	/// effect elements, slots 0 and 1 are shown and slot 2 or higher is deactivated. A shown slot
	/// is moved under its effect parent and zeroed in position, then given its noise material.
	/// </summary>
	private	void			UpdateCommandEffectNoise(CombatSpriteGUIComponent guiComp)
	{
		bool				tooltipMode;
		NewCombatCommand	command			= GetCommandFromGUIComponent(guiComp, out tooltipMode);
		
		if (command == null)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}		
	
		bool				isCardVisible	= tooltipMode || !this.CombatManager.Commands.Contains(command) || this.CombatManager.IsCommandCardRevealed(command);
		
		if (!isCardVisible)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}		
		
		CommandGUIElements	commandElements	= Singleton<CombatGUISingleton>.Instance.CommandsElements.Slinq().First(delegate (CommandGUIElements c) { return c.Command2 == command.CommandType; } );
		
		if (guiComp.UIIndex >= commandElements.EffectElements.Length)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		
		guiComp.gameObject.SetActive(true);
		guiComp.transform.parent				= GetCommandEffectParentTransformFromGUIComponent(guiComp);
		guiComp.transform.localPosition			= Vector3.zero;
		
		CommandEffectGUIElements				effectElements	= commandElements.EffectElements[guiComp.UIIndex];
		
		guiComp.UISpriteObject.GetComponent<Renderer>().material	= effectElements.NoiseMaterial;
	}
	
	/// <summary>
	/// Follows the same slot rule as the noise sprite, but clears the sprite instead of
	/// deactivating the object. Off-sea combat uses OptionalIconDeck when one is set; otherwise the
	/// standard Icon is used. The scale always comes from IconScale.
	/// </summary>
	private	void			UpdateCommandEffectIcon(CombatSpriteGUIComponent guiComp)
	{
		bool				tooltipMode;
		NewCombatCommand	command			= GetCommandFromGUIComponent(guiComp, out tooltipMode);
		
		if (command == null)
		{
			guiComp.Change((Sprite)null);
			return;
		}		
	
		bool				isCardVisible	= tooltipMode || !this.CombatManager.Commands.Contains(command) || this.CombatManager.IsCommandCardRevealed(command);
		
		if (!isCardVisible)
		{
			guiComp.Change((Sprite)null);
			return;
		}	
		
		CommandGUIElements	commandElements	= Singleton<CombatGUISingleton>.Instance.CommandsElements.Slinq().First(delegate (CommandGUIElements c) { return c.Command2 == command.CommandType; } );
		
		if (guiComp.UIIndex >= commandElements.EffectElements.Length)
		{
			guiComp.Change((Sprite)null);
			return;
		}
		
		CommandEffectGUIElements				effectElements	= commandElements.EffectElements[guiComp.UIIndex];
		
		if (!this.CombatUtils.IsCombatOnSea() && effectElements.OptionalIconDeck != null)
		{
			guiComp.Change(effectElements.OptionalIconDeck);
		}
		else
		{
			guiComp.Change(effectElements.Icon);
		}
		
		guiComp.UISpriteObject.transform.localScale = effectElements.IconScale;
	}
	
	/// <summary>
	/// Shows one effect slot's number using the same effect lookup and modifier calls as the
	/// tooltip in UpdateCommandBackground. The amount is formatted through the slot's
	/// StringPattern; for example, a damage of 5 becomes string.Format(pattern, "5"). Slots of type
	/// None show nothing.
	/// </summary>
	private	void			UpdateCommandEffectValue(CombatTextGUIComponent guiComp)
	{
		bool				tooltipMode;
		NewCombatCommand	command			= GetCommandFromGUIComponent(guiComp, out tooltipMode);
		
		if (command == null)
		{
			guiComp.Change(string.Empty);
			return;
		}	
	
		bool				isCardVisible	= !this.CombatManager.Commands.Contains(command) || this.CombatManager.IsCommandCardRevealed(command);
		
		if (!isCardVisible)
		{
			guiComp.Change(string.Empty);
			return;
		}	
		
		CommandGUIElements	commandElements	= Singleton<CombatGUISingleton>.Instance.CommandsElements.Slinq().First(delegate (CommandGUIElements c) { return c.Command2 == command.CommandType; } );
		
		if (guiComp.UIIndex >= commandElements.EffectElements.Length)
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		CommandEffectGUIElements				effectElements	= commandElements.EffectElements[guiComp.UIIndex];
		NewCombatCommandSpec	commandSpec		= this.CombatSpecs.CommandSpecs.Slinq().First(delegate(NewCombatCommandSpec c) { return c.Command == command.CommandType; } );
		
		// In tooltip mode with ActorHighlight at -1, the hovered actor is added to
		// CombatManager.Actors for the amount calculation and removed after the switch. Both
		// conditions must stay identical so the list ends as it started.
		if (tooltipMode && ActorHighlight == -1)
		{
			this.CombatManager.Actors.Add(this.ActorBeingHovered);
		}
		
		switch (effectElements.ValueType)
		{
			case CommandEffectValueString.CommandEffectValueType.None:
			{
				guiComp.Change(string.Empty);
			}
			break;
			
			case CommandEffectValueString.CommandEffectValueType.Damage:
			{
				CommandEffectValueString	dmgString		= Singleton<CombatGUISingleton>.Instance.CommandEffectValueStrings.Slinq().First(delegate(CommandEffectValueString e) { return e.ValueType == CommandEffectValueString.CommandEffectValueType.Damage; } );
				NewCombatEffect						damageEffect	= new NewCombatEffect(command, commandSpec.Effects.Slinq().First(delegate(NewCombatEffectWithTarget e) { return dmgString.Effects.Slinq().Contains(e.Effect); } ));
				
				int									dmgAmt			= this.CombatManager.GetModifiedDamageAmount(damageEffect, null, (NewCombatEffectSpec.DamageType)damageEffect.Parameters[0], damageEffect.Parameters[1]);
				guiComp.Change(string.Format(dmgString.StringPattern, dmgAmt.ToString()));
			}
			break;
			
			case CommandEffectValueString.CommandEffectValueType.Heal:
			{
				CommandEffectValueString	healString		= Singleton<CombatGUISingleton>.Instance.CommandEffectValueStrings.Slinq().First(delegate(CommandEffectValueString e) { return e.ValueType == CommandEffectValueString.CommandEffectValueType.Heal; } );
				NewCombatEffect						healEffect		= new NewCombatEffect(command, commandSpec.Effects.Slinq().First(delegate(NewCombatEffectWithTarget e) { return healString.Effects.Slinq().Contains(e.Effect); } ));
				
				int									healAmt			= this.CombatManager.GetModifiedHealAmount(healEffect, null, (NewCombatEffectSpec.HealType)healEffect.Parameters[0], healEffect.Parameters[1]);
				guiComp.Change(string.Format(healString.StringPattern, healAmt.ToString()));
			}
			break;
		}
		
		if (tooltipMode && ActorHighlight == -1)
		{
			this.CombatManager.Actors.Remove(this.ActorBeingHovered);
		}
	}
	
	/// <summary>
	/// Follows the same rules as IsCommandHighlight, except the hover test compares actor.ID with
	/// ActorHighlight and no click restriction applies.
	/// </summary>
	private	bool						IsActorHighlight(NewCombatActor actor)
	{
		NewCombatGUIHighlightManager.Highlighting	highlighting	= this.HighlightManager.GetHighlightingForCard(actor.ID, -1, NewCombatGUIHighlightManager.CardType.Actor);
		
		return	highlighting == NewCombatGUIHighlightManager.Highlighting.None ||
		       (highlighting == NewCombatGUIHighlightManager.Highlighting.HighlightOnHover && actor.ID == this.ActorHighlight);
	}
	
	/// <summary>
	/// Counterpart of IsCommandShaded for actor cards; true only for Highlighting.Shaded.
	/// </summary>
	private	bool						IsActorShaded(NewCombatActor actor)
	{
		NewCombatGUIHighlightManager.Highlighting	highlighting	= this.HighlightManager.GetHighlightingForCard(actor.ID, -1, NewCombatGUIHighlightManager.CardType.Actor);
		
		return	highlighting == NewCombatGUIHighlightManager.Highlighting.Shaded;
	}
	
	/// <summary>
	/// Actor layout slots come in groups of three. UIIndex 0 to 2 maps to side 0 and any higher
	/// index to side 1, while UIIndex % 3 + 1 is the card count the slot's layout serves. UIIndex
	/// 4, for example, gives side 1 and count 2, so it is active during Deployment or when side 1
	/// has exactly two actor cards.
	/// </summary>
	private	void			UpdateActorTransformParent(CombatSpriteGUIComponent guiComp)
	{
		NewCombatManager.CombatSide		side		= (NewCombatManager.CombatSide)(guiComp.UIIndex / 3 == 0 ? 0 : 1);
		int								index		= (guiComp.UIIndex % 3) + 1;
		int								cards		= this.CombatUtils.GetActorCards(side).Count;
		
		guiComp.gameObject.SetActive(this.CombatManager.Result == NewCombatManager.CombatResult.Deployment || cards == index);
	}
}
