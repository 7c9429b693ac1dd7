/*
 * Refreshes the combat screen's actor card widgets, including backgrounds, overlays, names,
 * portraits, health, ability icons and level headings. Each Update method takes one GUI component
 * and resolves the actor it shows through GetActorFromComponent. When there is no actor it blanks
 * or hides the component. Otherwise it writes sprites, text, colors, shader bool properties and
 * tooltips from the actor's state and from CombatManager.Result. Most widgets share one shading
 * rule: they use the shaded color only when IsActorShaded is true and the actor has no
 * full-overlay statuses. The ability icon and ability back methods build the same filtered ability
 * list and index it by UIIndex, so a back and its icon appear in the same slots.
 */
using System;
using System.Linq;
using Smooth.Slinq;
using Smooth.Delegates;

public partial class Combat2GUIManager : GUIManager
{
	#region ACTOR BACKGROUND CARDS
	/// <summary>
	/// Draws the card frame behind an actor. The frame is hidden and its tooltip cleared when the
	/// slot has no actor, so no stale hover text remains.
	/// </summary>
	private void UpdateActorBackground(CombatSpriteGUIComponent guiComp)
	{
		bool atHand;
		// atHand is later used to suppress the highlight and fade flags, so a card that is at hand
		// never shows either.
		var actor = GetActorFromComponent(guiComp, out atHand);
		
		if (actor == null)
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		else guiComp.gameObject.SetActive(true);
		
		// The component is moved under the actor's parent transform and its localPosition is reset
		// to zero, so it sits exactly on its new slot instead of keeping an offset from its old
		// parent.
		var parent = GetActorParentTransform(guiComp);
		if (parent != null)
		{
			guiComp.transform.parent = parent;
			guiComp.transform.localPosition = UnityEngine.Vector3.zero;
		}
		
		var issuerIndex = CombatUtils.GetActorCardIndex(actor);
		// At sea, an enemy's color flag name comes from the CardInfo entry whose CardIndex matches
		// the actor's card index, and First throws if no entry matches. For any other actor
		// paramTrue is empty, and the loop below sets each flag by comparing its name with
		// paramTrue, which turns the color flags off.
		var paramTrue = actor.Side == NewCombatManager.CombatSide.Enemy && CombatUtils.IsCombatOnSea() ? CardInfo.First(c => c.CardIndex == issuerIndex).ColorParamName : string.Empty;
		foreach (var item in AllColorParamNames)
		{
			guiComp.ChangeBoolProperty(item, paramTrue == item);
		}

		// Set card background color	
		if (actor.Side == NewCombatManager.CombatSide.Enemy && !CombatUtils.IsCombatOnSea())
		{
			// In land combat, an enemy's footer color is read from the same CardInfo entry and
			// written to FooterColorProperty.
			var col = CardInfo.First(c => c.CardIndex == issuerIndex).Color;
			guiComp.ChangeColorProperty(FooterColorProperty, col);
		}

		// Set highlight flag
		var highlight = IsActorHighlight(actor);
		guiComp.ChangeBoolProperty("_isHighlight", highlight && !atHand);
		
		// Set fading flag
		var fading = IsActorShaded(actor);
		// The faded flag needs the actor to be shaded, not at hand, and free of full-overlay
		// statuses.
		guiComp.ChangeBoolProperty("_isFaded", fading && !atHand && GetStatusesWithFullOverlay(actor).Count == 0);

		// Set legendary status
		var legendary = CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.SeaCreature) && actor.Level >= 4;
		guiComp.ChangeBoolProperty("_isLegendary", legendary);
		
