/*
 * These methods are refresh callbacks for the combat screen. Each one takes a single GUI component
 * and sets its sprite, text, color, visibility, shader flags or tooltip from the current combat
 * state. The dice callbacks find the actor behind a component and use the component's UIIndex to
 * choose a dice face or dice switcher. The deployment callbacks read DeployableActors,
 * DeployActorSelected, ParentActorSelected and UndeployableActors. The shared predicates
 * (CanClickContinue, CanDeployActorBeAssigned, CanClearDeployment, CanAutoAssign) keep the back,
 * overlay and text of one button consistent. Hover is detected by comparing StaticObjectHighlight
 * with the component's game object, or with its parent's for overlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Smooth.Delegates;
using Smooth.Pools;
using Smooth.Slinq;
using UnityEngine;

public partial class Combat2GUIManager : GUIManager
{
	#region Callbacks

	/// <summary>
	/// Shows dice face UIIndex of the actor as a small sprite. Faces that carry a value are matched
	/// to a special ability icon, and other faces to the dice elements for their face type.
	/// IsActorDiceSideHighlight picks the highlight variant. If either lookup fails, the sprite and
	/// tooltip are cleared and the method returns before the color and tooltip steps run.
	/// </summary>
	private void UpdateActorDiceSide(CombatSpriteGUIComponent guiComp)
	{
		bool onDeployWindow;
		// onDeployWindow is later compared with ActorDiceSideHighlightOnDeployWindow, so when the
		// same face appears both in the deploy window and elsewhere, only the copy being hovered
		// places the shared tooltip.
		NewCombatActor actor = GetActorFromComponent(guiComp, out onDeployWindow);
		if (actor == null)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}

		NewCombatDiceFace faceInfo = CombatUtils.GetDiceSide(actor, guiComp.UIIndex);
		bool isFaceHighlight = IsActorDiceSideHighlight(actor, guiComp.UIIndex);
		
		if (NewCombatDice.FaceHasValue(faceInfo.Face))
		{
			// The face's Value is compared with the ability enum cast to int, so for these faces
			// Value holds an ability's numeric value rather than a count.
			SpecialAbilityGUIElements abilityIcons = CombatGUISingleton.Instance.SpecialAbilityElements.Slinq().FirstOrDefault(s => (int)s.Ability2 == faceInfo.Value);
			if (abilityIcons == null)
			{
				guiComp.Change(null);
				guiComp.SetTooltipText(string.Empty);
				return;
			}
			guiComp.Change(isFaceHighlight ? abilityIcons.SmallDiceSideHighlight : abilityIcons.SmallDiceSide);
		}
		else
		{
			DiceGUIElements elements = CombatGUISingleton.Instance.DiceElements.Slinq().FirstOrDefault(e => e.FaceType2 == faceInfo.Face);
			if (elements == null)
			{
				guiComp.Change(null);
				guiComp.SetTooltipText(string.Empty);
				return;
			}
			guiComp.Change(isFaceHighlight ? elements.SmallDiceSideHighlight : elements.SmallDiceSide);
		}
		
		// The color is set on every successful refresh, so a face that stops being shaded returns
		// to the default color on the next call.
		guiComp.ChangeColor(IsActorDiceSideShaded(actor, guiComp.UIIndex) ? CombatGUISingleton.Instance.ShadedSpriteColor : CombatGUISingleton.Instance.DefaultSpriteColor);

		// Tooltips are chosen in priority order. While a command is being assigned, every tooltip
		// is suppressed and the shared dice tooltip is hidden. Otherwise the order is: useless
		// faces, then sides disabled by modifiers, then the click-to-target prompt, and finally
		// the delayed hover tooltip.
		if (CommandBeingAssigned != null)
		{
			DiceTooltip.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
		}
		else if (!CombatUtils.IsDiceSideUseful(faceInfo))
		{
			guiComp.SetTooltipText(GetTooltip(tp_COMBATDICESIDE_00));
		}
		else if (CombatManager.ModifierManager.GetDiceSidesDisabled(actor).Contains(guiComp.UIIndex))
		{
			guiComp.SetTooltipText(GetTooltip(tp_COMBATDICESIDE_01));
		}
		else
		{
			// Only the first effect being resolved is checked. The prompt appears only while input
			// waits for a dice-side click and this actor is one of that effect's targets.
			NewCombatEffect effectBeingResolved = CombatManager.GetEffectsBeingResolved().Slinq().FirstOrDefault();
			if (CurrentSpecialCase == SpecialInputCaseType.ClickOnDiceSide && effectBeingResolved != null && effectBeingResolved.IDTargets.Contains(actor.ID))
			{
				guiComp.SetTooltipText(GetTooltip(tp_COMBATDICESIDE_02));
			}
			else
			{
				guiComp.SetTooltipText(string.Empty);
				// DiceHighlightTime equal to float.MaxValue means no hover is timing. Otherwise
				// the tooltip waits DiceTooltipDelay seconds of real time: a hover starting at
				// 10.0 with a 0.5 delay shows from 10.5 onward. A non-matching component leaves
				// DiceTooltip untouched, so the matching component is the one that turns it on.
				if (DiceHighlightTime == float.MaxValue || Time.realtimeSinceStartup < DiceHighlightTime + DiceTooltipDelay)
					DiceTooltip.SetActive(false);
				else if ((guiComp.UIIndex == ActorDiceSideHighlight) && (actor.ID == ActorHighlight) && (faceInfo.Face !=  NewCombatDice.FaceType.Empty) && (onDeployWindow == ActorDiceSideHighlightOnDeployWindow))
				{
					// The shared tooltip object is moved onto the hovered face before it is shown.
					DiceTooltip.transform.position = guiComp.transform.position;
					DiceTooltip.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Shows one dice switcher icon per dice the actor owns. Components whose UIIndex is past
	/// actor.Dices.Count are hidden. The first face of that dice decides which switcher applies,
	/// and First throws if no switcher matches that face type.
	/// </summary>
	private void UpdateActorDiceIcon(CombatSpriteGUIComponent guiComp)
	{
		NewCombatActor actor = GetActorFromComponent(guiComp);
		if ((actor == null) || (guiComp.UIIndex >= actor.Dices.Count))
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		guiComp.gameObject.SetActive(true);

		NewCombatDiceFace faceInfo = actor.Dices[guiComp.UIIndex].Faces[0];
		DiceSwitcherInfo switcher = CombatGUISingleton.Instance.DiceSwitchers.Slinq().First(s => s.Side == faceInfo.Face);
		// Every switcher property is written on every refresh, and only the one named by the
		// matching switcher is set to true. Properties left on from a previous dice therefore get
		// cleared.
		foreach (string sideName in CombatGUISingleton.Instance.AllDiceSwitcherNames)
			guiComp.ChangeBoolProperty(sideName, switcher.SideParamName == sideName);

		// Active means this is the selected dice, or it is hovered while dice switching is
		// allowed.
		guiComp.ChangeBoolProperty("_isActive", (guiComp.UIIndex == actor.SelectedDice) || ((StaticObjectHighlight == guiComp.gameObject) && !CantSwitchDice));
		// Faded applies only when the actor is shaded and has no status that uses a full overlay.
		bool actorHasStatus = IsActorShaded(actor) && (GetStatusesWithFullOverlay(actor).Count == 0);
		guiComp.ChangeBoolProperty("_isFaded", actorHasStatus);
		// Rollover needs all of: hovered, not the selected dice, not faded, RollIndex still -1,
		// and switching allowed.
		guiComp.ChangeBoolProperty("_isRollover", (StaticObjectHighlight == guiComp.gameObject) && (guiComp.UIIndex != actor.SelectedDice) && !actorHasStatus && (actor.RollIndex == -1) && !CantSwitchDice);

		guiComp.SetTooltipText(GetFilledTooltip(tp_COMBATDICESWITCHER_00, faceInfo.Face.ToString()));
	}

	/// <summary>
	/// Blinks a hint over a CabinBoy dice, only for the actor whose IDRef equals
	/// BlinkCabinBoyDiceSwitcher. It is hidden once that dice is selected, while its parent icon is
	/// hovered, or while switching is locked.
	/// </summary>
	private void UpdateActorDiceOverlay(CombatSpriteGUIComponent guiComp)
	{
		NewCombatActor actor = GetActorFromComponent(guiComp);
		if ((actor == null) || (guiComp.UIIndex >= actor.Dices.Count))
		{
			guiComp.gameObject.SetActive(false);
			return;
		}

		NewCombatDiceFace faceInfo = actor.Dices[guiComp.UIIndex].Faces[0];
		guiComp.gameObject.SetActive(
			(faceInfo.Face == NewCombatDice.FaceType.CabinBoy)
			&& (actor.IDRef == BlinkCabinBoyDiceSwitcher)
			&& (guiComp.UIIndex != actor.SelectedDice)
			&& (StaticObjectHighlight != guiComp.transform.parent.gameObject)
			&& !CantSwitchDice);
	}
	
	/// <summary>
	/// CanClickContinue does not include CantContinue. External callers therefore see only the
	/// game-state conditions, while the button callbacks below add that lock themselves.
	/// </summary>
	public bool CanClickContinue()
	{
		return (CurrentSpecialCase == SpecialInputCaseType.None) && CombatManager.IsDeploymentPossible() && !IsAnimationBusy() && HasToWaitForUserToContinue();
	}

	public bool CanClickRetreat()
	{
		// Any escaping status blocks retreat. Retreat is also limited to an ongoing combat during
		// the player turn or the enemy plan round, and is blocked by the NoRetreat rule.
		return !CantRetreat
			&& !CombatManager.IsCombatFinished()
			&& (CurrentSpecialCase == SpecialInputCaseType.None)
			&& !IsAnimationBusy()
			&& (CombatManager.Statuses.Slinq().Count(s => s.Status == NewCombatStatusSpec.StatusType.Escaping) == 0)
			&& (CombatManager.Result == NewCombatManager.CombatResult.Going)
			&& ((CombatManager.Round == NewCombatManager.CombatRound.PlayerTurn) || (CombatManager.Round == NewCombatManager.CombatRound.EnemyPlan))
			&& !CombatManager.SpecialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.NoRetreat);
	}

	/// <summary>
	/// Uses three sprites: selected when hovered, unselected otherwise, and disabled whenever
	/// continuing is not possible or is locked.
	/// </summary>
	private void UpdateContinueBack(CombatSpriteGUIComponent guiComp)
	{
		if (CanClickContinue() && !CantContinue)
		{
			if (StaticObjectHighlight == guiComp.gameObject)
				guiComp.Change(CombatGUISingleton.Instance.ExecuteSelected);
			else
				guiComp.Change(CombatGUISingleton.Instance.ExecuteUnselected);
		}
		else
			guiComp.Change(CombatGUISingleton.Instance.ExecuteDisabled);
	}

	private void UpdateContinueOverlay(CombatSpriteGUIComponent guiComp)
	{
		// The blinking overlay shows only while its parent button is not hovered, so the hover
		// sprite is never covered.
		guiComp.gameObject.SetActive((StaticObjectHighlight != guiComp.transform.parent.gameObject) && CanClickContinue() && BlinkContinue && !CantContinue);
	}

	private void UpdateContinueText(CombatTextGUIComponent guiComp)
	{
		// The label and tooltip come from the phase elements for the current round. If no entry
		// matches, the default text and the generic continue tooltip are used.
		CombatRoundGUIElements phaseInfo = CombatGUISingleton.Instance.PhaseElements.Slinq().FirstOrDefault(e => e.Round == CombatManager.Round);
		if (phaseInfo != null)
			guiComp.Change(phaseInfo.ExecuteText);
		else
			guiComp.Change(CombatGUISingleton.Instance.DefaultExecuteText);

		if (CanClickContinue() && !CantContinue)
		{
			guiComp.ChangeColor((StaticObjectHighlight == guiComp.gameObject) ? CombatGUISingleton.Instance.SelectedColor : CombatGUISingleton.Instance.UnselectedColor);
			if (phaseInfo != null)
				guiComp.SetTooltipText(GetTooltip(phaseInfo.ExecuteTooltip));
			else
				guiComp.SetTooltipText(GetTooltip(tp_COMBATCONTINUE_00));
		}
		else
		{
			guiComp.ChangeColor(CombatGUISingleton.Instance.DisabledColor);
			guiComp.SetTooltipText(string.Empty);
		}
	}

	private void UpdateMenuBack(CombatSpriteGUIComponent guiComp)
	{
		// The menu button is always enabled, so only hover changes its sprite.
		guiComp.Change((StaticObjectHighlight == guiComp.gameObject) ? CombatGUISingleton.Instance.OptionsSelected : CombatGUISingleton.Instance.OptionsUnselected);
		guiComp.SetTooltipText(GetTooltip(tp_COMBATMENU_00));
	}

	private void UpdateMenuText(CombatTextGUIComponent guiComp)
	{
		guiComp.ChangeColor(CombatGUISingleton.Instance.SelectedColor);
	}

	/// <summary>
	/// Hidden during deployment. The selected sprite requires both hover and CanClickRetreat(). A
	/// blocked retreat shows the unselected sprite, because there is no disabled sprite here.
	/// </summary>
	private void UpdateRetreatBack(CombatSpriteGUIComponent guiComp)
	{
		if (CombatManager.Result == NewCombatManager.CombatResult.Deployment)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		guiComp.gameObject.SetActive(true);

		guiComp.Change((StaticObjectHighlight == guiComp.gameObject) && CanClickRetreat() ? CombatGUISingleton.Instance.RetreatSelected : CombatGUISingleton.Instance.RetreatUnselected);
	}

	private void UpdateRetreatText(CombatTextGUIComponent guiComp)
	{
		guiComp.ChangeColor(CombatGUISingleton.Instance.SelectedColor);

		// Combat at sea and combat on deck use different label and tooltip strings for the same
		// button.
		bool onSea = CombatUtils.IsCombatOnSea();
		guiComp.Change(onSea ? CombatGUISingleton.Instance.RetreatSeaText : CombatGUISingleton.Instance.RetreatDeckText);
		guiComp.SetTooltipText(GetTooltip(onSea ? tp_COMBATRETREAT_00 : tp_COMBATRETREAT_01));
	}

	/// <summary>
	/// UIIndex indexes DeployableActors directly. Slots past the end of that list are hidden, so
	/// the number of visible slots follows the list.
	/// </summary>
	private void UpdateDeployActorBackground(CombatSpriteGUIComponent guiComp)
	{
		if (guiComp.UIIndex >= DeployableActors.Count)
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		guiComp.gameObject.SetActive(true);

		guiComp.ChangeBoolProperty("_IsHighlight", (DeployActorSelected == guiComp.UIIndex) || (DeployActorHighlight == guiComp.UIIndex));

		// First throws if no actor spec matches the actor type.
		NewCombatActorSpec actorSpec = CombatSpecs.ActorSpecs.Slinq().First(s => s.Actor == DeployableActors[guiComp.UIIndex].Actor);
		StringBuilder sb = new StringBuilder(50);
		// The tooltip is the filled line (spec default name, actor name, level), then a separator
		// line, then a fixed hint.
		sb.Append(GetFilledTooltip(tp_COMBATDEPLOYACTOR_00, new string[]{ actorSpec.DefaultName, DeployableActors[guiComp.UIIndex].Name, DeployableActors[guiComp.UIIndex].Level.ToString() }));
		sb.Append("\n----\n");
		sb.Append(GetTooltip(tp_COMBATDEPLOYACTOR_01));
		guiComp.SetTooltipText(sb.ToString());
	}

	private void UpdateDeployActorOverlay(CombatSpriteGUIComponent guiComp)
	{
		if (guiComp.UIIndex >= DeployableActors.Count)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		// Blinks only for slots that are neither selected nor hovered.
		guiComp.gameObject.SetActive((DeployActorSelected != guiComp.UIIndex) && (DeployActorHighlight != guiComp.UIIndex) && BlinkDeployableActors);
	}

	private void UpdateDeployActorName(CombatTextGUIComponent guiComp)
	{
		NewCombatActor actor = GetDeployActorFromComponent(guiComp);
		if (actor == null)
			guiComp.Change(string.Empty);
		else
		{
			guiComp.Change(CombatUtils.GetActorName(actor));
		}
	}

	private void UpdateDeployActorClass(CombatSpriteGUIComponent guiComp)
	{
		NewCombatActor actor = GetDeployActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(null);
			return;
		}

		// An IDRef of -1 takes the captain icon. Any other value is looked up as a crew member ID.
		if (actor.IDRef == -1)
		{
			guiComp.Change(gameStaticDB.CaptainInfo.Icons[1]);
		}
		else
		{
			CrewMember cm = gameDB.Crew.GetCrewMemberFromID(actor.IDRef);
			// Crew without an active skill branch show their class icon. Otherwise the branch icon
			// is taken by indexing with the branch enum value.
			if (cm.ActiveBranch == SkillsDB.SkillType.NoSkill)
			{
				CrewClassDB classInfo = gameStaticDB.GetClassFromType(cm.Class);
				guiComp.Change(classInfo.Icons[1]);
			}
			else
			{
				guiComp.Change(SkillsGUISingleton.Instance.SmallUnselectedBranchIcons[(int)cm.ActiveBranch]);
			}
		}
	}

	private void UpdateDeployActorLevel(CombatTextGUIComponent guiComp)
	{
		NewCombatActor actor = GetDeployActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.gameObject.SetActive(false);
		}
		else if (actor.Level == 0)
		{
			guiComp.gameObject.SetActive(false);
		}
		else
		{
			guiComp.gameObject.SetActive(true);
			guiComp.Change(actor.Level.ToString());
		}
	}

	private void UpdateDeployActorHealth(CombatTextGUIComponent guiComp)
	{
		NewCombatActor actor = GetDeployActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		guiComp.gameObject.SetActive(true);
		// HP is rounded up, so an actor at 0.3 HP shows 1 instead of 0.
		int hp = Mathf.CeilToInt(actor.HP);
		guiComp.Change(hp.ToString());
	}

	private void UpdateDeployActorHealthLong(CombatTextGUIComponent guiComp)
	{
		NewCombatActor actor = GetDeployActorFromComponent(guiComp);
		if (actor == null)
			guiComp.Change(string.Empty);
		else
		{
			int hp = Mathf.CeilToInt(actor.HP);
			int maxHp = Mathf.CeilToInt(CombatUtils.GetMaxHealth(actor));
			// HPString is a format string that receives the rounded current HP and max HP, for
			// example 15 and 40.
			guiComp.Change(string.Format(CombatGUISingleton.Instance.HPString, hp.ToString(), maxHp.ToString()));
		}
	}

	private void UpdateDeployActorHealthBar(CombatHealthBarGUIComponent guiComp)
	{
		NewCombatActor actor = GetDeployActorFromComponent(guiComp);
		if (actor == null)
			guiComp.SetHealth(0f, 1f);
		else
		{
			float currentHP = actor.HP;
			float maxHP = CombatUtils.GetMaxHealth(actor);
			// The fill is a plain ratio: 15 of 40 HP gives 0.375.
			guiComp.SetHealth(currentHP / maxHP, 1f);
		}
	}

	/// <summary>
	/// Finds the anchor for the deployment window by sea flag, selected parent index and parent
	/// count. On deck the count is fixed at 3. With no parent selected, index 0 is used. Returns
	/// null when no anchor entry matches.
	/// </summary>
	private Transform GetDeploymentWindowParentTransform()
	{
		bool onSea = CombatUtils.IsCombatOnSea();
		int index = (ParentActorSelected == -1) ? 0 : ParentActorSelected;
		int actorCount = onSea ? CombatUtils.GetActorCards(NewCombatManager.CombatSide.Player).Count : 3;
		DeployActorTransform tf = DeploymentBaseObjects.Slinq().FirstOrDefault(d => (d.onSea == onSea) && (d.parentIndex == index) && (d.parentsCount == actorCount));
		if (tf == null)
			return null;
		return tf.Object.transform;
	}

	private void UpdateDeploymentWindow(CombatSpriteGUIComponent guiComp)
	{
		// The window also stays hidden while animations run, even during deployment.
		bool onDeployment = (CombatManager.Result == NewCombatManager.CombatResult.Deployment) && !IsAnimationBusy();
		guiComp.gameObject.SetActive(onDeployment);
		if (onDeployment)
		{
			// The window is re-parented on every refresh so it follows the selected card.
			// Resetting localPosition snaps it onto the new anchor.
			guiComp.transform.parent = GetDeploymentWindowParentTransform();
			guiComp.transform.localPosition = Vector3.zero;
		}
	}

	private bool CanDeployActorBeAssigned(NewCombatActor actor)
	{
		// Assignment rule: on deck, a parent index past the player cards means an empty deck slot,
		// which can always take one crew member, while an existing deck card cannot; -1, no card
		// selected, takes nobody. At sea, each selected ship card holds at most 3 crew, so with 2
		// already assigned one more fits.
		List<NewCombatActor> cards = CombatUtils.GetActorCards(NewCombatManager.CombatSide.Player);
		bool onSea = CombatUtils.IsCombatOnSea();
		if (ParentActorSelected == -1)
			return false;
		if (ParentActorSelected >= cards.Count)
			return !onSea;
		if (!onSea)
			return false;
		// Counts every combat actor whose parent is the selected ship card, whichever actor is
		// being assigned.
		int assignedActorsCount = CombatManager.Actors.Slinq().Count(a => a.IDParentActor == cards[ParentActorSelected].ID);
		return (assignedActorsCount < 3);
	}

	/// <summary>
	/// Unassigning is blocked by the CantUnassign lock, by a null actor, or by the actor being in
	/// UndeployableActors.
	/// </summary>
	private bool CanDeployedActorBeUnassigned(NewCombatActor actor)
	{
		if (CantUnassign || actor == null)
			return false;
		return !UndeployableActors.Contains(actor);
	}

	/// <summary>
	/// Hidden without a valid deploy selection. The sprite and the tooltip use the same
	/// canBeAssigned value, so they cannot disagree.
	/// </summary>
	private void UpdateAssignBack(CombatSpriteGUIComponent guiComp)
	{
		if ((DeployActorSelected == -1) || (DeployActorSelected >= DeployableActors.Count))
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		guiComp.gameObject.SetActive(true);

		NewCombatActor actor = DeployableActors[DeployActorSelected];
		bool canBeAssigned = CanDeployActorBeAssigned(actor) && !CantAssign;
		if (canBeAssigned)
		{
			if (StaticObjectHighlight == guiComp.gameObject)
				guiComp.Change(CombatGUISingleton.Instance.AssignSelected);
			else
				guiComp.Change(CombatGUISingleton.Instance.AssignUnselected);
		}
		else
			guiComp.Change(CombatGUISingleton.Instance.AssignDisabled);

		StringBuilder sb = new StringBuilder(100);
		// There are four tooltips, one for each combination of sea or deck and assignable or not.
		if (CombatUtils.IsCombatOnSea())
		{
			if (canBeAssigned)
				sb.Append(GetFilledTooltip(tp_COMBATDEPLOYMENTASSIGN_00, actor.Name));
			else
				sb.Append(GetTooltip(tp_COMBATDEPLOYMENTASSIGN_02));
		}
		else
		{
			if (canBeAssigned)
				sb.Append(GetFilledTooltip(tp_COMBATDEPLOYMENTASSIGN_01, actor.Name));
			else
				sb.Append(GetTooltip(tp_COMBATDEPLOYMENTASSIGN_03));
		}
		guiComp.SetTooltipText(sb.ToString());
	}

	private void UpdateAssignOverlay(CombatSpriteGUIComponent guiComp)
	{
		if ((DeployActorSelected == -1) || (DeployActorSelected >= DeployableActors.Count))
		{
			guiComp.gameObject.SetActive(false);
			return;
		}

		NewCombatActor actor = DeployableActors[DeployActorSelected];
		bool canBeAssigned = CanDeployActorBeAssigned(actor) && !CantAssign;
		// Like the other overlays, this checks the parent object for hover, because the overlay
		// sits on top of the button.
		guiComp.gameObject.SetActive((StaticObjectHighlight != guiComp.transform.parent.gameObject) && canBeAssigned && BlinkAssign);
	}

	private void UpdateAssignText(CombatTextGUIComponent guiComp)
	{
		// An invalid selection only greys the text out. The text stays visible, while the back is
		// hidden by its own callback.
		if ((DeployActorSelected == -1) || (DeployActorSelected >= DeployableActors.Count))
		{
			guiComp.ChangeColor(CombatGUISingleton.Instance.DisabledColor);
			return;
		}

		NewCombatActor actor = DeployableActors[DeployActorSelected];
		bool canBeAssigned = CanDeployActorBeAssigned(actor) && !CantAssign;
		if (canBeAssigned)
		{
			if (StaticObjectHighlight == guiComp.gameObject)
				guiComp.ChangeColor(CombatGUISingleton.Instance.SelectedColor);
			else
				guiComp.ChangeColor(CombatGUISingleton.Instance.UnselectedColor);
		}
		else
			guiComp.ChangeColor(CombatGUISingleton.Instance.DisabledColor);
	}

	private void UpdateUnassignBack(CombatSpriteGUIComponent guiComp)
	{
		// The target is the deployed actor whose ID equals ActorSelected. If there is none, the
		// button is hidden.
		NewCombatActor actor = CombatManager.Actors.Slinq().FirstOrDefault(a => a.ID == ActorSelected);
		if (actor == null)
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		guiComp.gameObject.SetActive(true);

		bool canBeUnassigned = CanDeployedActorBeUnassigned(actor);
		if (!canBeUnassigned)
			guiComp.Change(CombatGUISingleton.Instance.AssignDisabled);
		else if (StaticObjectHighlight == guiComp.gameObject)
			guiComp.Change(CombatGUISingleton.Instance.AssignSelected);
		else
			guiComp.Change(CombatGUISingleton.Instance.AssignUnselected);

		if (canBeUnassigned)
		{
			StringBuilder sb = new StringBuilder(30);
			if (CombatUtils.IsCombatOnSea())
				sb.Append(GetFilledTooltip(tp_COMBATDEPLOYMENTUNASSIGN_00, actor.Name));
			else
				sb.Append(GetFilledTooltip(tp_COMBATDEPLOYMENTUNASSIGN_01, actor.Name));
			guiComp.SetTooltipText(sb.ToString());
		}
		else
		{
			guiComp.SetTooltipText(string.Empty);
			StringBuilder sb = new StringBuilder(30);
			// Other blocked actors, and the captain when no forcing rule applies, share the
			// generic refusal text.
			if (actor.Actor == NewCombatActorSpec.ActorType.Captain)
			{
				// The captain gets a special explanation only when a rule forces the captain
				// onto the field.
				if (CombatManager.SpecialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.CaptainMustBeDeployed) || CombatManager.SpecialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.OnlyCaptainDeployed))
				{
					sb.Append(GetTooltip(tp_COMBATDEPLOYMENTUNASSIGN_03));
				}
				else
				{
					sb.Append(GetTooltip(tp_COMBATDEPLOYMENTUNASSIGN_02));
				}
			}
			else
			{
				sb.Append(GetTooltip(tp_COMBATDEPLOYMENTUNASSIGN_02));
			}
			guiComp.SetTooltipText(sb.ToString());
		}
	}

	private void UpdateUnassignText(CombatTextGUIComponent guiComp)
	{
		// The actor may be null here. CanDeployedActorBeUnassigned returns false for null, so the
		// text is then shown as disabled.
		NewCombatActor actor = CombatManager.Actors.Slinq().FirstOrDefault(a => a.ID == ActorSelected);
		if (!CanDeployedActorBeUnassigned(actor))
			guiComp.ChangeColor(CombatGUISingleton.Instance.DisabledColor);
		else if (StaticObjectHighlight == guiComp.gameObject)
			guiComp.ChangeColor(CombatGUISingleton.Instance.SelectedColor);
		else
			guiComp.ChangeColor(CombatGUISingleton.Instance.UnselectedColor);
	}

	private void UpdateAutoAssignBack(CombatSpriteGUIComponent guiComp)
	{
		if (!CanAutoAssign())
		{
			guiComp.Change(CombatGUISingleton.Instance.AssignDisabled);
			guiComp.SetTooltipText(string.Empty);
			return;
		}

		if (StaticObjectHighlight == guiComp.gameObject)
			guiComp.Change(CombatGUISingleton.Instance.AssignSelected);
		else
			guiComp.Change(CombatGUISingleton.Instance.AssignUnselected);
		guiComp.SetTooltipText(GetTooltip(tp_COMBATDEPLOYMENTAUTOASSIGN_00));
	}

	private void UpdateAutoAssignText(CombatTextGUIComponent guiComp)
	{
		if (!CanAutoAssign())
			guiComp.ChangeColor(CombatGUISingleton.Instance.DisabledColor);
		else if (StaticObjectHighlight == guiComp.gameObject)
			guiComp.ChangeColor(CombatGUISingleton.Instance.SelectedColor);
		else
			guiComp.ChangeColor(CombatGUISingleton.Instance.UnselectedColor);
	}

	/// <summary>
	/// Any undeployable actor blocks auto-assign, as does the CantAutoassign lock.
	/// </summary>
	private bool CanAutoAssign()
	{
		return !CantAutoassign && (UndeployableActors.Count == 0);
	}

	/// <summary>
	/// At sea, the selected card must be valid, none of its assigned actors may be undeployable,
	/// and at least one actor must be assigned to it. On deck, any valid card that is not itself
	/// undeployable can be cleared.
	/// </summary>
	private bool CanClearDeployment()
	{
		if (CantClear)
			return false;

		List<NewCombatActor> cards = CombatUtils.GetActorCards(NewCombatManager.CombatSide.Player);
		if (CombatUtils.IsCombatOnSea())
		{
			if ((ParentActorSelected == -1) || (ParentActorSelected >= cards.Count))
				return false;
			if (UndeployableActors.Slinq().FirstOrDefault(a => a.IDParentActor == cards[ParentActorSelected].ID) != null)
				return false;
			return CombatManager.Actors.Slinq().Count(a => a.IDParentActor == cards[ParentActorSelected].ID) > 0;
		}
		else
		{
			if ((ParentActorSelected == -1) || (ParentActorSelected >= cards.Count))
				return false;
			if (UndeployableActors.Contains(cards[ParentActorSelected]))
				return false;
			return true;
		}
	}

	private bool CanDeployLastUsed()
	{
		// Needs a saved deployment for the current encounter type, and no undeployable actors,
		// since those could clash with a replayed layout.
		return Singleton<DBUtils>.Instance.HasLastDeployment(CombatUtils.GetEncounterType()) && (UndeployableActors.Count == 0);
	}

	private void UpdateClearBack(CombatSpriteGUIComponent guiComp)
	{
		// Clear has no overlay. Its sprite and tooltip both follow CanClearDeployment.
		bool canBeCleared = CanClearDeployment();
		if (canBeCleared)
		{
			if (StaticObjectHighlight == guiComp.gameObject)
				guiComp.Change(CombatGUISingleton.Instance.AssignSelected);
			else
				guiComp.Change(CombatGUISingleton.Instance.AssignUnselected);

			if (CombatUtils.IsCombatOnSea())
				guiComp.SetTooltipText(GetTooltip(tp_COMBATDEPLOYMENTCLEAR_00));
			else
				guiComp.SetTooltipText(GetTooltip(tp_COMBATDEPLOYMENTCLEAR_01));
		}
		else
		{
			guiComp.Change(CombatGUISingleton.Instance.AssignDisabled);
			guiComp.SetTooltipText(string.Empty);
		}
	}

	private void UpdateClearText(CombatTextGUIComponent guiComp)
	{
		// Uses the same rule as UpdateClearBack, so the text color matches the button sprite.
		bool canBeCleared = CanClearDeployment();
		if (canBeCleared)
		{
			if (StaticObjectHighlight == guiComp.gameObject)
				guiComp.ChangeColor(CombatGUISingleton.Instance.SelectedColor);
			else
				guiComp.ChangeColor(CombatGUISingleton.Instance.UnselectedColor);
		}
		else
			guiComp.ChangeColor(CombatGUISingleton.Instance.DisabledColor);
	}

	private void UpdateActorSlotText(CombatTextGUIComponent guiComp)
	{
		// Slot labels exist only during deployment.
		guiComp.gameObject.SetActive(CombatManager.Result == NewCombatManager.CombatResult.Deployment);
	}

	private void UpdateActorSlotOverlay(CombatSpriteGUIComponent guiComp)
	{
		// The slot overlays blink only during deployment, and only when BlinkAllCrewSlots is set.
		guiComp.gameObject.SetActive((CombatManager.Result == NewCombatManager.CombatResult.Deployment) && BlinkAllCrewSlots);
	}

	private void UpdateDeckActorSlotButton(CombatButtonGUIComponent guiComp)
	{
		// Deck slot buttons appear only during deployment on deck, never at sea.
		guiComp.gameObject.SetActive((CombatManager.Result == NewCombatManager.CombatResult.Deployment) && !CombatUtils.IsCombatOnSea());
	}
	#endregion
}
