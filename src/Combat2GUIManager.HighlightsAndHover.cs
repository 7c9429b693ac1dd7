/*
 * Refreshes the combat screen's GUI elements and handles hovering and clicking on them.
 * UpdateGUIComponent sends each tagged component, by its numeric ID, to a per-element update
 * method. The update methods shown here stretch a rope arrow between fastened actors, set actor
 * contour materials and ability highlight sprites, and style the last-used deployment button.
 * Hover handlers return false while an animation is busy. Otherwise they record what is hovered in
 * shared highlight fields such as CommandBeingHovered, ActorHighlight and StaticObjectHighlight,
 * and pass the same IDs the switch uses to SetComponentsDirty. Sprite and text clicks are
 * forwarded to the actor button that owns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq;
using UnityEngine;

public partial class Combat2GUIManager : GUIManager
{
	/// <summary>
	/// Each rope component shows the Fastened status whose position in the filtered list equals its
	/// UIIndex. For example, with two Fastened statuses, UIIndex 0 and 1 are drawn and UIIndex 2 is
	/// hidden with an empty tooltip. The arrow runs from the causer's GUI ID 99 child to the
	/// target's GUI ID 99 child.
	/// </summary>
	private void UpdateFastenRope(CombatSpriteGUIComponent guiComp)
	{
		// The filter keeps the order of CombatManager.Statuses, so a rope slot keeps the same
		// status for as long as that order holds.
		NewCombatStatus[] array = (from s in CombatManager.Statuses
			where s.Status == NewCombatStatusSpec.StatusType.Fastened
			select s).ToList().ToArray();
		
		ArrowGUIController component = guiComp.GetComponent<ArrowGUIController>();
		// The tooltip sits on the arrow's pivot, not on the rope object, and every exit path below
		// sets it.
		TooltipComponent component2 = component.ArrowPivot.GetComponent<TooltipComponent>();
		
		// Surplus rope slots are switched off and their tooltip is cleared, so nothing stale shows
		// on hover.
		if (guiComp.UIIndex >= array.Length)
		{
			guiComp.gameObject.SetActive(value: false);
			component2.TooltipText = string.Empty;
			return;
		}
		
		guiComp.gameObject.SetActive(value: true);
		NewCombatStatus status = array[guiComp.UIIndex];

		// FirstOrDefault gives null when no actor carries the ID. Either missing end hides the
		// rope the same way an unused slot is hidden.
		NewCombatActor actor = CombatManager.Actors.FirstOrDefault((NewCombatActor a) => a.ID == status.IDCauser);
		NewCombatActor actor2 = CombatManager.Actors.FirstOrDefault((NewCombatActor a) => a.ID == status.IDTarget);

		if (actor == null || actor2 == null)
		{
			guiComp.gameObject.SetActive(value: false);
			component2.TooltipText = string.Empty;
			return;
		}
		
		// Only the causer end goes through GetActorOrParent. The target end uses the target
		// actor's own object.
		GameObject actorGameObjectFromActor = GetActorGameObjectFromActor(CombatUtils.GetActorOrParent(actor));
		GameObject gameObject = ExtensionMethods.GetAllComponentsInChildren<GUIComponent>(actorGameObjectFromActor).Slinq().First((GUIComponent c) =>  c.GetGuiID() == 99)
			.gameObject;
		GameObject actorGameObjectFromActor2 = GetActorGameObjectFromActor(actor2);
		GameObject gameObject2 = ExtensionMethods.GetAllComponentsInChildren<GUIComponent>(actorGameObjectFromActor2).Slinq().First((GUIComponent c) => c.GetGuiID() == 99)
			.gameObject;
		
		// Both ends are world positions taken from the marker children.
		component.SetArrowStart(gameObject.transform.position);
		component.SetArrowEnd(gameObject2.transform.position);
		
		BoxCollider2D component3 = component.ArrowPivot.GetComponent<BoxCollider2D>();
		// These lines read ArrowPoint after SetArrowStart and SetArrowEnd have run. The box spans
		// from the pivot to the point. For example, ArrowPoint at local x 4 gives collider offset
		// (2, 0) and size (4, 0.2).
		component3.offset = new Vector2(component.ArrowPoint.transform.localPosition.x * 0.5f, 0f);
		component3.size = new Vector2(component.ArrowPoint.transform.localPosition.x, 0.2f);

		// The rope's own GUI ID 104 child supplies the visual. Its parent is centred at half the
		// point's x and scaled in x to a quarter of it. With x = 4, num is 2, so the parent sits
		// at local x 2 with x scale 1.
		GUIComponent guiComponentFromType = ExtensionMethods.GetAllComponentsInChildren<GUIComponent>(guiComp.gameObject).Slinq().First((GUIComponent c) =>  c.GetGuiID() == 104);
		float num = component.ArrowPoint.transform.localPosition.x * 0.5f;
		guiComponentFromType.transform.parent.localPosition = new Vector3(num, 0f, 0f);
		guiComponentFromType.transform.parent.localScale = new Vector3(num * 0.5f, 0.2f, 1f);

		// The builder stays empty outside Deployment and Going. Its empty string then clears the
		// tooltip for the other combat results.
		var stringBuilder = new System.Text.StringBuilder(50);
		if (CombatManager.Result == NewCombatManager.CombatResult.Deployment || CombatManager.Result == NewCombatManager.CombatResult.Going)
		{
			stringBuilder.AppendLine(GetTooltip(tp_COMBATFASTEN_00));
			stringBuilder.AppendLine(GetTooltip(tp_COMBATFASTEN_01));
			stringBuilder.Append(GetTooltip(tp_COMBATFASTEN_02));
		}
		component2.TooltipText = stringBuilder.ToString();
	}

	#region Updating_GUIs

	/// <summary>
	/// Only the actor's first active ability decides the contour. Passing null to ChangeMaterial
	/// removes the contour when no actor is found, the actor has no active abilities, or the actor
	/// has a Dead status.
	/// </summary>
	private void UpdateActorContour(CombatSpriteGUIComponent guiComp)
	{
		NewCombatActor actorFromComponent = GetActorFromComponent(guiComp);
		if (actorFromComponent == null || actorFromComponent.ActiveAbilities.Count == 0 || CombatManager.HasStatus(NewCombatStatusSpec.StatusType.Dead, actorFromComponent.ID))
		{
			guiComp.ChangeMaterial(null);
			return;
		}
		
		NewCombatAbility curActorAbility = actorFromComponent.ActiveAbilities[0];
		// Enumerable.First throws when no entry matches. Every first active ability that reaches
		// this line therefore needs a SpecialAbilityElements entry, even one that turns out to be
		// disabled below.
		SpecialAbilityGUIElements specialAbilityGUIElements = Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements.First((SpecialAbilityGUIElements a) => 
			a.Ability2 == curActorAbility.Ability);

		guiComp.ChangeMaterial(CombatUtils.IsAbilityDisabled(curActorAbility) ? null : specialAbilityGUIElements.ContourMaterial);
	}

	/// <summary>
	/// The candidate list follows the order of SpecialAbilityElements, not the order of the actor's
	/// abilities. Only entries with a CardIcon are kept. For example, an actor with abilities B and
	/// A, against entries A, B and C, shows A's highlight sprite at UIIndex 0 and B's at UIIndex 1.
	/// </summary>
	private void UpdateActorAbilityHighlight(CombatSpriteGUIComponent guiComp)
	{
		// A component without a sprite object is left untouched, not cleared.
		if (guiComp.UISpriteObject == null)
		{
			return;
		}
		
		NewCombatActor actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(null);
			return;
		}

		List<SpecialAbilityGUIElements> list = (from a in Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements
			where actor.ActiveAbilities.Slinq().Count((NewCombatAbility ab) => ab.Ability == a.Ability2) > 0 && a.CardIcon != null
			select a).ToList();
		
		// Slots at or beyond the number of matching entries are blanked.
		if (guiComp.UIIndex >= list.Count)
		{
			guiComp.Change(null);
			return;
		}

		// This picks the ability at UIIndex, then the first entry for that ability. With distinct
		// Ability2 values this is list[UIIndex]. If two entries share an ability, the earlier
		// entry's sprite is used for both slots.
		List<NewCombatAbilitySpec.AbilityType> abilitiesWithIcons = list.Slinq().Select((SpecialAbilityGUIElements a) => 
			a.Ability2).ToList();
		
		SpecialAbilityGUIElements specialAbilityGUIElements = list.Slinq()
			.FirstOrDefault((SpecialAbilityGUIElements a) => a.Ability2 == abilitiesWithIcons[guiComp.UIIndex]);
		
		if (specialAbilityGUIElements == null)
		{
			guiComp.Change(null);
			return;
		}
		
		guiComp.Change(specialAbilityGUIElements.HighlightEffectSprite);
	}

	/// <summary>
	/// There are three looks. The selected sprite shows while StaticObjectHighlight is this
	/// GameObject, the unselected sprite shows when deploying the last-used set is allowed, and the
	/// disabled sprite shows otherwise. The disabled tooltip is filled with the encounter type's
	/// name.
	/// </summary>
	private void UpdateLastUsedBack(CombatSpriteGUIComponent guiComp)
	{
		bool flag = CanDeployLastUsed();
		
		if (flag)
		{
			// OnLastUsedHover passes the button's GameObject to HighlightStatic. The selected look
			// therefore appears only when this sprite lives on that same GameObject.
			if (StaticObjectHighlight == guiComp.gameObject)
			{
				guiComp.Change(Singleton<CombatGUISingleton>.Instance.AssignSelected);
			}
			else
			{
				guiComp.Change(Singleton<CombatGUISingleton>.Instance.AssignUnselected);
			}
		
			guiComp.SetTooltipText(GetTooltip(tp_COMBATDEPLOYMENTLASTUSED_00));
		}
		else
		{
			guiComp.Change(Singleton<CombatGUISingleton>.Instance.AssignDisabled);
			guiComp.SetTooltipText(GetFilledTooltip(tp_COMBATDEPLOYMENTLASTUSED_01, new[] { CombatUtils.GetEncounterType().ToString() }));
		}
	}

	/// <summary>
	/// Applies the same three-state rule as UpdateLastUsedBack, using colours in place of sprites,
	/// and leaves the tooltip alone.
	/// </summary>
	private void UpdateLastUsedText(CombatTextGUIComponent guiComp)
	{
		bool flag = CanDeployLastUsed();
		
		if (flag)
		{
			if (StaticObjectHighlight == guiComp.gameObject)
			{
				guiComp.ChangeColor(Singleton<CombatGUISingleton>.Instance.SelectedColor);
			}
			else
			{
				guiComp.ChangeColor(Singleton<CombatGUISingleton>.Instance.UnselectedColor);
			}
		}
		else
		{
			guiComp.ChangeColor(Singleton<CombatGUISingleton>.Instance.DisabledColor);
		}
	}
	
	/// <summary>
	/// The cast in each case must match the component type registered under that ID, or it throws
	/// InvalidCastException. IDs without a case, such as the marker IDs 99 and 104 used by the
	/// rope, fall through and are left unchanged.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch (comp.ID)
		{
		case 0:
			UpdateBackground((CombatSpriteGUIComponent)comp.component);
			break;
		case 1:
			UpdateRandomConditionName((CombatTextGUIComponent)comp.component);
			break;
		case 2:
			UpdateRandomConditionDescription((CombatTextGUIComponent)comp.component);
			break;
		case 3:
			UpdateVictoryConditionDescription((CombatTextGUIComponent)comp.component);
			break;
		case 4:
			UpdateRoundDescription((CombatTextGUIComponent)comp.component);
			break;
		case 9:
			UpdateCommandBackground((CombatSpriteGUIComponent)comp.component);
			break;
		case 10:
			UpdateCommandBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 88:
			UpdateCommandOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 11:
			UpdateCommandName((CombatTextGUIComponent)comp.component);
			break;
		case 12:
			UpdateCommandDescription((CombatTextGUIComponent)comp.component);
			break;
		case 14:
			UpdateActorBackground((CombatSpriteGUIComponent)comp.component);
			break;
		case 85:
			UpdateActorOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 15:
			UpdateActorName((CombatTextGUIComponent)comp.component);
			break;
		case 16:
			UpdateActorImage((CombatSpriteGUIComponent)comp.component);
			break;
		case 17:
			UpdateActorSilhouette((CombatSpriteGUIComponent)comp.component);
			break;
		case 18:
			UpdateActorClass((CombatTextGUIComponent)comp.component);
			break;
		case 19:
			UpdateActorAge((CombatTextGUIComponent)comp.component);
			break;
		case 20:
			UpdateActorHealthBar((CombatHealthBarGUIComponent)comp.component);
			break;
		case 21:
			UpdateActorHealth((CombatTextGUIComponent)comp.component);
			break;
		case 22:
			UpdateActorAbilityIcon((CombatSpriteGUIComponent)comp.component);
			break;
		case 23:
			UpdateActorAbilityName((CombatTextGUIComponent)comp.component);
			break;
		case 24:
			UpdateActorAbilityDescription((CombatTextGUIComponent)comp.component);
			break;
		case 25:
			UpdateActorClassIcon((CombatSpriteGUIComponent)comp.component);
			break;
		case 26:
			UpdateActorLevelBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 27:
			UpdateActorLevel((CombatTextGUIComponent)comp.component);
			break;
		case 28:
			UpdateActorAbilityBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 29:
			UpdateActorDiceSide((CombatSpriteGUIComponent)comp.component);
			break;
		case 31:
			UpdateActorDiceIcon((CombatSpriteGUIComponent)comp.component);
			break;
		case 87:
			UpdateActorDiceOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 33:
			UpdateContinueBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 84:
			UpdateContinueOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 34:
			UpdateContinueText((CombatTextGUIComponent)comp.component);
			break;
		case 36:
			UpdateMenuBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 37:
			UpdateMenuText((CombatTextGUIComponent)comp.component);
			break;
		case 39:
			UpdateRetreatBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 40:
			UpdateRetreatText((CombatTextGUIComponent)comp.component);
			break;
		case 42:
			UpdateDeployActorBackground((CombatSpriteGUIComponent)comp.component);
			break;
		case 82:
			UpdateDeployActorOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 43:
			UpdateDeployActorName((CombatTextGUIComponent)comp.component);
			break;
		case 44:
			UpdateDeployActorClass((CombatSpriteGUIComponent)comp.component);
			break;
		case 45:
			UpdateDeployActorLevel((CombatTextGUIComponent)comp.component);
			break;
		case 46:
			UpdateDeployActorHealthLong((CombatTextGUIComponent)comp.component);
			break;
		case 47:
			UpdateDeployActorHealth((CombatTextGUIComponent)comp.component);
			break;
		case 48:
			UpdateDeployActorHealthBar((CombatHealthBarGUIComponent)comp.component);
			break;
		case 50:
			UpdateDeploymentWindow((CombatSpriteGUIComponent)comp.component);
			break;
		case 52:
			UpdateAssignBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 90:
			UpdateAssignOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 53:
			UpdateAssignText((CombatTextGUIComponent)comp.component);
			break;
		case 55:
			UpdateUnassignBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 56:
			UpdateUnassignText((CombatTextGUIComponent)comp.component);
			break;
		case 58:
			UpdateAutoAssignBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 59:
			UpdateAutoAssignText((CombatTextGUIComponent)comp.component);
			break;
		case 61:
			UpdateClearBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 62:
			UpdateClearText((CombatTextGUIComponent)comp.component);
			break;
		case 63:
			UpdateActorSlotText((CombatTextGUIComponent)comp.component);
			break;
		case 83:
			UpdateActorSlotOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 64:
			UpdatePhaseName((CombatTextGUIComponent)comp.component);
			break;
		case 70:
			UpdateEndPopupBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 71:
			UpdateEndPopupName((CombatTextGUIComponent)comp.component);
			break;
		case 72:
			UpdateEndPopupTitle((CombatTextGUIComponent)comp.component);
			break;
		case 73:
			UpdateEndPopupDescription((CombatTextGUIComponent)comp.component);
			break;
		case 74:
			UpdateEndPopupCloseBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 89:
			UpdateEndPopupCloseOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 75:
			UpdateEndPopupCloseText((CombatTextGUIComponent)comp.component);
			break;
		case 13:
			UpdateStatusOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 86:
			UpdateStatusOverlayTop((CombatSpriteGUIComponent)comp.component);
			break;
		case 77:
			UpdateStatusRadialMask((CombatSpriteGUIComponent)comp.component);
			break;
		case 78:
			UpdateStatusIcon((CombatSpriteGUIComponent)comp.component);
			break;
		case 79:
			UpdateStaticStatusIcon((CombatSpriteGUIComponent)comp.component);
			break;
		case 80:
			UpdateDeckActorSlotButton((CombatButtonGUIComponent)comp.component);
			break;
		case 81:
			UpdateDeckActorSlotBox((CombatSpriteGUIComponent)comp.component);
			break;
		case 92:
			UpdateHelp((CombatSpriteGUIComponent)comp.component);
			break;
		case 93:
			UpdateLockedActorOverlay((CombatSpriteGUIComponent)comp.component);
			break;
		case 94:
			UpdateCommandEffectNoise((CombatSpriteGUIComponent)comp.component);
			break;
		case 95:
			UpdateCommandEffectIcon((CombatSpriteGUIComponent)comp.component);
			break;
		case 96:
			UpdateCommandEffectValue((CombatTextGUIComponent)comp.component);
			break;
		case 97:
			UpdateActorTransformParent((CombatSpriteGUIComponent)comp.component);
			break;
		// ID 98 is the rope. Several ropes can share it, each told apart by its UIIndex.
		case 98:
			UpdateFastenRope((CombatSpriteGUIComponent)comp.component);
			break;
		case 100:
			UpdateActorContour((CombatSpriteGUIComponent)comp.component);
			break;
		case 103:
			UpdateActorAbilityHighlight((CombatSpriteGUIComponent)comp.component);
			break;
		case 106:
			UpdateLastUsedBack((CombatSpriteGUIComponent)comp.component);
			break;
		case 107:
			UpdateLastUsedText((CombatTextGUIComponent)comp.component);
			break;
		}
	}
	/// <summary>
	/// The override has an empty body, so calling it on this class updates nothing.
	/// </summary>
	protected override void UpdateAllGUIComponents()
	{
	}
	#endregion

	#region Updating_Hover
	/// <summary>
	/// The owning actor button gets the hover animation whatever the sprite's type. Only
	/// StatusOverlay sprites go on to actor hover handling.
	/// </summary>
	public bool OnHover(CombatSpriteGUIComponent guiComp)
	{
		if (IsAnimationBusy())
		{
			return false;
		}
		
		CombatButtonGUIComponent actorButtonComponentFromComponent = GetActorButtonComponentFromComponent(guiComp);
		if (actorButtonComponentFromComponent != null)
		{
			AnimationController.OnHover(actorButtonComponentFromComponent);
		}
		
		switch (guiComp.GUIType)
		{
		case CombatGUIType.StatusOverlay:
			return OnActorHover(actorButtonComponentFromComponent);
		}
		
		return false;
	}

	/// <summary>
	/// Ability name text acts as part of its actor's button, so hovering it counts as hovering the
	/// actor.
	/// </summary>
	public bool OnHover(CombatTextGUIComponent guiComp)
	{
		if (IsAnimationBusy())
		{
			return false;
		}
		
		CombatButtonGUIComponent actorButtonComponentFromComponent = GetActorButtonComponentFromComponent(guiComp);
		if (actorButtonComponentFromComponent != null)
		{
			AnimationController.OnHover(actorButtonComponentFromComponent);
		}
		
		switch (guiComp.GUIType)
		{
		case CombatGUIType.ActorAbilityName:
			return OnActorHover(actorButtonComponentFromComponent);
		}
		
		return false;
	}
	
	/// <summary>
	/// The hover animation runs before the type dispatch, so button types without a case still
	/// animate but return false.
	/// </summary>
	public bool OnHover(CombatButtonGUIComponent guiComp)
	{
		if (IsAnimationBusy())
		{
			return false;
		}
		
		AnimationController.OnHover(guiComp);

		switch (guiComp.GUIType)
		{
		case CombatGUIType.CommandButton:
			return OnCommandHover(guiComp);
		case CombatGUIType.ActorDiceSideButton:
			return OnActorDiceSideHover(guiComp);
		case CombatGUIType.ActorDiceButton:
			return OnActorDiceHover(guiComp);
		case CombatGUIType.ContinueButton:
			return OnContinueHover(guiComp);
		case CombatGUIType.MenuButton:
			return OnMenuHover(guiComp);
		case CombatGUIType.RetreatButton:
			return OnRetreatHover(guiComp);
		case CombatGUIType.ActorButton:
			return OnActorHover(guiComp);
		case CombatGUIType.DeployActorButton:
			return OnDeployActorHover(guiComp);
		case CombatGUIType.AssignButton:
			return OnAssignHover(guiComp);
		case CombatGUIType.UnassignButton:
			return OnUnassignHover(guiComp);
		case CombatGUIType.AutoAssignButton:
			return OnAutoAssignHover(guiComp);
		case CombatGUIType.ClearButton:
			return OnClearHover(guiComp);
		case CombatGUIType.EndPopupCloseButton:
			return OnEndPopupCloseHover(guiComp);
		case CombatGUIType.DeckActorSlotButton:
			return OnDeckActorSlotHover(guiComp);
		case CombatGUIType.HelpButton:
			return OnHelpHover(guiComp);
		case CombatGUIType.LastUsedButton:
			return OnLastUsedHover(guiComp);
		}
		return false;
	}

	/// <summary>
	/// Unlike HighlightStatic, this sets the highlight directly and marks only the help components
	/// (ID 92) dirty. The result depends on whether a tutorial popup can be shown.
	/// </summary>
	private bool OnHelpHover(CombatButtonGUIComponent guiComp)
	{
		StaticObjectHighlight = guiComp.gameObject;
		
		SetComponentsDirty(92);
		
		return SimEventManager.CanShowTutorialPopup();
	}

	/// <summary>
	/// A missing or alternative command returns false before any hover state changes. Otherwise
	/// actor hover and dice-side highlight are cleared. Command IDs 10, 9 and 88 (back, background,
	/// overlay) and actor IDs 14, 85, 16, 20 and 21 (background, overlay, image, health bar,
	/// health) are marked dirty.
	/// </summary>
	private bool OnCommandHover(CombatButtonGUIComponent guiComp)
	{
		bool alternative;
		NewCombatCommand commandFromGUIComponent = GetCommandFromGUIComponent(guiComp, out alternative);
		if (commandFromGUIComponent == null || alternative)
		{
			return false;
		}
		
		CommandBeingHovered = commandFromGUIComponent;
		CommandHighlight = guiComp.UIIndex;
		ActorBeingHovered = null;
		ActorHighlight = -1;
		ActorDiceSideHighlight = -1;
		SetComponentsDirty(10);
		SetComponentsDirty(9);
		SetComponentsDirty(88);
		SetComponentsDirty(14);
		SetComponentsDirty(85);
		SetComponentsDirty(16);
		SetComponentsDirty(20);
		SetComponentsDirty(21);
		return IsCommandHighlight(commandFromGUIComponent);
	}

	/// <summary>
	/// The comparison with ActorDiceSideHighlight has to run before that field is reassigned at
	/// 571. Otherwise the index would always match. The timer restarts when it holds float.MaxValue
	/// or when the pointer moves to a different side index, and staying on the same side keeps the
	/// running time.
	/// </summary>
	private bool OnActorDiceSideHover(CombatButtonGUIComponent guiComp)
	{
		bool inDeployment;
		NewCombatActor actorFromComponent = GetActorFromComponent(guiComp, out inDeployment);
		if (actorFromComponent == null)
		{
			return false;
		}
		
		if (DiceHighlightTime == float.MaxValue || ActorDiceSideHighlight != guiComp.UIIndex)
		{
			DiceHighlightTime = Time.realtimeSinceStartup;
		}
		
		CommandBeingHovered = null;
		CommandHighlight = -1;
		ActorBeingHovered = actorFromComponent;
		ActorHighlight = actorFromComponent.ID;
		ActorDiceSideHighlight = guiComp.UIIndex;
		ActorDiceSideHighlightOnDeployWindow = inDeployment;
		// This runs after the new actor, side and deploy-window fields are assigned.
		UpdateHoveredDiceSideCommand();
		SetComponentsDirty(14);
		SetComponentsDirty(29);
		SetComponentsDirty(10);
		SetComponentsDirty(9);
		SetComponentsDirty(88);
		// The hover is reported as active only while the special input case is ClickOnDiceSide.
		return CurrentSpecialCase == SpecialInputCaseType.ClickOnDiceSide;
	}

	/// <summary>
	/// The static highlight is set before any check, so the die looks highlighted even when the
	/// hover is rejected. True needs no special case, switching allowed, an actor that has not
	/// rolled (RollIndex is -1), and UIIndex inside its dice. For example, with 2 dice, UIIndex 2
	/// returns false.
	/// </summary>
	private bool OnActorDiceHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		bool flag = CurrentSpecialCase == SpecialInputCaseType.None && !CantSwitchDice;
		if (!flag)
		{
			return false;
		}
		
		NewCombatActor actor = GetActorFromComponent(guiComp);
		if (actor == null || actor.RollIndex != -1 || guiComp.UIIndex >= actor.Dices.Count)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Unlike OnMenuHover, the highlight moves here only when continuing is possible. Otherwise
	/// StaticObjectHighlight keeps its previous object.
	/// </summary>
	private bool OnContinueHover(CombatButtonGUIComponent guiComp)
	{
		if (!CombatManager.IsCombatFinished() && CanClickContinue() && !CantContinue)
		{
			HighlightStatic(guiComp.gameObject);
			return true;
		}
		
		return false;
	}

	private bool OnMenuHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		return SimEventManager.CanShowMenu();
	}

	private bool OnRetreatHover(CombatButtonGUIComponent guiComp)
	{
		if (!CombatManager.IsCombatFinished() && CanClickRetreat())
		{
			HighlightStatic(guiComp.gameObject);
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// During deployment with CantSelectDeployedActors set, actors already in CombatManager.Actors
	/// are not hovered. Actors still waiting to deploy hover normally.
	/// </summary>
	private bool OnActorHover(CombatButtonGUIComponent guiComp)
	{
		NewCombatActor actorFromComponent = GetActorFromComponent(guiComp);
		if (actorFromComponent == null)
		{
			return false;
		}
		
		if (CombatManager.Result == NewCombatManager.CombatResult.Deployment && CantSelectDeployedActors && 
			CombatManager.Actors.Contains(actorFromComponent))
		{
			return false;
		}
		
		CommandBeingHovered = null;
		CommandHighlight = -1;
		ActorBeingHovered = actorFromComponent;
		ActorHighlight = actorFromComponent.ID;
		// Only the side index is reset here. DiceHighlightTime and
		// ActorDiceSideHighlightOnDeployWindow keep their values.
		ActorDiceSideHighlight = -1;
		SetComponentsDirty(14);
		SetComponentsDirty(85);
		SetComponentsDirty(16);
		SetComponentsDirty(20);
		SetComponentsDirty(21);
		return IsActorHighlight(actorFromComponent);
	}

	/// <summary>
	/// The index is stored with no range check and refreshes deploy actor background (42) and
	/// overlay (82).
	/// </summary>
	private bool OnDeployActorHover(CombatButtonGUIComponent guiComp)
	{
		DeployActorHighlight = guiComp.UIIndex;
		SetComponentsDirty(42);
		SetComponentsDirty(82);
		return true;
	}

	private bool OnAssignHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		// DeployActorSelected must be a valid index into DeployableActors, or the indexer throws
		// before the availability check.
		NewCombatActor actor = DeployableActors[DeployActorSelected];
		bool result = CanDeployActorBeAssigned(actor) && !CantAssign;
		return result;
	}

	private bool OnUnassignHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		// If no deployed actor has the ActorSelected ID, null is passed on to
		// CanDeployedActorBeUnassigned.
		NewCombatActor actor = CombatManager.Actors.FirstOrDefault((NewCombatActor a) => a.ID == ActorSelected);
		return CanDeployedActorBeUnassigned(actor);
	}

	private bool OnAutoAssignHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		return CanAutoAssign();
	}

	private bool OnClearHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		return CanClearDeployment();
	}

	private bool OnEndPopupCloseHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		return true;
	}

	private bool OnDeckActorSlotHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		return true;
	}

	private bool OnLastUsedHover(CombatButtonGUIComponent guiComp)
	{
		HighlightStatic(guiComp.gameObject);
		return CanDeployLastUsed();
	}

	/// <summary>
	/// Only one static object is highlighted at a time. Marking the whole static set dirty
	/// refreshes both the previous and the new highlight when both belong to those IDs.
	/// </summary>
	private void HighlightStatic(GameObject obj)
	{
		StaticObjectHighlight = obj;
		SetStaticButtonsDirty();
	}

	
	/// <summary>
	/// The IDs group into dice icon and overlay (31, 87), continue (33, 34, 84), assign (52, 90,
	/// 53), unassign (55, 56), auto-assign (58, 59), clear (61, 62), end popup close (75, 74, 89),
	/// retreat (39, 40), deck slot box (81), menu (36, 37), help (92) and last used (106, 107). A
	/// new element that compares against StaticObjectHighlight needs its IDs added here.
	/// </summary>
	private void SetStaticButtonsDirty()
	{
		SetComponentsDirty(31);
		SetComponentsDirty(87);
		SetComponentsDirty(33);
		SetComponentsDirty(34);
		SetComponentsDirty(84);
		SetComponentsDirty(52);
		SetComponentsDirty(90);
		SetComponentsDirty(53);
		SetComponentsDirty(55);
		SetComponentsDirty(56);
		SetComponentsDirty(58);
		SetComponentsDirty(59);
		SetComponentsDirty(61);
		SetComponentsDirty(62);
		SetComponentsDirty(75);
		SetComponentsDirty(74);
		SetComponentsDirty(89);
		SetComponentsDirty(39);
		SetComponentsDirty(40);
		SetComponentsDirty(81);
		SetComponentsDirty(36);
		SetComponentsDirty(37);
		SetComponentsDirty(92);
		SetComponentsDirty(106);
		SetComponentsDirty(107);
	}
	#endregion

	#region Updating_Clicks
	/// <summary>
	/// Unlike OnHover, the type dispatch runs only when an owning actor button is found. Without
	/// one the click returns false.
	/// </summary>
	public bool OnClick(CombatSpriteGUIComponent guiComp)
	{
		if (IsAnimationBusy())
		{
			return false;
		}
		
		CombatButtonGUIComponent actorButtonComponentFromComponent = GetActorButtonComponentFromComponent(guiComp);
		if (actorButtonComponentFromComponent != null)
		{
			AnimationController.OnClick(actorButtonComponentFromComponent);
			switch (guiComp.GUIType)
			{
			case CombatGUIType.StatusOverlay:
				return OnActorClick(actorButtonComponentFromComponent);
			}
		}
		
		return false;
	}

	/// <summary>
	/// Follows the same rule as the sprite overload: ability name text is clicked through its actor
	/// button, and returns false when no button is found.
	/// </summary>
	public bool OnClick(CombatTextGUIComponent guiComp)
	{
		if (IsAnimationBusy())
		{
			return false;
		}
		
		CombatButtonGUIComponent actorButtonComponentFromComponent = GetActorButtonComponentFromComponent(guiComp);
		if (actorButtonComponentFromComponent != null)
		{
			AnimationController.OnClick(actorButtonComponentFromComponent);
			switch (guiComp.GUIType)
			{
			case CombatGUIType.ActorAbilityName:
				return OnActorClick(actorButtonComponentFromComponent);
			}
		}
		
		return false;
	}
#endregion
}