		// Set tooltip
		if (actor.Actor == NewCombatActorSpec.ActorType.Whaleboat)
		{
			// On a whaleboat card the collider is on only during deployment, so the
			// deployment-slot tooltip can be hovered there. In any other phase the collider is off
			// and the tooltip is empty.
			if (CombatManager.Result == NewCombatManager.CombatResult.Deployment)
			{
				guiComp.GetComponent<UnityEngine.BoxCollider2D>().enabled = true;
				guiComp.SetTooltipText(GetTooltip(tp_COMBATDEPLOYMENTSLOT_00));
			}
			else
			{
				guiComp.GetComponent<UnityEngine.BoxCollider2D>().enabled = false;
				guiComp.SetTooltipText(string.Empty);
			}
		}
		else
		{
			// The tooltip category comes from the ActorCategories entry whose GuiIndex equals this
			// component's UIIndex, not from the actor itself. First throws if no entry has that
			// index.
			var actorCategory = ActorCategories.First(c => c.GuiIndex == guiComp.UIIndex).Category;
			guiComp.SetTooltipText(GetActorTooltip(actor, actorCategory));
		}
	}

	/// <summary>
	/// Builds the hover text for an actor card. It returns an empty string unless the combat phase
	/// is Going or Deployment. The first line depends on the category, and the second line is
	/// always HP over max health. Categories not handled in the switch get no header lines.
	/// </summary>
	private string GetActorTooltip(NewCombatActor actor, NewCombatActorSpec.ActorCategory category)
	{
		var sb = new System.Text.StringBuilder(100);
		if (CombatManager.Result == NewCombatManager.CombatResult.Going || CombatManager.Result == NewCombatManager.CombatResult.Deployment)
		{
			var spec = CombatSpecs.ActorSpecs.First(s => s.Actor == actor.Actor);
			
			switch (category)
			{
				case NewCombatActorSpec.ActorCategory.CrewMember:
				{
					// Crew members get no tooltip at all during deployment; the early return also
					// skips the targeting section below.
					if (CombatManager.Result == NewCombatManager.CombatResult.Deployment)
					{
						return string.Empty;
					}
					
					sb.AppendLine(GetFilledTooltip(tp_COMBATACTOR_00, new[]{ spec.DefaultName.ToBold(), actor.Name, actor.Level.ToString() }));
					sb.Append(GetFilledTooltip(tp_COMBATACTOR_01, new[]{ actor.HP.ToString(), CombatUtils.GetMaxHealth(actor).ToString() }));
					break;
				}
				
				case NewCombatActorSpec.ActorCategory.SeaCreature:
				{
					// A sea creature's Level is cast directly to EnemyAge to name its age.
					var age = (EnemiesDB.EnemyAge) actor.Level;
					// When the actor still has its spec's default name, a shorter template with
					// age and name is used. Otherwise the template also includes the default name.
					if (actor.Name.Equals(spec.DefaultName))
					{
						sb.AppendLine(GetFilledTooltip(tp_COMBATACTOR_04, new[]{ age.ToString(), actor.Name }));
					}
					else
					{
						sb.AppendLine(GetFilledTooltip(tp_COMBATACTOR_03, new[]{ age.ToString(), spec.DefaultName, actor.Name }));
					}
					
					sb.Append(GetFilledTooltip(tp_COMBATACTOR_01, new[]{ actor.HP.ToString(), CombatUtils.GetMaxHealth(actor).ToString() }));
					break;
				}
				
				case NewCombatActorSpec.ActorCategory.Indigenous:
				case NewCombatActorSpec.ActorCategory.PirateGuard:
				{
					// As with sea creatures, a default-named actor uses the short template.
					// Otherwise the class name is shown next to the actor's own name and level.
					if (actor.Name.Equals(spec.DefaultName))
					{
						sb.AppendLine(GetFilledTooltip(tp_COMBATACTOR_05, new[]{ actor.Name, actor.Level.ToString() }));
					}
					else
					{
						sb.AppendLine(GetFilledTooltip(tp_COMBATACTOR_00, new[]{ spec.DefaultName, actor.Name, actor.Level.ToString() }));
					}
					
					sb.Append(GetFilledTooltip(tp_COMBATACTOR_01, new[]{ actor.HP.ToString(), CombatUtils.GetMaxHealth(actor).ToString() }));
					break;
				}
			}

			// The targeting hint is added only while a command is being assigned and this actor is
			// the highlighted one. It also needs the command to target a single actor and this
			// actor to be among its valid targets.
			if (CommandBeingAssigned != null && actor.ID == ActorHighlight)
			{
				var commandSpec = CombatSpecs.CommandSpecs.First(c => c.Command == CommandBeingAssigned.CommandType);
				if (NewCombatTargetSpec.IsCommandTarget(commandSpec.Target) && CombatManager.GetAllSingleTargetsForCommand(CommandBeingAssigned).Contains(actor.ID))
				{
					sb.Append("\n----\n");
					sb.AppendLine(GetFilledTooltip(tp_COMBATACTOR_02, new[]{ commandSpec.Name }));
					sb.Append(GetTooltip(tp_COMBATACTOR_06));
				}
			}
		}
		
		return sb.ToString();
	}
	
	/// <summary>
	/// Shows the blinking overlay on enemy cards. It does nothing if the component has no sprite
	/// object. It is hidden for empty slots and at-hand actors, and shown only while
	/// BlinkEnemyActors is on for an enemy that is not highlighted.
	/// </summary>
	private void UpdateActorOverlay(CombatSpriteGUIComponent guiComp)
	{
		if (guiComp.UISpriteObject == null)
		{
			return;
		}
		
		bool atHand;
		var actor = GetActorFromComponent(guiComp, out atHand);
		
		if (actor == null || atHand)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		
		guiComp.gameObject.SetActive(BlinkEnemyActors && !IsActorHighlight(actor) && actor.Side == NewCombatManager.CombatSide.Enemy);
	}
	
	private void UpdateLockedActorOverlay(CombatSpriteGUIComponent guiComp)
	{
		bool atHand;
		var actor = GetActorFromComponent(guiComp, out atHand);
		
		// The lock overlay is shown only during deployment, for actors listed in
		// UndeployableActors.
		var isUndeployable = actor != null && CombatManager.Result == NewCombatManager.CombatResult.Deployment && UndeployableActors.Contains(actor);
		guiComp.gameObject.SetActive(isUndeployable);
	}
	
	private void UpdateActorName(CombatTextGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		guiComp.Change(CombatUtils.GetActorName(actor));
	}

	private void UpdateActorImage(CombatSpriteGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(null);
			return;
		}
		
		// First throws if the actor type has no entry in ActorsElements. A special card image
		// whose Level equals the actor's level replaces the default card image.
		var actorElements = Singleton<CombatGUISingleton>.Instance.ActorsElements.First(e => e.Actor2 == actor.Actor);
		var specialImage = actorElements.SpecialCardImages.FirstOrDefault(c => c.Level == actor.Level);
		if (specialImage != null)
		{
			guiComp.Change(specialImage.CardImage);
		}
		else
		{
			guiComp.Change(actorElements.CardImage);
		}
		
		// The portrait has a stricter shading rule than the other widgets: it is shaded only when
		// the actor has neither full-overlay nor image-overlay statuses.
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 && GetStatusesWithImageOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
	}
	
	private void UpdateActorSilhouette(CombatSpriteGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		// The silhouette is cleared whenever the actor has any active ability, so it shows only
		// for actors with none.
		if (actor == null || actor.ActiveAbilities.Count > 0)
		{
			guiComp.Change(null);
			return;
		}
		
		var actorElements = Singleton<CombatGUISingleton>.Instance.ActorsElements.First(e => e.Actor2 == actor.Actor);
		guiComp.Change(actorElements.Silhouette);
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
	}
	
	private void UpdateActorClass(CombatTextGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			// With no actor the class text is left as it was, unlike the name and age widgets,
			// which clear theirs.
			return;
		}
		
		var spec = CombatSpecs.GetActorSpec(actor);
		guiComp.Change(spec.DefaultName);
	}
	
	private void UpdateActorAge(CombatTextGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		// Sea creatures show their level as an EnemyAge name. Every other actor shows plain text,
		// for example level 2 becomes "Level 2".
		if (CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.SeaCreature))
		{
			var age = (EnemiesDB.EnemyAge) actor.Level;
			guiComp.Change(EnumUtil<EnemiesDB.EnemyAge>.ToString(age));
		}
		else
		{
			guiComp.Change("Level " + actor.Level);
		}
	}
	
	private void UpdateActorHealthBar(CombatHealthBarGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			// An empty slot shows a health fraction of 0.
			guiComp.SetHealth(0, 1);
			return;
		}
		
		var currentHealth = (float) actor.HP;
		var maxHealth = (float) CombatUtils.GetMaxHealth(actor);
		// The bar takes a fraction of max health. For example, 15 HP of a 20 HP maximum gives
		// 0.75. The division is done in floats, so a max health of zero gives infinity or NaN
		// instead of throwing.
		guiComp.SetHealth(currentHealth / maxHealth, 1.0f);
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
	}
	
	private void UpdateActorHealth(CombatTextGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		// HP is rounded up, so 3.2 shows as 4, and any HP between 0 and 1 shows as 1 instead of 0.
		var currentHealth = UnityEngine.Mathf.CeilToInt(actor.HP);
		guiComp.Change(currentHealth.ToString());
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
	}
	
	private void UpdateActorAbilityIcon(CombatSpriteGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		// Keeps only the SpecialAbilityElements that the actor has active and that have a card
		// icon. The list follows the order of SpecialAbilityElements, not the actor's ability
		// order.
		var abilitiesWithIcons =
			Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements.Where(
				a =>
				actor.ActiveAbilities.Count(ab => ab.Ability == a.Ability2) > 0 && a.CardIcon != null)
			.ToList();
		
		// Each icon component shows the ability at its UIIndex. For example, with two matching
		// abilities, components 0 and 1 show icons and component 2 and above are blanked.
		if (guiComp.UIIndex >= abilitiesWithIcons.Count)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		var allActorAbilities = abilitiesWithIcons.Select(a => a.Ability2).ToList();
		// This looks up the element again by the ability chosen at UIIndex and returns the first
		// element carrying that ability.
		var abilityElements = abilitiesWithIcons.FirstOrDefault(a => a.Ability2 == allActorAbilities[guiComp.UIIndex]);
		if (abilityElements == null)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		guiComp.Change(abilityElements.CardIcon);
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
		
		var sb = new System.Text.StringBuilder(100);
		// The ability tooltip is filled only in the Deployment or Going phase. In other phases an
		// empty string is set, which clears any earlier text.
		if (CombatManager.Result == NewCombatManager.CombatResult.Deployment || CombatManager.Result == NewCombatManager.CombatResult.Going)
		{
			var ability = CombatSpecs.AbilitySpecs.First(s => s.Ability == allActorAbilities[guiComp.UIIndex]);
			sb.AppendLine(GetFilledTooltip(tp_COMBATPLAYERABILITY_00, new[]{ ability.Name }));
			sb.Append(GetFilledTooltip(tp_COMBATPLAYERABILITY_01, new[]{ ability.Description }));
		}
		guiComp.SetTooltipText(sb.ToString());
	}

	private void UpdateStaticStatusIcon(CombatSpriteGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		
		// Loops over every status that has a spec and a static image. For each one it searches the
		// actor and its relatives for an actor that caused that status, then finds the status's
		// target. The icon is shown, and the method returns, as soon as that target's card index
		// equals this component's UIIndex. If no status matches, the icon is hidden after the
		// loop.
		foreach (var curStatus in CombatSpecs.StatusSpecs.Select(s => s.Status).ToList().ToArray())
		{
			var statusImages = Singleton<CombatGUISingleton>.Instance.StatusElements.FirstOrDefault(e => e.Status2 == curStatus);
			if (statusImages == null)
			{
				continue;
			}
			
			if (statusImages.HasStaticImage)
			{
				var actors = CombatUtils.GetActorAndAnyRelative(actor.ID);
				// Only the first causer found among the actor and its relatives is checked for
				// each status.
				var causer = actors.FirstOrDefault(a => CombatManager.HasCausedStatus(curStatus, a.ID));
				
				if (causer != null)
				{
					var causedStatus = CombatManager.Statuses.First(s => s.Status == curStatus && s.IDCauser == causer.ID);
					var target = CombatManager.Actors.First(a => a.ID == causedStatus.IDTarget);
					var cardIndex = CombatUtils.GetActorCardIndex(target);
					if (cardIndex == guiComp.UIIndex)
					{
						guiComp.gameObject.SetActive(true);
						return;
					}
				}
			}
		}
		guiComp.gameObject.SetActive(false);
	}
	#endregion	
	
	#region ENEMY ABILITIES
	/// <summary>
	/// Shows the name of the actor's last active ability. The collider is enabled only when there
	/// is a name, so the tooltip can be hovered only on a filled label.
	/// </summary>
	private void UpdateActorAbilityName(CombatTextGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null || actor.ActiveAbilities.Count == 0)
		{
			guiComp.Change(string.Empty);
			guiComp.SetTooltipText(string.Empty);
			guiComp.GetComponent<UnityEngine.BoxCollider2D>().enabled = false;
			return;
		}
		
		guiComp.GetComponent<UnityEngine.BoxCollider2D>().enabled = true;
		var ability = actor.ActiveAbilities.Last();
		var spec = CombatSpecs.AbilitySpecs.First(s => s.Ability == ability.Ability);
		guiComp.Change(spec.Name);
		
		// The same disabled check picks both the label color (disabled or selected) and the second
		// tooltip line.
		bool disabled = CombatUtils.IsAbilityDisabled(ability);
		guiComp.ChangeColor(disabled ? Singleton<CombatGUISingleton>.Instance.DisabledColor : Singleton<CombatGUISingleton>.Instance.SelectedColor);
		
		var sb = new System.Text.StringBuilder(100);
		sb.AppendLine(GetTooltip(tp_COMBATENEMYABILITY_00));
		sb.Append(disabled ? GetTooltip(tp_COMBATENEMYABILITY_02) : GetTooltip(tp_COMBATENEMYABILITY_01));
		guiComp.SetTooltipText(sb.ToString());
	}
		
	/// <summary>
	/// Uses the same last-ability choice and disabled coloring as UpdateActorAbilityName, but sets
	/// no tooltip.
	/// </summary>
	private void UpdateActorAbilityDescription(CombatTextGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null || actor.ActiveAbilities.Count == 0)
		{
			guiComp.Change(string.Empty);
			return;
		}
			
		var ability = actor.ActiveAbilities.Last();
		var spec = CombatSpecs.AbilitySpecs.First(s => s.Ability == ability.Ability);
		guiComp.Change(spec.Description);
		guiComp.ChangeColor(CombatUtils.IsAbilityDisabled(ability) ? Singleton<CombatGUISingleton>.Instance.DisabledColor : Singleton<CombatGUISingleton>.Instance.SelectedColor);
	}
	#endregion
	
	#region ACTOR HEADINGS
	/// <summary>
	/// Only actors in the Man category get a class icon. Pirate guards get the pirate icon, and an
	/// IDRef of -1 takes the captain icon at index 1. Any other actor is looked up as a crew
	/// member: with no active skill branch it shows its class icon at index 1, otherwise the small
	/// branch icon indexed by the branch enum value. The color is set before the sprite is chosen.
	/// </summary>
	private void UpdateActorClassIcon(CombatSpriteGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null || !CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.Man))
		{
			guiComp.Change(null);
			return;
		}
		
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
		if (CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.PirateGuard))
		{
			guiComp.Change(Singleton<CombatGUISingleton>.Instance.PirateClassIcon);
		}
		else if (actor.IDRef == -1)
		{
			guiComp.Change(gameStaticDB.CaptainInfo.Icons[1]);
		}
		else
		{
			var crew = gameDB.Crew.GetCrewMemberFromID(actor.IDRef);
			if (crew.ActiveBranch == SkillsDB.SkillType.NoSkill)
			{
				var classDB = gameStaticDB.GetClassFromType(crew.Class);
				guiComp.Change(classDB.Icons[1]);
			}
			else
			{
				// The branch enum is cast to int to index SmallUnselectedBranchIcons, so the icon
				// array must follow the SkillType order.
				guiComp.Change(Singleton<SkillsGUISingleton>.Instance.SmallUnselectedBranchIcons[(int)crew.ActiveBranch]);
			}
		}
	}
	
	private void UpdateActorLevelBack(CombatSpriteGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(null);
			return;
		}
		
		// The level background appears only for the Man category, but the shading color is applied
		// either way.
		if (CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.Man))
		{
			guiComp.Change(Singleton<CombatGUISingleton>.Instance.CrewLevelBackground);
		}
		else
		{
			guiComp.Change(null);
		}
		
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
	}
	
	private void UpdateActorLevel(CombatTextGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
			
		// The level number is shown only for the Man category, matching UpdateActorLevelBack, so
		// the number and its background appear together.
		if (CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.Man))
		{
			guiComp.Change(actor.Level.ToString());
		}
		else
		{
			guiComp.Change(string.Empty);
		}
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
	}
	#endregion
	
	#region ABILITY ICONS
	private void UpdateActorAbilityBack(CombatSpriteGUIComponent guiComp)
	{
		var actor = GetActorFromComponent(guiComp);
		if (actor == null)
		{
			guiComp.Change(null);
			return;
		}

		// Must keep the same filter as UpdateActorAbilityIcon. Otherwise a back could appear in a
		// slot with no icon, or an icon could appear with no back.
		var abilitiesWithIcons =
			Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements.Where(
				a =>
				   actor.ActiveAbilities.Count(ab => ab.Ability == a.Ability2) > 0 && a.CardIcon != null)
						.ToList();
		
		if (guiComp.UIIndex >= abilitiesWithIcons.Count)
		{
			// No more abilities, disable this panel
			guiComp.Change(null);
			return;
		}
		
		guiComp.Change(Singleton<CombatGUISingleton>.Instance.StatusCrewBackDefault);
		guiComp.ChangeColor(IsActorShaded(actor) && GetStatusesWithFullOverlay(actor).Count == 0 ? Singleton<CombatGUISingleton>.Instance.ShadedSpriteColor : Singleton<CombatGUISingleton>.Instance.DefaultSpriteColor);
	}
	#endregion
		
	/// <summary>
	/// Asks HighlightManager for the actor's dice side at diceSideIndex as an ActorDiceSide card.
	/// </summary>
	private bool IsActorDiceSideHighlight(NewCombatActor actor, int diceSideIndex)
	{
		var highlighting = HighlightManager.GetHighlightingForCard(actor.ID, diceSideIndex, NewCombatGUIHighlightManager.CardType.ActorDiceSide);
		// Returns true both for None and for a HighlightOnHover side that is currently
		// hovered.
		return highlighting == NewCombatGUIHighlightManager.Highlighting.None || (highlighting == NewCombatGUIHighlightManager.Highlighting.HighlightOnHover && ActorDiceSideHighlight == diceSideIndex);
	}
	
	private bool IsActorDiceSideShaded(NewCombatActor actor, int diceSideIndex)
	{
		var highlighting = HighlightManager.GetHighlightingForCard(actor.ID, diceSideIndex, NewCombatGUIHighlightManager.CardType.ActorDiceSide);
		// A side counts as shaded only when the manager returns Shaded. A HighlightOnHover side
		// that is not hovered is therefore neither highlighted nor shaded.
		return highlighting == NewCombatGUIHighlightManager.Highlighting.Shaded;
	}
}
