/*
 * Routes clicks and double-clicks on combat GUI components to handlers that edit deployment,
 * select commands and pick their targets, then drives the combat manager's effect queue and phase
 * changes. Most handlers check gating flags and the current round or result. They then change
 * selection state such as ActorSelected, ParentActorSelected, DeployActorSelected or
 * CommandBeingAssigned, queue effects, and mark components dirty so the GUI redraws.
 * ResolveNextEffects is the hub: it ends finished effects, starts the next batch, and stops when
 * an effect needs player input, recorded in CurrentSpecialCase. Continue and the dice-side click
 * resume it once the game can go on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Smooth.Delegates;
using Smooth.Slinq;

public partial class Combat2GUIManager : GUIManager
{
    /// <summary>
    /// Dispatches a single click by component type, returning the handler's result. While any
    /// animation is busy every click is refused. Otherwise AnimationController sees the click
    /// before dispatch, even if the handler then rejects it. Types with no case here return false.
    /// </summary>
    public bool OnClick(CombatButtonGUIComponent guiComp)
    {
        if (this.IsAnimationBusy())
        {
            return false;
        }
        else
        {
            this.AnimationController.OnClick(guiComp);

            switch (guiComp.GUIType)
            {
                case CombatGUIType.CommandButton:
                    return this.OnCommandClick(guiComp);
                case CombatGUIType.ActorDiceSideButton:
                    return this.OnActorDiceSideClick(guiComp);
                case CombatGUIType.ActorDiceButton:
                    return this.OnActorDiceClick(guiComp);
                case CombatGUIType.ContinueButton:
                    return this.OnContinueClick(guiComp);
                case CombatGUIType.MenuButton:
                    return this.OnMenuClick(guiComp);
                case CombatGUIType.RetreatButton:
                    return this.OnRetreatClick(guiComp);
                case CombatGUIType.ActorButton:
                    return this.OnActorClick(guiComp);
                case CombatGUIType.DeployActorButton:
                    return this.OnDeployActorClick(guiComp);
                case CombatGUIType.AssignButton:
                    return this.OnAssignClick(guiComp);
                case CombatGUIType.UnassignButton:
                    return this.OnUnassignClick(guiComp);
                case CombatGUIType.AutoAssignButton:
                    return this.OnAutoAssignClick(guiComp);
                case CombatGUIType.ClearButton:
                    return this.OnClearClick(guiComp);
                case CombatGUIType.EndPopupCloseButton:
                    return this.OnEndPopupCloseClick(guiComp);
                case CombatGUIType.DeckActorSlotButton:
                    return this.OnDeckActorSlotClick(guiComp);
                case CombatGUIType.HelpButton:
                    return this.OnHelpClick(guiComp);
                case CombatGUIType.LastUsedButton:
                    return this.OnLastUsedClick(guiComp);
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Only actor and deploy-actor buttons react to double-clicks, and like OnClick they are
    /// ignored while animations run.
    /// </summary>
    public bool OnDoubleClick(CombatButtonGUIComponent guiComp)
    {
        if (this.IsAnimationBusy())
        {
            return false;
        }
        else
        {
            switch (guiComp.GUIType)
            {
                case CombatGUIType.ActorButton:
                    return this.OnActorDoubleClick(guiComp);
                case CombatGUIType.DeployActorButton:
                    return this.OnDeployActorDoubleClick(guiComp);
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Fixes the arrow between a chosen target and the command being assigned. The start is looked
    /// up through the command's index in CombatManager.Commands, so CommandBeingAssigned must be
    /// set before this is called.
    /// </summary>
    private void AttachArrowToTarget(GUIComponent guiComp)
    {
        this.Arrow.gameObject.SetActive(true);
        this.Arrow.AttachPointToMouse = false;
        this.Arrow.SetArrowEnd(guiComp.transform.position);
        int iD = this.CombatManager.Commands.IndexOf(this.CommandBeingAssigned);
        this.Arrow.SetArrowStart(this.GetGUIComponentByIDandIndex(9, iD).component.transform.position);
    }

    /// <summary>
    /// Starts the target-picking arrow at the clicked command and lets its end follow the mouse
    /// until the arrow is hidden.
    /// </summary>
    private void SetArrowToCommand(GUIComponent guiComp)
    {
        this.Arrow.gameObject.SetActive(true);
        this.Arrow.AttachPointToMouse = true;
        this.Arrow.SetArrowStart(guiComp.transform.position);
    }

    private void HideArrow()
    {
        this.Arrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resetting both fields together means the next click on a command or actor is no longer read
    /// as a target pick.
    /// </summary>
    private void ClearCommandBeingAssigned()
    {
        this.CommandBeingAssigned = null;
        this.AssignableTargets.Clear();
    }

    /// <summary>
    /// Begins target picking for a command, or returns false and changes nothing if CombatUtils
    /// says it cannot be assigned.
    /// </summary>
    private bool SetCommandBeingAssigned(NewCombatCommand command)
    {


        if (!this.CombatUtils.IsCommandAssignable(command))
        {
            return false;
        }

        this.CommandBeingAssigned = command;
        NewCombatCommandSpec commandSpec = this.CombatSpecs.CommandSpecs.Slinq().First(c => c.Command == this.CommandBeingAssigned.CommandType);

        this.AssignableTargets = this.CombatManager.GetAllSingleTargetsForCommand(command);
        // When the spec's target is a command output, targets are commands, so the pick is
        // finished in OnCommandClick; otherwise it is finished in OnActorClick.
        this.IsCommandTargetingActors = !NewCombatTargetSpec.IsCommandOutput(commandSpec.Target);

        return true;
    }

    //Overall

    private bool OnHelpClick(CombatButtonGUIComponent guiComp)
    {
        // Chooses the tutorial popup by context: the sea or deck deployment popup while deploying,
        // and the combat popup at any other time.
        if (this.SimEventManager.CanShowTutorialPopup() && !this.IsAnimationBusy())
        {
            if (this.CombatManager.Result == NewCombatManager.CombatResult.Deployment)
            {
                if (this.CombatUtils.IsCombatOnSea())
                {
                    this.tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.DeploymentSea, 0);
                }
                else
                {
                    this.tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.DeploymentDeck, 0);
                }
            }
            else
            {
                this.tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Combat, 0);
            }
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Handles a command click in three ways, tried in order: finish a pending command-to-command
    /// assignment, start assigning the clicked command, or select it in the ordering of offensive
    /// commands aimed at one target.
    /// </summary>
    private bool OnCommandClick(CombatButtonGUIComponent guiComp)
    {
        if (this.CurrentSpecialCase != SpecialInputCaseType.None)
        {
            return false;
        }

        // Commands react only during the player's turn or the enemy planning round.
        if (this.CombatManager.Round != NewCombatManager.CombatRound.PlayerTurn
            && this.CombatManager.Round != NewCombatManager.CombatRound.EnemyPlan)
        {
            return false;
        }

        bool isHidden = false;
        NewCombatCommand targetCommand = this.GetCommandFromGUIComponent(guiComp, out isHidden);
        
        if (isHidden)
        {
            return false;
        }

        if (this.CommandBeingAssigned != null
            && !this.IsCommandTargetingActors)
        {
            // The clicked command is a valid target, so an AddTargetsToCommandAndResolve effect is
            // queued. IDTargets holds the command being assigned and Parameters holds the adjusted
            // target command IDs. The effect is then resolved at once.
            if (this.AssignableTargets.Contains(targetCommand.ID))
            {
                NewCombatCommandSpec commandSpec = this.CombatSpecs.CommandSpecs.Slinq().First(c => c.Command == this.CommandBeingAssigned.CommandType);
                List<int> targets = this.CombatManager.GetAdjustedTargetCommands(this.CommandBeingAssigned, commandSpec.Target, targetCommand).Slinq().Select(c => c.ID).ToList();
                NewCombatEffect effect = new NewCombatEffect(NewCombatEffectSpec.EffectType2.AddTargetsToCommandAndResolve);
                effect.IDTargets.Add(this.CommandBeingAssigned.ID);
                effect.Parameters.AddRange(targets);
                effect.Source = NewCombatEffectSpec.EffectSource.Other;
                this.CombatManager.AddEffect(effect);
                this.HideArrow();
                this.ClearCommandBeingAssigned();
                this.ResolveNextEffectsAndUpdateGUI();

                this.SetAllComponentsDirty();

                return true;
            }

            // A click on a non-target normally drops the pending assignment and falls through to
            // select the clicked command; CantCancelCommand keeps the pending one.
            if (CantCancelCommand)
            {
                return false;
            }
        }

        NewCombatActor commandOwner = this.CombatManager.Actors.Slinq().First(a => a.ID == targetCommand.IDIssuer);

        // A value of -2 means no restriction; any other value allows only commands whose issuing
        // actor has that IDRef.
        if (CantClickOnCommandsExcept != -2
            && CantClickOnCommandsExcept != commandOwner.IDRef)
        {
            return false;
        }

        if (this.SetCommandBeingAssigned(targetCommand))
        {
            this.SetArrowToCommand(guiComp);

            this.SetAllComponentsDirty();

            return true;
        }
        // Commands that cannot be assigned may still be selected for ordering. The index is taken
        // within the offensive commands aimed at the first target, or at that target's parent
        // actor as returned by GetActorOrParent.
        if (IsCommandSelectableForZOrder(guiComp))
        {
            var commandTarget = CombatUtils.GetActorOrParent(CombatManager.Actors.Slinq().First(a => a.ID == targetCommand.IDTargets[0]));
            var offensiveCommands = GetOffensiveCommandsToTarget(commandTarget);
            OffensiveCommandSelectedIndex = offensiveCommands.IndexOf(targetCommand);

            SetAllComponentsDirty();
            return true;
        }

        return false;
    }

    private bool OnActorDiceSideClick(CombatButtonGUIComponent guiComp)
    {
        //	TILT CASE
        if (this.CurrentSpecialCase == SpecialInputCaseType.ClickOnDiceSide)
        {
            //	we retrieve the actual actor with this tilt bonus
            NewCombatEffect tiltEffect = this.CombatManager.GetEffectsBeingResolved().Slinq().First();
            // Only dice sides of actors listed among the tilt effect's targets are accepted;
            // clicks on other actors' sides are refused.
            NewCombatActor tiltActor = this.GetActorFromComponent(guiComp);
            if (!tiltEffect.IDTargets.Contains(tiltActor.ID))
            {
                return false;
            }

            // The clicked side index replaces any earlier parameters. The special case is cleared
            // before resuming, because ResolveNextEffects does nothing while one is set.
            tiltEffect.Parameters.Clear();
            tiltEffect.Parameters.Add(guiComp.UIIndex);
            this.CurrentSpecialCase = SpecialInputCaseType.None;
            this.ResolveNextEffectsAndUpdateGUI();
            SetAllComponentsDirty();

        }
        else
        {
            // Outside the tilt case a dice-side click acts as a click on the actor's own button.
            CombatButtonGUIComponent actorButton = this.GetActorButtonComponentFromComponent(guiComp);
            return this.OnActorClick(actorButton);
        }

        return true;
    }

    private bool OnActorDiceClick(CombatButtonGUIComponent guiComp)
    {
        // Switching the selected die is refused during any special case or while CantSwitchDice is
        // set.
        if (this.CurrentSpecialCase != SpecialInputCaseType.None || this.CantSwitchDice)
        {
            return false;
        }

        NewCombatActor actor = this.GetActorFromComponent(guiComp);
        // The die can change only while the actor's RollIndex is still -1 and the clicked index
        // exists in its Dices list.
        if (actor == null || actor.RollIndex != -1 || guiComp.UIIndex >= actor.Dices.Count)
        {
            return false;
        }
        if (hoveredCommand != null)
        {
            // Sets -2 on the hovered command's ActorID before the selection changes.
            hoveredCommand.ActorID = -2;
        }
        actor.SelectedDice = guiComp.UIIndex;

        // Only these three component groups are redrawn, not the whole GUI.
        this.SetComponentsDirty(31);
        this.SetComponentsDirty(87);
        this.SetComponentsDirty(29);
        
        return true;
    }


    /// <summary>
    /// Busy while either queued animation instances remain or the controller reports a running
    /// animation.
    /// </summary>
    public bool IsAnimationBusy()
    {
        return AnimationInstances.Count > 0 || AnimationController.IsRunning();
    }

    /// <summary>
    /// Decides whether the combat must pause for the player instead of advancing on its own.
    /// Deployment always waits, and a finished combat never does.
    /// </summary>
    public bool HasToWaitForUserToContinue()
    {
        if (CombatManager.IsCombatFinished())
        {
            return false;
        }

        if (this.CombatManager.Result == NewCombatManager.CombatResult.Deployment)
        {
            return true;
        }

        if (this.CombatManager.Result == NewCombatManager.CombatResult.Going)
        {
            if (this.CombatManager.Round == NewCombatManager.CombatRound.PlayerTurn)
            {
                // Any Inactive command issued by a player-side actor means the player still has
                // commands to assign. With none left, the game waits only when no player actor is
                // rolling dice and no retreat is under way.
                bool playerAssignsCommands = this.CombatManager.Commands.Slinq().FirstOrDefault(c => c.Phase == NewCombatManager.CombatPhase.Inactive &&
                    this.CombatManager.Actors.Slinq().First(a => a.ID == c.IDIssuer).Side == NewCombatManager.CombatSide.Player) != null;
                if (playerAssignsCommands)
                {
                    return true;
                }
                else
                {
                    return (this.CombatUtils.GetPlayerActorsRollingDice().Count == 0) && !this.CombatUtils.IsRetreating();
                }
            }
            else if (this.CombatManager.Round == NewCombatManager.CombatRound.EnemyPlan)
            {
                // During enemy planning it waits only while player actors are rolling dice and no
                // retreat is under way.
                return (this.CombatUtils.GetPlayerActorsRollingDice().Count > 0) && !this.CombatUtils.IsRetreating();
            }
        }

        // Reached for other results and rounds: a pending special case is the only reason left to
        // wait.
        if (this.CurrentSpecialCase != SpecialInputCaseType.None)
        {
            return true;
        }

        return false;


    }

    /// <summary>
    /// Redraws the GUI only when resolution actually changed something.
    /// </summary>
    public void ResolveNextEffectsAndUpdateGUI()
    {
        if (this.ResolveNextEffects())
        {
            this.SetAllComponentsDirty();
        }
        
    }

    /// <summary>
    /// Advances the effect queue as far as it can and returns whether anything changed. With
    /// animate false, animation state is ignored, so every resolving effect ends and the next batch
    /// starts at once. Nothing happens while a special case waits for input.
    /// </summary>
    public bool ResolveNextEffects(bool animate = true)
    {

        if (this.CurrentSpecialCase != SpecialInputCaseType.None)
        {
            return false;
        }

        bool resolveEffects = true;
        bool changes = false;
        
        // Each pass ends what has finished and may start a new batch. The loop stops after a pass
        // in which nothing ended and nothing started.
        while (resolveEffects)
        {
            var effectsResolving = this.CombatManager.GetEffectsBeingResolved();
            resolveEffects = false;
            bool repeat = true;
            while (repeat)
            {
                repeat = false;
                // An effect counts as finished once the animation controller no longer reports it
                // busy, or always when not animating.
                List<NewCombatEffect> effectsFinished = effectsResolving.Where(e => !animate || !this.AnimationController.IsEffectBusy(e)).ToList();
                if (effectsFinished.Count > 0)
                {
                    changes = true;
                    repeat = true;
                    resolveEffects = true;
                    this.CombatManager.EndResolvingEffects(effectsFinished);
                }
                effectsResolving = this.CombatManager.GetEffectsBeingResolved();
            }



            List<NewCombatEffect> allEffectsToResolve = this.CombatManager.GetEffectsToResolve();
            List<NewCombatEffect> effectsResolvingNotBlocking = effectsResolving.Where(e => !this.NonBlockingEffects.Contains(e.Effect2)).ToList();
            List<NewCombatEffect> effectsAnimatedNotBlocking = this.AnimationController.GetEffectsBeingAnimated().Where(e => !this.NonBlockingEffects.Contains(e.Effect2)).ToList();
            // A new batch starts only when no blocking effect is still resolving or animating.
            // Effects whose type is in NonBlockingEffects may keep running alongside the next
            // batch.
            if ((effectsResolvingNotBlocking.Count == 0 && effectsAnimatedNotBlocking.Count == 0 ) || !animate)
            {
                if (allEffectsToResolve.Count > 0)
                {
                    List<NewCombatEffect> nextEffectsToResolve = new List<NewCombatEffect>();
                    ParallelizableEffect parallelizableEffectType = this.ParallelEffects.Slinq().FirstOrDefault(e => e.Effect == allEffectsToResolve[0].Effect2);
                    if (parallelizableEffectType != null)
                    {

                        // For a parallelizable type, every pending effect of the first effect's
                        // type is a candidate. The first effect always stays in the batch.
                        nextEffectsToResolve = allEffectsToResolve.Slinq().Where(e => e.Effect2 == allEffectsToResolve[0].Effect2).ToList();

                        if (parallelizableEffectType.IssuerIsRealTarget)
                        {
                            // Here effects from the same issuer as the first are dropped, so each
                            // issuer appears once per batch.
                            nextEffectsToResolve = nextEffectsToResolve.Slinq().Where(e => e == allEffectsToResolve[0] || e.IDIssuer != allEffectsToResolve[0].IDIssuer).ToList();
                        }
                        else
                        {
                            // Here candidates sharing any target with the first are dropped.
                            // Example: pending A targeting 1 and 2, B targeting 3 and C targeting
                            // 2 start together as A and B, and C waits.
                            nextEffectsToResolve = nextEffectsToResolve.Slinq().Where(e => e == allEffectsToResolve[0] || e.IDTargets.Slinq().Count(ef => allEffectsToResolve[0].IDTargets.Contains(ef)) == 0).ToList();
                        }
                    }
                    else
                    {
                        nextEffectsToResolve.Add(allEffectsToResolve[0]);
                    }

                    this.CombatManager.StartResolvingEffects(nextEffectsToResolve);

                    EffectSpecialCase special = this.EffectSpecialCases.Slinq().FirstOrDefault(s => s.Effect == nextEffectsToResolve[0].Effect2);
                    changes = true;
                    resolveEffects = true;
                    // An effect that needs player input stores its special case and stops
                    // resolution at once. Whatever clears the case must call resolution again.
                    if (special != null)
                    {
                        this.CurrentSpecialCase = special.SpecialCase;
                        return true;
                    }
                }
                    
            }
            
        }

        return changes;
        
    }

    /// <summary>
    /// Resolves pending effects and, if nothing requires the player, advances the phase and
    /// resolves again.
    /// </summary>
    private void UpdateEffectsStep()
    {
        this.ResolveNextEffectsAndUpdateGUI();
        if (!this.HasToWaitForUserToContinue())
        {
            this.CombatManager.AdvanceCombatPhase();
            this.ResolveNextEffectsAndUpdateGUI();
        }
        
    }

    private bool OnContinueClick(CombatButtonGUIComponent guiComp)
    {
        // Continue is refused when CanClickContinue says no or CantContinue is set.
        if (!this.CanClickContinue() || CantContinue)
        {
            return false;
        }

        // Any half-finished target pick is dropped so the arrow and assignment state do not carry
        // into the next phase.
        this.HideArrow();
        this.ClearCommandBeingAssigned();

        this.Continue();
        

        this.SetAllComponentsDirty();

        return true;
    }

    /// <summary>
    /// Resolves pending effects first. The phase advances only when no special case came up, since
    /// a case must wait for input. The second pass resolves what the phase change produced.
    /// </summary>
    private void Continue()
    {
        this.ResolveNextEffectsAndUpdateGUI();

        if (this.CurrentSpecialCase == SpecialInputCaseType.None)
        {
            this.CombatManager.AdvanceCombatPhase();
            this.ResolveNextEffectsAndUpdateGUI();
        }
    }

    /// <summary>
    /// The same sequence as Continue, but it does not wait for animations and does not mark
    /// components dirty.
    /// </summary>
    public void ContinueNoGUI()
    {
        this.ResolveNextEffects(false);

        if (this.CurrentSpecialCase == SpecialInputCaseType.None)
        {
            this.CombatManager.AdvanceCombatPhase();
            this.ResolveNextEffects(false);
        }
    }

    private bool OnMenuClick(CombatButtonGUIComponent guiComp)
    {
        // Whether the menu may open is left to SimEventManager.
        if (this.SimEventManager.CanShowMenu())
        {
            this.MainMenu.ShowGUI();
            return true;
        }

        return false;
    }

    private bool OnRetreatClick(CombatButtonGUIComponent guiComp)
    {
        // Retreat does not happen here. It only shows the confirmation popup, with this manager
        // passed to the popup manager.
        if (!this.CanClickRetreat())
        {
            return false;
        }

        this.PopupManager.ShowPopup(GenericPopupManager.PopupType.CombatRetreat, this);

        this.SetAllComponentsDirty();

        return true;

    }

    private void OnPopupButton1()
    {
        this.CombatManager.Retreat();
    }

    private void OnPopupButton2()
    {
        return;
    }

    private bool OnDeckActorSlotClick(CombatButtonGUIComponent guiComp)
    {
        // Only empty slots can be chosen: indices below the number of player actor cards are
        // occupied. Example: with two cards, slots 0 and 1 are refused and slot 2 is accepted.
        if (guiComp.UIIndex < this.CombatUtils.GetActorCards(NewCombatManager.CombatSide.Player).Count)
        {
            return false;
        }

        if (this.CombatManager.Result == NewCombatManager.CombatResult.Deployment)
        {
            // Choosing a slot also clears the actor selection.
            this.ParentActorSelected = guiComp.UIIndex;
            this.ActorSelected = -1;
            this.SetAllComponentsDirty();
            return true;
        }

        return false;
    }

    /// <summary>
    /// During deployment a click on a deployed actor changes the selection. In combat it can finish
    /// picking an actor target for a pending command, but only during the player's turn.
    /// </summary>
    private bool OnActorClick(CombatButtonGUIComponent guiComp)
    {
        if (this.CurrentSpecialCase != SpecialInputCaseType.None)
        {
            return false;
        }

        NewCombatActor actor = this.GetActorFromComponent(guiComp);

        if (actor == null)
        {
            return false;
        }

        if (this.CombatManager.Result == NewCombatManager.CombatResult.Deployment
            && this.CombatManager.Actors.Contains(actor))
        {
            // The parent selection becomes the index, among player actor cards, of the actor or
            // its parent.
            this.ParentActorSelected = this.CombatUtils.GetActorCards(NewCombatManager.CombatSide.Player).IndexOf(this.CombatUtils.GetActorOrParent(actor));

            if (this.CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.Boat))
            {
                // Clicking a boat keeps the current selection only if the selected actor sits in
                // this boat. If anything was selected, the deployable choice is cleared as well.
                if (this.ActorSelected != -1)
                {
                    NewCombatActor parentActor = this.CombatManager.Actors.Slinq().FirstOrDefault(a => a.ID == this.ActorSelected);
                    if (parentActor == null || parentActor.IDParentActor != actor.ID)
                    {
                        this.ActorSelected = -1;
                    }
                    
                    this.DeployActorSelected = -1;
                }
            }
            else if (this.CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.Boat) && actor.IDParentActor == -1)
            {
                this.ActorSelected = this.ParentActorSelected;
                this.DeployActorSelected = -1;
            }
            else if (!this.CantSelectDeployedActors)
            {
                this.ActorSelected = actor.ID;
                this.DeployActorSelected = -1;
            }
            
            this.InvalidateActorCache();

            this.SetAllComponentsDirty();

            return true;
        }

        if (this.CombatManager.Round != NewCombatManager.CombatRound.PlayerTurn)
        {
            return false;
        }

        //	if we are targetting this actor, we add him as our target
        if (this.CommandBeingAssigned != null
            && this.IsCommandTargetingActors)
        {
            // Only listed targets are accepted. The effect is built as in OnCommandClick, but
            // targets are adjusted as actors through GetAdjustedCommandTargets.
            if (this.AssignableTargets.Contains(actor.ID))
            {
                NewCombatCommandSpec commandSpec = this.CombatSpecs.CommandSpecs.Slinq().First(c => c.Command == this.CommandBeingAssigned.CommandType);
                List<int> targets = this.CombatManager.GetAdjustedCommandTargets(this.CommandBeingAssigned, commandSpec.Target, actor, false).Slinq().Select(c => c.ID).ToList();
                NewCombatEffect effect = new NewCombatEffect(NewCombatEffectSpec.EffectType2.AddTargetsToCommandAndResolve);
                effect.IDTargets.Add(this.CommandBeingAssigned.ID);
                effect.Parameters.AddRange(targets);
                effect.Source = NewCombatEffectSpec.EffectSource.Other;
                this.CombatManager.AddEffect(effect);
                this.HideArrow();
                this.ClearCommandBeingAssigned();
                this.ResolveNextEffectsAndUpdateGUI();

                SetAllComponentsDirty();

                return true;
            }
        }

        return false;
    }

    private bool OnDeployActorClick(CombatButtonGUIComponent guiComp)
    {
        // Selects a deployable actor by index with no range check here; OnAssignClick checks the
        // index before using it. Hover and highlight are also reset.
        this.DeployActorSelected = guiComp.UIIndex;
        this.ActorSelected = -1;
        ActorBeingHovered = null;
        ActorHighlight = -1;

        this.InvalidateActorCache();

        this.SetAllComponentsDirty();

        return true;
    }

    /// <summary>
    /// Adds the selected deployable actor to combat if CanDeployActorBeAssigned allows it. It
    /// assumes the actor is DeployableActors[DeployActorSelected], since that index is what is
    /// removed.
    /// </summary>
    private bool DeployActor(NewCombatActor actor)
    {
        if (this.CanDeployActorBeAssigned(actor))
        {
            // The ID comes from Utils.GetFirstAvailableInt over the IDs already in combat, taken
            // before the actor is added.
            actor.ID = Utils.GetFirstAvailableInt(this.CombatManager.Actors.Slinq().Select(a => a.ID).ToList().ToArray());

            List<NewCombatActor> actorCards = this.CombatUtils.GetActorCards(NewCombatManager.CombatSide.Player);
            NewCombatActor parentActor = null;
            if (this.ParentActorSelected < actorCards.Count)
            {
                parentActor = actorCards[ParentActorSelected];
            }
            
            // A parent is set only at sea, and only when ParentActorSelected indexes an existing
            // player card.
            if (parentActor != null && this.CombatUtils.IsCombatOnSea())
            {
                actor.IDParentActor = parentActor.ID;
            }

            this.CombatManager.Actors.Add(actor);
            this.DeployableActors.RemoveAt(this.DeployActorSelected);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the deck slot for the next deployment. Example: with two player actors it returns slot
    /// 2; with three it keeps the current parent selection.
    /// </summary>
    private int GetNextEmptyDeckDeploymentSlot()
    {
        int numberOfActors = this.CombatManager.Actors.Slinq().Count(a => a.Side == NewCombatManager.CombatSide.Player);

        if (numberOfActors == 3)
        {
            return this.ParentActorSelected;
        }
        else
        {
            return numberOfActors;
        }
    }

    private bool OnAssignClick(CombatButtonGUIComponent guiComp)
    {
        // Needs a valid deployable index, and CantAssign must not be set.
        if (this.DeployActorSelected == -1
            || this.DeployActorSelected >= this.DeployableActors.Count || CantAssign)
        {
            return false;
        }

        NewCombatActor deployedActor = this.DeployableActors[this.DeployActorSelected];

        if (this.DeployActor(deployedActor))
        {
            this.DeployActorSelected = -1;
            // On deck the selection moves to the next slot. At sea the new actor stays selected so
            // more can be placed in the same boat.
            if (!this.CombatUtils.IsCombatOnSea())
            {
                this.ParentActorSelected = this.GetNextEmptyDeckDeploymentSlot();
                this.ActorSelected = -1;
            }
            else
            {
                this.ActorSelected = deployedActor.ID;
            }

            this.InvalidateActorCache();

            this.SetAllComponentsDirty();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Reverses a deployment: the selected actor returns to the deployable list, leaves combat, and
    /// loses its ID and parent (both set to -1).
    /// </summary>
    private bool OnUnassignClick(CombatButtonGUIComponent guiComp)
    {
        if (this.ActorSelected == -1)
        {
            return false;
        }

        NewCombatActor actor = this.CombatManager.Actors.Slinq().FirstOrDefault(a => a.ID == this.ActorSelected);
        if (!this.CanDeployedActorBeUnassigned(actor))
        {
            return false;
        }

        this.DeployableActors.Add(actor);
        this.CombatManager.Actors.Remove(actor);
        actor.ID = -1;
        actor.IDParentActor = -1;
        this.ActorSelected = -1;

        this.InvalidateActorCache();

        this.SetAllComponentsDirty();

        return true;
    }


    /// <summary>
    /// Places each group into the whaleboat of the same position among whaleboat actors in combat
    /// order. For boats[i] to exist, there must be at least as many whaleboats as groups.
    /// </summary>
    private void DeployWhaleboats(List<List<NewCombatActor>> actors)
    {
        List<NewCombatActor> boats = this.CombatManager.Actors.Slinq().Where(a => a.Actor == NewCombatActorSpec.ActorType.Whaleboat).ToList();

        for (int i = 0; i < actors.Count; ++i)
        {
            actors[i].ForEach(a => a.IDParentActor = boats[i].ID);
        }

        List<NewCombatActor> allActors = new List<NewCombatActor>();
        actors.ForEach(a => allActors.AddRange(a));

        this.CombatManager.Actors.AddRange(allActors);
        // IDs are given one at a time after the actors are added, so each call sees the IDs
        // already given.
        allActors.ForEach(a => a.ID = Utils.GetFirstAvailableInt(this.CombatManager.Actors.Slinq().Select(ac => ac.ID).ToList().ToArray()));
        DeployableActors.RemoveAll(a => allActors.Contains(a));
    }

    /// <summary>
    /// Deck deployment works like the whaleboat version, but without parents.
    /// </summary>
    private void DeployDeck(List<NewCombatActor> actors)
    {
        this.CombatManager.Actors.AddRange(actors);
        actors.ForEach(a => a.ID = Utils.GetFirstAvailableInt(this.CombatManager.Actors.Slinq().Select(ac => ac.ID).ToList().ToArray()));
        DeployableActors.RemoveAll(a => actors.Contains(a));
    }

    private bool OnAutoAssignClick(CombatButtonGUIComponent guiComp)
    {
        // Refused while CanAutoAssign says no or animations are running.
        if (!this.CanAutoAssign() || this.IsAnimationBusy())
        {
            return false;
        }

        this.AutoAssign(true);
        this.SetAllComponentsDirty();

        return true;
    }
}
