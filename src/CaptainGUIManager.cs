/*
 * Runs the captain panel: it keeps hover and selection state in private fields, updates that state
 * from hover and click events raised by button components, and redraws each sprite, text or bar
 * component from the captain's data in gameDB and the static specs in gameStaticDB. Tooltips are
 * built from keyed templates. Event handlers and LateUpdate change state and then call
 * SetComponentsDirty with a CaptainGUIType value. UpdateGUIComponent later dispatches each
 * component by its ID to the matching Update method. OnShowUI, run from both Start and
 * OnLevelLoaded, caches the popup manager and calls Init, which resets selection and marks
 * everything dirty. SetExpanded opens or closes the expanded view and informs
 * NavigationGUICoordinator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

/// <summary>
/// Captain view manager built on GUIManager's dirty-component mechanism; every redraw goes through
/// UpdateGUIComponent below.
/// </summary>
public class CaptainGUIManager : GUIManager
{
	// Component View Types Unique to this View
	public enum CaptainGUIType
	{
		/// <summary>
		/// Components carry these values as integer IDs, and UpdateGUIComponent casts them back.
		/// Reordering or inserting members therefore changes which component lands in which case.
		/// </summary>
		Name,
		Portrait,
		Level,
		Prestige,
		Cash,
		Lay,
		Object,
		Skill,
		Trait,
		Modifier,
		HealthBar,
		WorkingSkillNotification,
		WorkingSkill,
		WorkingSkillUp,
		PointsLeft,
		AssignableFaceSubIconRightButton,
    AssignableFaceButton,
    AssignableDicePopupShield,
    SwitchUI,
    SkillButton,
    SwitchUISprite,
    SkillBox,
    WidgetBackground,
    SkillsNotification,
    HourglassButton,
    CloseButton,
    HourglassIcon,
    CloseIcon,
    WidgetButton,
    PortraitButton,
    HealthBarButton,
    DiceFace,
    DiceValue_OLD,
    DiceValueBack_OLD,
    DiceFaceButton,
    DiceSwitcher,
    DiceSwitcherButton,
    AssignableFaceValueBack_OLD,
    AssignableFaceSubIconRight_OLD,
    AssignableFaceSubIconLeft_OLD,
    AssignableFaceSubIconRightButton_OLD,
    AssignableFaceButton_OLD,
    DicePointsToSpend_OLD,
    ObjectButton,
    HPChangeIcon,
    WorkingSkillChangeIcon,
    AssignableDicePopupBack,
    HealthText,
    XPBar,
    XPText,
    ObjectSlot,
    WorkingSkillUpIcon,
    HelpButton,
    HelpIcon,
    TraitScrollButton,
    TraitScrollIcon,
  }

  /// <summary>
  /// Each tp_ field holds the hash code of a tooltip key, computed once per instance. The hash is
  /// passed to GetTooltip or GetFilledTooltip, and a numbered family such as HP_00 to HP_12 covers
  /// the lines of one breakdown.
  /// </summary>
  private int tp_CAPTAIN_00 = "CAPTAIN_00".GetHashCode();
  private int tp_CAPTAIN_01 = "CAPTAIN_01".GetHashCode();
  private int tp_CAPTAIN_02 = "CAPTAIN_02".GetHashCode();
  private int tp_CAPTAIN_03 = "CAPTAIN_03".GetHashCode();
  private int tp_CAPTAIN_04 = "CAPTAIN_04".GetHashCode();
  private int tp_CAPTAIN_06 = "CAPTAIN_06".GetHashCode();
  private int tp_HP_00 = "HP_00".GetHashCode();
  private int tp_HP_01 = "HP_01".GetHashCode();
  private int tp_HP_02 = "HP_02".GetHashCode();
  private int tp_HP_03 = "HP_03".GetHashCode();
  private int tp_HP_04 = "HP_04".GetHashCode();
  private int tp_HP_05 = "HP_05".GetHashCode();
  private int tp_HP_06 = "HP_06".GetHashCode();
  private int tp_HP_07 = "HP_07".GetHashCode();
  private int tp_HP_08 = "HP_08".GetHashCode();
  private int tp_HP_09 = "HP_09".GetHashCode();
  private int tp_HP_10 = "HP_10".GetHashCode();
  private int tp_HP_11 = "HP_11".GetHashCode();
  private int tp_HP_12 = "HP_12".GetHashCode();
  private int tp_PRESTIGE_00 = "PRESTIGE_00".GetHashCode();
  private int tp_PRESTIGE_01 = "PRESTIGE_01".GetHashCode();
  private int tp_PRESTIGE_02 = "PRESTIGE_02".GetHashCode();
  private int tp_PRESTIGE_03 = "PRESTIGE_03".GetHashCode();
  private int tp_PRESTIGE_04 = "PRESTIGE_04".GetHashCode();
  private int tp_PRESTIGE_05 = "PRESTIGE_05".GetHashCode();
  private int tp_CAPTAINLAY_00 = "CAPTAINLAY_00".GetHashCode();
  private int tp_CAPTAINLAY_01 = "CAPTAINLAY_01".GetHashCode();
  private int tp_TRAIT_00 = "TRAIT_00".GetHashCode();
  private int tp_TRAIT_01 = "TRAIT_01".GetHashCode();
  private int tp_STATE_00 = "STATE_00".GetHashCode();
  private int tp_STATE_01 = "STATE_01".GetHashCode();
  private int tp_WORKINGSKILL_00 = "WORKINGSKILL_00".GetHashCode();
  private int tp_WORKINGSKILL_01 = "WORKINGSKILL_01".GetHashCode();
  private int tp_WORKINGSKILL_02 = "WORKINGSKILL_02".GetHashCode();
  private int tp_WORKINGSKILL_03 = "WORKINGSKILL_03".GetHashCode();
  private int tp_WORKINGSKILL_04 = "WORKINGSKILL_04".GetHashCode();
  private int tp_WORKINGSKILL_05 = "WORKINGSKILL_05".GetHashCode();
  private int tp_WORKINGSKILL_06 = "WORKINGSKILL_06".GetHashCode();
  private int tp_WORKINGSKILL_07 = "WORKINGSKILL_07".GetHashCode();
  private int tp_WORKINGSKILL_08 = "WORKINGSKILL_08".GetHashCode();
  private int tp_WORKINGSKILL_09 = "WORKINGSKILL_09".GetHashCode();
  private int tp_WORKINGSKILL_10 = "WORKINGSKILL_10".GetHashCode();
  private int tp_WORKINGSKILL_11 = "WORKINGSKILL_11".GetHashCode();
  private int tp_WORKINGSKILL_12 = "WORKINGSKILL_12".GetHashCode();
  private int tp_WORKINGSKILL_13 = "WORKINGSKILL_13".GetHashCode();
  private int tp_WORKINGSKILL_14 = "WORKINGSKILL_14".GetHashCode();
  private int tp_WORKINGSKILL_15 = "WORKINGSKILL_15".GetHashCode();
  private int tp_WORKINGSKILL_16 = "WORKINGSKILL_16".GetHashCode();
  private int tp_WORKINGSKILL_17 = "WORKINGSKILL_17".GetHashCode();
  private int tp_WORKINGSKILL_18 = "WORKINGSKILL_18".GetHashCode();
  private int tp_WORKINGSKILLUP_00 = "WORKINGSKILLUP_00".GetHashCode();
  private int tp_CAPTAINSKILLSLOT_00 = "CAPTAINSKILLSLOT_00".GetHashCode();
  private int tp_CAPTAINSKILLSLOT_01 = "CAPTAINSKILLSLOT_01".GetHashCode();
  private int tp_CAPTAINSKILLSLOT_02 = "CAPTAINSKILLSLOT_02".GetHashCode();
  private int tp_SKILLNOTIFICATION_00 = "SKILLNOTIFICATION_00".GetHashCode();
  private int tp_SKILLNOTIFICATION_01 = "SKILLNOTIFICATION_01".GetHashCode();
  private int tp_SKILLNOTIFICATION_02 = "SKILLNOTIFICATION_02".GetHashCode();
  private int tp_OBJECT_00 = "OBJECT_00".GetHashCode();
  private int tp_OBJECT_01 = "OBJECT_01".GetHashCode();
  private int tp_OBJECT_02 = "OBJECT_02".GetHashCode();
  private int tp_OBJECT_03 = "OBJECT_03".GetHashCode();
  private int tp_HOURGLASS_00 = "HOURGLASS_00".GetHashCode();
  private int tp_HOURGLASS_01 = "HOURGLASS_01".GetHashCode();
  private int tp_CLOSE_00 = "CLOSE_00".GetHashCode();
  private int tp_CAPTAINDICE_00 = "CAPTAINDICE_00".GetHashCode();
  private int tp_CAPTAINDICE_01 = "CAPTAINDICE_01".GetHashCode();
  private int tp_CAPTAINDICE_03 = "CAPTAINDICE_03".GetHashCode();
  private int tp_HELP_00 = "HELP_00".GetHashCode();
  private int tp_HELP_01 = "HELP_01".GetHashCode();
  private int tp_WORKINGSKILLNOTIFICATION_00 = "WORKINGSKILLNOTIFICATION_00".GetHashCode();
  
  /// <summary>
  /// Crew panel that replaces this one when the SwitchUI button is clicked; its CrewGUIManager is
  /// re-initialised through OnShowUI.
  /// </summary>
  public GameObject UICrew;
	/// <summary>
	/// Slot index of the selected skill, or -1 after Init. UpdateSkill and UpdateSkillBox compare
	/// it with each component's UIIndex to pick the selected sprite.
	/// </summary>
	public int SkillSelected;
	/// <summary>
	/// The active state of this object in the hierarchy is what IsShown, SetExpanded and
	/// OnCompactPortraitClick treat as "expanded".
	/// </summary>
	public GameObject ExpandedGUI;
  /// <summary>
  /// Number of visible trait icons; together with the trait count it bounds traitScrollIndex
  /// through Utils.ClampScrollOffset.
  /// </summary>
  public int TraitSlots;
  /// <summary>
  /// Used with CombatSpecs to turn a die face into commands, encounter lists and base damage or
  /// heal values for the dice tooltip.
  /// </summary>
  public NewCombatUtils CombatUtils;
  public NewCombatSpecs CombatSpecs;
  public NewCombatManager CombatManager;
	/// <summary>
	/// When true, portrait, widget and health-bar clicks and the hotkey cannot expand the panel,
	/// but they can still collapse it; widget hover highlighting is also suppressed.
	/// </summary>
	public bool CantOpen;
  public GameObject BlinkStatus;
  public GameObject BlinkTraitsStatesObject;
  public GameObject BlinkWorkingSkills;
  public GameObject BlinkSkills;
  public GameObject BlinkCombatDice;

  private GenericPopupManager popupManager;
  private SimulationEventManager simEventManager;
  private TutorialPopupManager tutorialPopupManager;

  /// <summary>
  /// Offset of the first trait shown; UpdateTrait adds each slot's UIIndex to it, so offset 2 puts
  /// trait 2 in slot 0.
  /// </summary>
  private int traitScrollIndex;
  /// <summary>
  /// UIIndex of the hovered trait scroll button, or -1 for none; button 0 scrolls back and any
  /// other index scrolls forward.
  /// </summary>
  private int traitScrollHighlight;
  /// <summary>
  /// One-frame hover flag: set in OnHover, cleared with a redraw in the next LateUpdate.
  /// </summary>
  private bool switchUIHighlight;
  /// <summary>
  /// Deferred close request from the close button; LateUpdate collapses the panel and clears it, so
  /// the collapse happens outside the click handler.
  /// </summary>
  private bool close;
  private bool closeHovered;
  private bool hourglassHovered;
  /// <summary>
  /// Hovered working-skill-up button index, or -1; it selects the highlighted level-up icon.
  /// </summary>
  private int workingSkillUpHighlight;
  /// <summary>
  /// Hovered skill box index; LateUpdate resets it to -1 every frame, so it only survives while
  /// OnSkillHover keeps setting it.
  /// </summary>
  private int skillHighlight;
  /// <summary>
  /// Hover state of the compact widget background; LateUpdate drops it once widgetHoveredThisFrame
  /// is false.
  /// </summary>
  private bool widgetHovered;
  /// <summary>
  /// Set by OnCaptainHovered and cleared when the widget background redraws. A hover from
  /// OnCaptainHovered therefore persists until the redraw has shown it, and LateUpdate then resets
  /// widgetHovered.
  /// </summary>
  private bool widgetHoveredThisFrame;
  private bool objectHovered;
  /// <summary>
  /// Hovered die switcher index, or -1.
  /// </summary>
  private int diceHighlight;
  /// <summary>
  /// Index into the captain's CombatDices whose faces are shown; Init sets it to 0, and -1 or an
  /// index past the list hides the faces.
  /// </summary>
  private int diceSelected;
  /// <summary>
  /// Hovered face index within the selected die, or -1.
  /// </summary>
  private int faceHighlight;
  private bool helpHighlight;

  /// <summary>
  /// OnShowUI runs first, so the base class has been set up and Init has marked everything dirty
  /// before the two managers are looked up; UpdateHelp and the help handlers rely on
  /// simEventManager being found here.
  /// </summary>
  protected override void OnLevelLoaded()
	{
    OnShowUI();
    simEventManager = FindObjectOfType<SimulationEventManager>();
    tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
	}

	// Called when showing the UI for the first time
	public void OnShowUI()
	{
		// First call parent OnLevelLoaded
		base.OnLevelLoaded();

    // The popup manager is looked up once and kept, because OnShowUI runs again on every Start,
    // level load and crew-to-captain switch.
    if (popupManager == null)
    {
      popupManager = FindObjectOfType<GenericPopupManager>();
    }

		// Show initial values and hide
		Init();
	}

	/// <summary>
	/// Reflects the expanded view only; the compact widget can be visible while this returns false.
	/// </summary>
	public bool IsShown()
	{
		return ExpandedGUI.activeInHierarchy;
	}

  public void OnSkillUnlocked()
  {
    // Skips the dirty marks while this panel's object is inactive, for example while the crew
    // panel is shown instead.
    if (gameObject.activeInHierarchy)
    {
      SetComponentsDirty((int)CaptainGUIType.Lay);
      SetComponentsDirty((int)CaptainGUIType.Skill);
      SetComponentsDirty((int)CaptainGUIType.SkillBox);
      SetComponentsDirty((int)CaptainGUIType.SkillsNotification);
    }
  }

	/// <summary>
	/// Marks both hover flags, so the next widget background redraw shows the hover before
	/// LateUpdate clears it.
	/// </summary>
	public void OnCaptainHovered()
	{
    widgetHovered = true;
    SetComponentsDirty((int)CaptainGUIType.WidgetBackground);
    widgetHoveredThisFrame = true;
	}

  /// <summary>
  /// Also called from OnLevelLoaded, and each call runs Init again, so selection and highlights
  /// reset to their defaults.
  /// </summary>
  private void Start()
  {
    OnShowUI();
  }

  private void NotifyCaptainSelected(bool clicked)
  {
    NavigationGUICoordinator.Instance.OnCaptainSelected(NavigationGUICoordinator.GUIType.Captain, clicked);
  }

  #region Tooltips
  
  /// <summary>
  /// Builds the multi-line breakdown for one working skill in a fixed order. It starts with the
  /// base level from gameDB.Captain.GetWorkingSkill, then adds trait lines, state lines, a DieHard
  /// line and object lines. Each bonus is formatted with Utils.GetSignedNumber. The trailing line
  /// break is trimmed before the text is returned.
  /// </summary>
  private string GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType workingSkill)
  {
    int workingSkillLevel = gameDB.Captain.GetWorkingSkill(workingSkill);

    StringBuilder tooltipText = new StringBuilder(200);
    tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_00, new string[] { workingSkillLevel.ToString() }));

    // Add traits bonus
    int totalTraitsBonus = 0;
    // Each trait check uses only the first trait of that kind and counts only when its first
    // parameter equals this working skill's enum value. For example, Smart with Parameters[0] ==
    // (int)Sailing adds a line to the Sailing tooltip only.
    AssignedTrait trait = gameDB.Captain.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart);
    if (trait != null && trait.Parameters.Count > 0 && trait.Parameters[0] == (int)workingSkill)
    {
      int traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Smart, true);
      totalTraitsBonus += traitBonus;
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_01, new string[] { Utils.GetSignedNumber(traitBonus) }));
    }
    trait = gameDB.Captain.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Dull);
    if (trait != null && trait.Parameters.Count > 0 && trait.Parameters[0] == (int)workingSkill)
    {
      int traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Dull, true);
      totalTraitsBonus += traitBonus;
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_02, new string[] { Utils.GetSignedNumber(traitBonus) }));
    }
    trait = gameDB.Captain.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent);
    if (trait != null && trait.Parameters.Count > 0 && trait.Parameters[0] == (int)workingSkill)
    {
      int traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Diligent, true);
      totalTraitsBonus += traitBonus;
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_03, new string[] { Utils.GetSignedNumber(traitBonus) }));
    }
    trait = gameDB.Captain.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Lazy);
    if (trait != null && trait.Parameters.Count > 0 && trait.Parameters[0] == (int)workingSkill)
    {
      int traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Lazy, true);
      totalTraitsBonus += traitBonus;
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_04, new string[] { Utils.GetSignedNumber(traitBonus) }));
    }

    // Add states bonus
    bool getsDieHardBonus = gameDB.Captain.ActiveSkills.Count(s => s.Skill == SkillsDB.SkillLevelType.DieHard) > 0;
    int dieHardBonus = 0;

    // States are walked in the captain's order, and each state contributes at most one line, keyed
    // by the switch below.
    foreach (AssignedState state in gameDB.Captain.States)
		{
      List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(state.State);
      int stateTooltip = 0;
      switch (state.State)
      {
        case CrewStateSpecsDB.CrewStateType.Dehydration:
          stateTooltip = tp_WORKINGSKILL_05;
          break;
        case CrewStateSpecsDB.CrewStateType.Starvation:
          stateTooltip = tp_WORKINGSKILL_06;
          break;
        case CrewStateSpecsDB.CrewStateType.Malaria:
          stateTooltip = tp_WORKINGSKILL_07;
          break;
        case CrewStateSpecsDB.CrewStateType.Dysentery:
          stateTooltip = tp_WORKINGSKILL_08;
          break;
        case CrewStateSpecsDB.CrewStateType.Syphilis:
          stateTooltip = tp_WORKINGSKILL_09;
          break;
        case CrewStateSpecsDB.CrewStateType.Scurvy:
          stateTooltip = tp_WORKINGSKILL_10;
          break;
        case CrewStateSpecsDB.CrewStateType.Typhus:
          stateTooltip = tp_WORKINGSKILL_11;
          break;
        case CrewStateSpecsDB.CrewStateType.Maimed:
          stateTooltip = tp_WORKINGSKILL_18;
          break;
      }
      // int.MaxValue is a sentinel for "no effect of this state touches this skill"; when several
      // effects match, the last one's value is the one shown.
      int bonus = int.MaxValue;
			foreach (StateEffect effect in effects)
			{
				switch (effect.Type)
				{
					case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
            // dieHardBonus is overwritten by each state that has this effect, so the last such
            // state supplies the percentage printed after the loop.
            dieHardBonus = (int)effect.Parameters[0];
            break;
          
          case CrewStateSpecsDB.CrewStateEffect.RandomWorkingSkillBonus:
            // If this working skill is affected
            if (state.SkillsInvolved.Contains(workingSkill))
            {
              bonus = (int)effect.Parameters[0];
            }
            break;
          
          case CrewStateSpecsDB.CrewStateEffect.RandomWorkingSkillBonusPerDay:
            // This is a membership test: any nonzero count means the state's random pick included
            // this skill.
            int count = state.SkillsInvolved.Where(sk => sk == workingSkill).Count();
            if (count != 0)
            {
              bonus = (int)effect.Parameters[0];
            }
            break;
          
          case CrewStateSpecsDB.CrewStateEffect.AllWorkingSkillsBonus:
            bonus = (int)effect.Parameters[0];
            break;
				}
			}
      // States that have no matching effect add no line at all.
      if (bonus != int.MaxValue)
      {
        tooltipText.AppendLine(GetFilledTooltip(stateTooltip, new string[] { Utils.GetSignedNumber(bonus) }));
      }
		}
    if (getsDieHardBonus && dieHardBonus != 0)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_12, new string[] { Utils.GetSignedNumber(dieHardBonus) + "%" }));
    }

    // OwnedObject holds a single value and each object is tied to one skill, so at most one of
    // these object lines is added; for instance, CookCompass adds a line only to the Sailing
    // tooltip.
    if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.CookCompass && workingSkill == CrewClassDB.WorkingSkillType.Sailing)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_13, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.SailingCookCompassBonus) }));
    }
    if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.BassCompendium && workingSkill == CrewClassDB.WorkingSkillType.Science)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_14, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.ScienceBassCompendiumBonus) }));
    }

    if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.RachelBlueprint && workingSkill == CrewClassDB.WorkingSkillType.Crafting)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_15, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.CraftingRachelBlueprintBonus) }));
    }
    if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.RachelCookbook && workingSkill == CrewClassDB.WorkingSkillType.Crafting)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_16, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.CraftingRachelCookbookBonus) }));
    }
    if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.GardinerSpyglass && workingSkill == CrewClassDB.WorkingSkillType.Sailing)
    {
      // The final line uses Append rather than AppendLine; the TrimEnd on return removes the break
      // left by whichever AppendLine ran last.
      tooltipText.Append(GetFilledTooltip(tp_WORKINGSKILL_17, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.SailingGardinerSpyglassBonus) }));
    }

    return tooltipText.TrimEnd().ToString();
  }
  #endregion

  /// <summary>
  /// Button 0 proposes one step back and any other button one step forward. The step is allowed
  /// only when Utils.ClampScrollOffset, given the trait count and TraitSlots, returns the proposed
  /// offset unchanged. If the clamp keeps offsets non-negative, button 0 at offset 0 proposes -1,
  /// which clamps to a different value and so is disabled.
  /// </summary>
  private bool IsScrollEnabled(int scrollIndex)
  {
    int nextScrollIndex = (scrollIndex == 0) ? traitScrollIndex - 1 : traitScrollIndex + 1;

    // Is the control within limits ?
    return (nextScrollIndex == Utils.ClampScrollOffset(nextScrollIndex, gameDB.Captain.Traits.Count, TraitSlots));
  }

	#region GUI Update Methods

	/// <summary>
	/// Shows the stored name as is; it is also repeated in the portrait tooltip.
	/// </summary>
	private void UpdateName(CaptainTextGUIComponent GUIComp)
	{
    string captainName = gameDB.Captain.Name;
    GUIComp.Change(captainName);
	}

	/// <summary>
	/// UIIndex 0 is the harbor portrait and any other index the combat portrait; the tooltip gets
	/// an extra separator and line only when UIIndex is 1.
	/// </summary>
	private void UpdatePortrait(CaptainSpriteGUIComponent GUIComp)
	{
		// Update portrait
    GUIComp.Change((GUIComp.UIIndex == 0) ? DBUtils.Instance.GetHarborCaptainPortrait() : DBUtils.Instance.GetCombatCaptainPortrait());

    StringBuilder tooltipText = new StringBuilder(200);
    tooltipText.AppendLine(GetFilledTooltip(tp_CAPTAIN_00, new string[] { gameDB.Captain.Name }));
    tooltipText.AppendLine(GetFilledTooltip(tp_CAPTAIN_01, new string[] { DBUtils.Instance.GetCaptainAge().ToString() }));
    tooltipText.AppendLine(GetFilledTooltip(tp_CAPTAIN_02, new string[] { DBUtils.Instance.GetCaptainLevel().ToString() }));

    // HP and max HP are rounded to whole numbers for display only; the bar in UpdateHealth uses
    // the raw floats.
    int currHP = Mathf.RoundToInt(gameDB.Captain.HP);
    int maxHP = Mathf.RoundToInt(DBUtils.Instance.GetCaptainMaxHealth());
    tooltipText.AppendLine(GetFilledTooltip(tp_CAPTAIN_03, new string[] { currHP.ToString(), maxHP.ToString() }));

    // Show adittional info only in Compact Mode
    if (GUIComp.UIIndex == 1)
    {
      tooltipText.AppendLine("----");
      tooltipText.Append(GetTooltip(tp_CAPTAIN_04));
    }
    GUIComp.SetTooltipText(tooltipText.TrimEnd().ToString());
  }

	private void UpdateLevel(CaptainTextGUIComponent GUIComp)
	{
		// Update Level
		int level = DBUtils.Instance.GetCaptainLevel();
		GUIComp.Change(level.ToString());
	}

	/// <summary>
	/// The tooltip starts with the level-based line and adds a line for each prestige source above
	/// zero, so sources at zero or below are left out; the AhabDoubloon line is added when that
	/// object is owned.
	/// </summary>
	private void UpdatePrestige(CaptainTextGUIComponent GUIComp)
	{
		// Update Prestige
		GUIComp.Change(DBUtils.Instance.GetPrestige().ToString());

    StringBuilder tooltipText = new StringBuilder(100);
    tooltipText.AppendLine(GetFilledTooltip(tp_PRESTIGE_00, new string[] { DBUtils.Instance.GetCaptainLevel().ToString() }));
    if (gameDB.Captain.HuntingPrestige > 0)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_PRESTIGE_01, new string[] { Utils.GetSignedNumber(gameDB.Captain.HuntingPrestige) }));
    }
    if (gameDB.Captain.LegendaryKilledPrestige > 0)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_PRESTIGE_02, new string[] { Utils.GetSignedNumber(gameDB.Captain.LegendaryKilledPrestige) }));
    }
    if (gameDB.Captain.EventsPrestige > 0)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_PRESTIGE_03, new string[] { Utils.GetSignedNumber(gameDB.Captain.EventsPrestige) }));
    }
    if (gameDB.Captain.QuestsPrestige > 0)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_PRESTIGE_04, new string[] { Utils.GetSignedNumber(gameDB.Captain.QuestsPrestige) }));
    }
    if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.AhabDoubloon)
    {
      tooltipText.Append(GetFilledTooltip(tp_PRESTIGE_05, new string[] { Utils.GetSignedNumber(gameStaticDB.CaptainInfo.AhabDoubloonPrestigeBonus) }));
    }
    GUIComp.SetTooltipText(tooltipText.TrimEnd().ToString());
  }

	/// <summary>
	/// Cash is shown as a whole value with a literal "$" appended.
	/// </summary>
	private void UpdateCash(CaptainTextGUIComponent GUIComp)
	{
		// Update Cash
		GUIComp.Change(gameDB.Captain.Cash.ToString() + "$");
	}

	/// <summary>
	/// The lay percentage is rounded for the label, and the tooltip lists the captain's lay
	/// followed by the crew's; the second line uses Append, so no trim is needed.
	/// </summary>
	private void UpdateLay(CaptainTextGUIComponent GUIComp)
	{
		int captainPortion = Mathf.RoundToInt(DBUtils.Instance.GetCaptainLay()); // Update Lay
		GUIComp.Change(captainPortion.ToString() + "%");

    // Explaination
    StringBuilder stringBuilder = new StringBuilder(50);
    stringBuilder.AppendLine(GetFilledTooltip(tp_CAPTAINLAY_01, new string[] { Mathf.RoundToInt(DBUtils.Instance.GetCaptainLay()).ToString() + "%" }));
    stringBuilder.Append(GetFilledTooltip(tp_CAPTAINLAY_00, new string[] { Mathf.RoundToInt(DBUtils.Instance.GetCrewLay()).ToString() + "%" }));

    GUIComp.SetTooltipText(stringBuilder.ToString());
  }

	/// <summary>
	/// The label shows the effective level from DBUtils, while the tooltip's first line shows the
	/// base level from gameDB. The gap between the two is what the tooltip's bonus lines explain,
	/// and UpdateWorkingSkillChangeIcon also compares these two values.
	/// </summary>
	private void UpdateHunting(CaptainTextGUIComponent GUIComp)
	{
		// Update Hunting
		int hunting = DBUtils.Instance.GetCaptainWorkingSkillLevel(CrewClassDB.WorkingSkillType.Hunting);

		GUIComp.Change(hunting.ToString());
    GUIComp.SetTooltipText(GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType.Hunting));
  }

	private void UpdateSailing(CaptainTextGUIComponent GUIComp)
	{
		// Update Sailing
		int sailing = DBUtils.Instance.GetCaptainWorkingSkillLevel(CrewClassDB.WorkingSkillType.Sailing);

		GUIComp.Change(sailing.ToString());
    GUIComp.SetTooltipText(GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType.Sailing));
  }

	private void UpdateScience(CaptainTextGUIComponent GUIComp)
	{
		// Update Science
		int science = DBUtils.Instance.GetCaptainWorkingSkillLevel(CrewClassDB.WorkingSkillType.Science);

		GUIComp.Change(science.ToString());
    GUIComp.SetTooltipText(GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType.Science));
  }

	private void UpdateCrafting(CaptainTextGUIComponent GUIComp)
	{
		// Update Crafting
		int crafting = DBUtils.Instance.GetCaptainWorkingSkillLevel(CrewClassDB.WorkingSkillType.Crafting);

		GUIComp.Change(crafting.ToString());
    GUIComp.SetTooltipText(GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType.Crafting));
  }

  /// <summary>
  /// At max level there is no next threshold, so only the raw XP is shown. Otherwise
  /// XPNeededForLevel[level] is the total needed for the next level. The string[] binds as the
  /// params object[] of string.Format, filling the XPText placeholders with XP and target.
  /// </summary>
  private void UpdateXPText(CaptainTextGUIComponent GUIComp)
  {
    int xp = gameDB.Captain.XP;
    int level = DBUtils.Instance.GetCaptainLevel();
    if (level == gameStaticDB.CaptainInfo.MaxLevel)
    {
      GUIComp.Change(xp.ToString());
    }
    else
    {
      int nextLevelXP = gameStaticDB.CaptainInfo.XPNeededForLevel[level];
      GUIComp.Change(string.Format(CaptainGUISingleton.Instance.XPText, new string[] { xp.ToString(), nextLevelXP.ToString() }));
    }
  }

  /// <summary>
  /// The bar shows progress within the current level, not total XP. With thresholds [100, 250],
  /// level 1 and 175 XP, progress is 175 - 100 = 75 and the span is 250 - 100 = 150, giving a fill
  /// of 0.5. At level 0 the lower bound is 0, and at max level the bar is full.
  /// </summary>
  private void UpdateXP(CaptainHealthBarGUIComponent GUIComp)
  {
    // Update XP
    float xp = gameDB.Captain.XP;
    int level = DBUtils.Instance.GetCaptainLevel();

		if (level == gameStaticDB.CaptainInfo.MaxLevel)
		{
			GUIComp.SetHealth(1f, 1f);
		}
		else
		{
			int nextLevelXP = gameStaticDB.CaptainInfo.XPNeededForLevel[level];
			float xpProgress = xp - (level == 0 ? 0 : gameStaticDB.CaptainInfo.XPNeededForLevel[level - 1]);
			float xpNeeded = nextLevelXP - (level == 0 ? 0 : gameStaticDB.CaptainInfo.XPNeededForLevel[level - 1]);
			GUIComp.SetHealth(xpProgress / xpNeeded, 1f);
		}
	}

  private void UpdateHealthText(CaptainTextGUIComponent GUIComp)
  {
    int hitpoint = Mathf.RoundToInt(gameDB.Captain.HP);
    int maxHitpoints = DBUtils.Instance.GetCaptainMaxHealth();
    GUIComp.Change(string.Format(CaptainGUISingleton.Instance.HPText, new string[]{ hitpoint.ToString(), maxHitpoints.ToString() }));
  }

  /// <summary>
  /// The bar fill is HP divided by the effective max. The tooltip shows current/max, then a
  /// separator, the level-based base, the CleanBillOfHealth bonus, one trait line, state lines, the
  /// DieHard line and a line when HP is restored per day.
  /// </summary>
  private void UpdateHealth(CaptainHealthBarGUIComponent GUIComp)
  {
    // Update Health
    float health = gameDB.Captain.HP;
    float maxHealth = DBUtils.Instance.GetCaptainMaxHealth();
		GUIComp.SetHealth(health / maxHealth, 1f);

    // Level-based health
    int level = DBUtils.Instance.GetCaptainLevel();
    int levelHP = gameStaticDB.CaptainInfo.GetHPMaxFromLevel(level);
    StringBuilder tooltipText = new StringBuilder(200);
    int currHP = Mathf.RoundToInt(gameDB.Captain.HP);
    int maxHP = Mathf.RoundToInt(DBUtils.Instance.GetCaptainMaxHealth());
    tooltipText.AppendLine(GetFilledTooltip(tp_HP_12, new string[] { currHP.ToString(), maxHP.ToString() }));
    tooltipText.AppendLine("----");
    tooltipText.AppendLine(GetFilledTooltip(tp_HP_00, new string[] { levelHP.ToString() }));

    // Add skill bonus
    if (gameDB.Captain.ActiveSkills.Count(s => s.Skill == SkillsDB.SkillLevelType.CleanBillOfHealth) > 0)
    {
      // The skill bonus scales with level; for example, a per-level bonus of 5 at level 3 shows as
      // 15.
      int skillBonus = gameStaticDB.Skills.CleanBillOfHealthHealthBonus * DBUtils.Instance.GetCaptainLevel();
      tooltipText.AppendLine(GetFilledTooltip(tp_HP_01, new string[] { Utils.GetSignedNumber(skillBonus) }));
    }

    // Add trait bonus
    if (DBUtils.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Healthy))
    {
      int traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Healthy, true) * level;
      tooltipText.AppendLine(GetFilledTooltip(tp_HP_02, new string[] { Utils.GetSignedNumber(traitBonus) }));
    }
    else if (DBUtils.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Sickly))
    {
      int traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sickly, true) * level;
      tooltipText.AppendLine(GetFilledTooltip(tp_HP_03, new string[] { Utils.GetSignedNumber(traitBonus) }));
    }

    // Add states bonus
    bool getsDieHardBonus = gameDB.Captain.ActiveSkills.Count(s => s.Skill == SkillsDB.SkillLevelType.DieHard) > 0;
    int dieHardBonus = 0;

    foreach (AssignedState state in gameDB.Captain.States)
		{
      // The value is reset for each state, and the last matching effect decides between a
      // percentage bonus (printed with "%") and a flat per-day value (printed without).
      bool isPercentage = true;
      List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(state.State);
      int stateTooltip = 0;
      switch (state.State)
      {
        case CrewStateSpecsDB.CrewStateType.Dehydration:
          stateTooltip = tp_HP_04;
          break;
        case CrewStateSpecsDB.CrewStateType.Starvation:
          stateTooltip = tp_HP_05;
          break;
        case CrewStateSpecsDB.CrewStateType.Malaria:
          stateTooltip = tp_HP_06;
          break;
        case CrewStateSpecsDB.CrewStateType.Dysentery:
          stateTooltip = tp_HP_07;
          break;
        case CrewStateSpecsDB.CrewStateType.Syphilis:
          stateTooltip = tp_HP_08;
          break;
        case CrewStateSpecsDB.CrewStateType.Scurvy:
          stateTooltip = tp_HP_09;
          break;
        case CrewStateSpecsDB.CrewStateType.Typhus:
          stateTooltip = tp_HP_10;
          break;        
      }
      // Skip states that don't effect hp
      if (stateTooltip == 0)
      {
        continue;
      }
      // Same sentinel as in GetWorkingSkillTooltip: no line is added unless one of the two max-HP
      // effects is found.
      int bonus = int.MaxValue;
			foreach (StateEffect effect in effects)
			{
				switch (effect.Type)
				{
					case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerc:
						bonus = (int)effect.Parameters[0];
            isPercentage = true;
						break;
					case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerDay:
            bonus = (int)effect.Parameters[0];
            isPercentage = false;
						break;
					case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
            dieHardBonus = (int)effect.Parameters[0];
            break;
				}
			}
			if (bonus != int.MaxValue)
			{
        if (isPercentage)
        {
          tooltipText.AppendLine(GetFilledTooltip(stateTooltip, new string[] { Utils.GetSignedNumber(bonus) + "%" }));
        }
        else
        {
          tooltipText.AppendLine(GetFilledTooltip(stateTooltip, new string[] { Utils.GetSignedNumber(bonus) }));
        }
			}
		}
    if (getsDieHardBonus && dieHardBonus != 0)
    {
      tooltipText.AppendLine(GetFilledTooltip(tp_HP_11, new string[] { Utils.GetSignedNumber(dieHardBonus) + "%" }));
    }

    // Passing null asks DBUtils for the captain's regeneration; any positive amount adds the extra
    // line, and UpdateHPChangeIcon uses the same test.
    if (DBUtils.Instance.GetHPRestoredPerDay(null) > 0f)
    {
      tooltipText.AppendLine(GetTooltip(tp_CAPTAIN_06));
    }
    GUIComp.SetTooltipText(tooltipText.TrimEnd().ToString());
  }

	/// <summary>
	/// Looks up the skill assigned to this component's slot; an empty slot clears the sprite. The
	/// skill enum value indexes the selected and unselected icon arrays, so those arrays must
	/// follow the enum order.
	/// </summary>
	private void UpdateSkill(CaptainSpriteGUIComponent GUIComp)
	{
    AssignedSkill skill = gameDB.Captain.ActiveSkills.FirstOrDefault(s => s.Slot == GUIComp.UIIndex);
    if (skill == null)
    {
      GUIComp.Change(null);
    }
    else
    {
      Sprite sprite = ((SkillSelected == GUIComp.UIIndex)
        ? SkillsGUISingleton.Instance.SmallSelectedSkillLevelIcons[(int)skill.Skill]
        : SkillsGUISingleton.Instance.SmallUnselectedSkillLevelIcons[(int)skill.Skill]);

      GUIComp.Change(sprite);
    }
  }

	/// <summary>
	/// With offset 2 and slot 1 the trait index is 3; if the captain has only 3 traits, that slot
	/// is cleared. Both spec lookups use First, so a trait that has no ParamSpecs or
	/// ParametersCaptain entry throws InvalidOperationException.
	/// </summary>
	private void UpdateTrait(CaptainSpriteGUIComponent GUIComp)
	{
    int traitIndex = traitScrollIndex + GUIComp.UIIndex;

    if (traitIndex >= gameDB.Captain.Traits.Count)
    {
      GUIComp.Change(null);
      GUIComp.SetTooltipText(string.Empty);
    }
    else
    {
      Sprite sprite = TraitGUISingleton.Instance.GetIcon(gameDB.Captain.Traits[traitIndex].Trait);
      GUIComp.Change(sprite);

      string tooltipText = string.Empty;
      TraitParamSpec specs = gameStaticDB.Traits.ParamSpecs.First(t => t.Type == gameDB.Captain.Traits[traitIndex].Trait);

      tooltipText += GetFilledTooltip(tp_TRAIT_00, new string[] { specs.Name.ToBold() });
      tooltipText += "\n";
      tooltipText += "----\n";
      TraitParam param = gameStaticDB.Traits.ParametersCaptain.First(t => t.Type == gameDB.Captain.Traits[traitIndex].Trait);
      tooltipText += GetFilledTooltip(tp_TRAIT_01, new string[] { param.Description });
      GUIComp.SetTooltipText(tooltipText);
    }
  }

	/// <summary>
	/// States are not scrolled: component UIIndex n shows state n, and components beyond the state
	/// count are blanked. The bold name comes from the enum value's text and the description from
	/// the state spec.
	/// </summary>
	private void UpdateState(CaptainSpriteGUIComponent GUIComp)
	{
		if (GUIComp.UIIndex >= gameDB.Captain.States.Count)
		{
			GUIComp.Change(null);
			GUIComp.SetTooltipText(string.Empty);
		}
		else
		{
			Sprite sprite = StateGUISingleton.Instance.GetIcon(gameDB.Captain.States[GUIComp.UIIndex].State);
			GUIComp.Change(sprite);

			string tooltipText = string.Empty;

      tooltipText += GetFilledTooltip(tp_STATE_00, new string[] { EnumUtil<CrewStateSpecsDB.CrewStateType>.ToString(gameDB.Captain.States[GUIComp.UIIndex].State).ToBold() });
			tooltipText += "\n";
			tooltipText += "----\n";
			State specs = gameStaticDB.States.States.First(s => s.Type == gameDB.Captain.States[GUIComp.UIIndex].State);
      tooltipText += GetFilledTooltip(tp_STATE_01, new string[] { specs.Description });
			GUIComp.SetTooltipText(tooltipText);
		}
	}

	/// <summary>
	/// Blank outside the level-up popup. Otherwise a count of 1 uses the singular text and any
	/// other value, 0 included, uses the plural.
	/// </summary>
	private void UpdatePointsLeft(CaptainTextGUIComponent GUIComp)
	{
		// You only receive points on leveling up
		if (!popupManager.CanLevelUpCaptain())
		{
			GUIComp.Change(string.Empty);
			return;
		}

		int pointsLeft = DBUtils.Instance.GetCaptainPointsLeftToAssign();

		if (pointsLeft == 1)
		{
			GUIComp.Change("1 point left to spend");
		}
		else
		{
			GUIComp.Change(pointsLeft.ToString() + " points left to spend");
		}
	}

  private void UpdateWorkingSkillUpIcon(CaptainSpriteGUIComponent GUIComp)
  {
    GUIComp.Change(workingSkillUpHighlight == GUIComp.UIIndex ? CaptainGUISingleton.Instance.LevelUpSelected : CaptainGUISingleton.Instance.LevelUpUnselected);
  }

  // Assignment
  private void UpdateSkillUp(CaptainButtonGUIComponent GUIComp)
	{
    // Can't spend points if not on level-up popup
    if (!popupManager.CanLevelUpCaptain())
    {
      GUIComp.gameObject.SetActive(false);
      return;
    }

    // Hide for maxed-out working skills
    CrewClassDB.WorkingSkillType workingSkill = (CrewClassDB.WorkingSkillType)GUIComp.UIIndex;
    bool workingSkillMaxed = false;
    int levelMax = gameStaticDB.CaptainInfo.MaxSkillLevel;
    workingSkillMaxed = gameDB.Captain.GetWorkingSkill(workingSkill) >= levelMax;

    // A button stays visible only inside the level-up popup, with at least one point left, for a
    // skill still below MaxSkillLevel.
    GUIComp.gameObject.SetActive(DBUtils.Instance.GetCaptainPointsLeftToAssign() > 0 && !workingSkillMaxed);

    // Hover hint
    GUIComp.SetTooltipText(GetFilledTooltip(tp_WORKINGSKILLUP_00, new string[] { EnumUtil<CrewClassDB.WorkingSkillType>.ToString(workingSkill) }));
  }
	
	// Switch UIs
	private void UpdateSwitchUI(CaptainSpriteGUIComponent GUIComp)
	{
    GUIComp.Change((switchUIHighlight) ? NavigationGUICoordinator.Instance.ActiveCrewCaptainButton : NavigationGUICoordinator.Instance.InactiveCrewCaptainButton);
	}

	/// <summary>
	/// Boxes past the unlocked slot count are blanked. An unlocked box is highlighted when it is
	/// either selected or hovered, and its tooltip shows the skill's name and description, or the
	/// empty-slot text.
	/// </summary>
	private void UpdateSkillBox(CaptainSpriteGUIComponent GUIComp)
	{
		if (GUIComp.UIIndex >= DBUtils.Instance.GetCaptainSkillSlots())
		{
			GUIComp.Change(null);
      GUIComp.SetTooltipText(string.Empty);
		}
		else
		{
			GUIComp.Change((SkillSelected == GUIComp.UIIndex || skillHighlight == GUIComp.UIIndex) ? CaptainGUISingleton.Instance.SkillBoxSelected : CaptainGUISingleton.Instance.SkillBoxUnselected);

      string tooltipText = string.Empty;
      AssignedSkill skill = gameDB.Captain.ActiveSkills.FirstOrDefault(s => s.Slot == GUIComp.UIIndex);
      if (skill != null)
      {
        SkillLevelInfo specs = gameStaticDB.Skills.GetSkillLevel(skill.Skill);
        tooltipText += GetFilledTooltip(tp_CAPTAINSKILLSLOT_00, new string[] { specs.Name.ToBold() });
        tooltipText += "\n";
        tooltipText += "----\n";
        tooltipText += GetFilledTooltip(tp_CAPTAINSKILLSLOT_01, new string[] { specs.Description });
      }
      else
      {
        tooltipText += GetTooltip(tp_CAPTAINSKILLSLOT_02);
      }
      GUIComp.SetTooltipText(tooltipText);
    }
	}

  /// <summary>
  /// Shows the notification icon under the same conditions that make UpdateSkillUp show the
  /// level-up button, and the tooltip reports how many points remain.
  /// </summary>
  private void UpdateWorkingSkillNotification(CaptainSpriteGUIComponent GUIComp)
  {
    int remainingPoints = DBUtils.Instance.GetCaptainPointsLeftToAssign();

    // Hide for maxed-out working skills
    bool workingSkillMaxed = false;
    CrewClassDB.WorkingSkillType workingSkill = (CrewClassDB.WorkingSkillType)GUIComp.UIIndex;
    int levelMax = gameStaticDB.CaptainInfo.MaxSkillLevel;
    workingSkillMaxed = gameDB.Captain.GetWorkingSkill(workingSkill) >= levelMax;

    // Can't spend points ?
    bool pointsLeft = popupManager.CanLevelUpCaptain() && remainingPoints > 0 && !workingSkillMaxed;

    GUIComp.Change(pointsLeft ? CaptainGUISingleton.Instance.SkillNotificationIcon : null);
    if (pointsLeft)
    {
      GUIComp.SetTooltipText(GetFilledTooltip(tp_WORKINGSKILLNOTIFICATION_00, new string[] { remainingPoints.ToString() }));
    }
    else
    {
      GUIComp.SetTooltipText(string.Empty);
    }
  }
	
	/// <summary>
	/// No notification appears outside the level-up popup. Inside it, either unspent skill points
	/// or free skill slots enable it, and the tooltip lists whichever remainder is nonzero. With 3
	/// max points, 2 spent, 2 slots and 2 active skills, only the "1 point" line appears, followed
	/// by the separator and closing line.
	/// </summary>
	private void UpdateSkillNotification(CaptainSpriteGUIComponent GUIComp)
	{
    bool canAssignSkills = false;
    if (!popupManager.CanLevelUpCaptain())
    {
      canAssignSkills = false;
    }
    else if (DBUtils.Instance.GetCaptainSkillPointsSpent() < DBUtils.Instance.GetCaptainMaxSkillPoints())
    {
      canAssignSkills = true;
    }
    else if (gameDB.Captain.ActiveSkills.Count < DBUtils.Instance.GetCaptainSkillSlots())
    {
      canAssignSkills = true;
    }
    GUIComp.Change(canAssignSkills ? CaptainGUISingleton.Instance.SkillNotificationIcon : null);
    if (canAssignSkills)
    {
      int remainingPoints = DBUtils.Instance.GetCaptainMaxSkillPoints() - DBUtils.Instance.GetCaptainSkillPointsSpent();
      string tooltipText = string.Empty;
      if (remainingPoints != 0)
      {
        tooltipText += GetFilledTooltip(tp_SKILLNOTIFICATION_00, new string[] { remainingPoints.ToString() });
        tooltipText += "\n";
      }
      int remainingSlots = DBUtils.Instance.GetCaptainSkillSlots() - gameDB.Captain.ActiveSkills.Count;
      if (remainingSlots != 0)
      {
        tooltipText += GetFilledTooltip(tp_SKILLNOTIFICATION_01, new string[] { remainingSlots.ToString() });
        tooltipText += "\n";
      }
      tooltipText += "----\n";
      tooltipText += GetTooltip(tp_SKILLNOTIFICATION_02);
      GUIComp.SetTooltipText(tooltipText);
    }
    else
    {
      GUIComp.SetTooltipText(string.Empty);
    }
  }

  /// <summary>
  /// Four sprites cover the active/inactive and hovered/idle combinations. The tooltip template
  /// receives the current state and the opposite action as its two arguments.
  /// </summary>
  private void UpdateHourglassButton(CaptainSpriteGUIComponent GUIComp)
  {
    if (gameDB.GUIConfig.CaptainHourglassActive)
    {
      GUIComp.Change(hourglassHovered ? CaptainGUISingleton.Instance.HourglassActiveSelected : CaptainGUISingleton.Instance.HourglassActiveUnselected);
    }
    else
    {
      GUIComp.Change(hourglassHovered ? CaptainGUISingleton.Instance.HourglassInactiveSelected : CaptainGUISingleton.Instance.HourglassInactiveUnselected);
    }

    string tooltipText = string.Empty;
    tooltipText += GetFilledTooltip(tp_HOURGLASS_00, new string[] { Utils.GetEnabledDisabledString(gameDB.GUIConfig.CaptainHourglassActive), Utils.GetEnableDisableString(!gameDB.GUIConfig.CaptainHourglassActive) });
    tooltipText += "\n";
    tooltipText += "----\n";
    tooltipText += GetTooltip(tp_HOURGLASS_01);
    GUIComp.SetTooltipText(tooltipText);
  }

  private void UpdateCloseButton(CaptainSpriteGUIComponent GUIComp)
  {
    GUIComp.Change(closeHovered ? CaptainGUISingleton.Instance.CloseActive : CaptainGUISingleton.Instance.CloseInactive);

    string tooltipText = string.Empty;
    tooltipText += GetTooltip(tp_CLOSE_00);
    GUIComp.SetTooltipText(tooltipText);
  }

	/// <summary>
	/// Clearing widgetHoveredThisFrame here lets LateUpdate reset a hover started by
	/// OnCaptainHovered after it has been drawn once.
	/// </summary>
	private void UpdateWidgetButton(CaptainSpriteGUIComponent GUIComp)
	{
    GUIComp.Change(widgetHovered ? CaptainGUISingleton.Instance.WidgetBackgroundActive : CaptainGUISingleton.Instance.WidgetBackgroundInactive);
    widgetHoveredThisFrame = false;
  }

	/// <summary>
	/// Hides every face component when no valid die is selected. Face n of the selected die draws
	/// in component UIIndex n, and the hovered face uses its highlight sprite.
	/// </summary>
	private void UpdateDiceFace(CaptainSpriteGUIComponent GUIComp)
	{
    if (diceSelected == -1 || diceSelected >= gameDB.Captain.CombatDices.Count)
    {
      GUIComp.gameObject.SetActive(false);
      GUIComp.SetTooltipText(string.Empty);
      return;
    }
    GUIComp.gameObject.SetActive(true);

    NewCombatDice dice = gameDB.Captain.CombatDices[diceSelected];
    NewCombatDiceFace curSide = dice.Faces[GUIComp.UIIndex];

    // Ability faces are matched through their Value against the special ability elements. If there
    // is no match, the sprite is cleared and the method returns early, leaving the previous
    // tooltip text in place.
    if (curSide.Face == NewCombatDice.FaceType.Ability)
    {
      SpecialAbilityGUIElements element = Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements.FirstOrDefault(e => (int)e.Ability2 == curSide.Value);
      if (element == null)
      {
        GUIComp.Change(null);
        return;
      }
      if (GUIComp.UIIndex == faceHighlight)
      {
        GUIComp.Change(element.DiceSideHighlight);
      }
      else
      {
        GUIComp.Change(element.DiceSide);
      }
    }
    else
    {
      DiceGUIElements element = Singleton<CombatGUISingleton>.Instance.DiceElements.FirstOrDefault(e => e.FaceType2 == curSide.Face);
      if (GUIComp.UIIndex == faceHighlight)
      {
        GUIComp.Change(element.DiceSideHighlight);
      }
      else
      {
        GUIComp.Change(element.DiceSide);
      }
    }
    // Don't bother with tooltip for empty faces
    if (curSide.Face == NewCombatDice.FaceType.Empty)
    {
      GUIComp.SetTooltipText(string.Empty);
    }
    else
    {
      // Each command the face grants adds one line with its name and the enemy types it works
      // against, joined by Utils.GetPhrasedList. One line per effect follows, and "----" separates
      // commands but is not written after the last.
      StringBuilder tooltipText = new StringBuilder(400);
      List<NewCombatCommandSpec.CommandType> commandSpecs = CombatUtils.GetCommandsFromDiceSide(curSide);
      for (int j = 0; j < commandSpecs.Count; j++)
      {
        NewCombatCommandSpec commandSpec = CombatSpecs.CommandSpecs.First(s => s.Command == commandSpecs[j]);
        List<EnemiesDB.EnemyType> enemyTypes = CombatUtils.GetAvailableEncountersForCommand(commandSpecs[j]);
        List<string> enemyTypeNames = enemyTypes.Select(e => e.ToString()).ToList();
        tooltipText.AppendLine(GetFilledTooltip(tp_CAPTAINDICE_00, new string[] { commandSpec.Name, Utils.GetPhrasedList(enemyTypeNames) }));

        CommandGUIElements commandElement = Singleton<CombatGUISingleton>.Instance.CommandsElements.First(c => c.Command2 == commandSpecs[j]);
        for (int i = 0; i < commandElement.EffectElements.Length; i++)
        {
          CommandEffectGUIElements effect = commandElement.EffectElements[i];
          switch (effect.ValueType)
          {
            case CommandEffectValueString.CommandEffectValueType.None:
              // tp_CAPTAINDICE_01's text serves as a composite format string, with the effect text
              // as its only argument.
              tooltipText.AppendFormat(GetTooltip(tp_CAPTAINDICE_01), GetTooltip(effect.Tooltip));
              break;
            case CommandEffectValueString.CommandEffectValueType.Damage:
              CommandEffectValueString dmgString = Singleton<CombatGUISingleton>.Instance.CommandEffectValueStrings.First(e => e.ValueType == CommandEffectValueString.CommandEffectValueType.Damage);
              // The damage figure comes from the command's first effect whose type appears in the
              // Damage value string's effect list; its first parameter is cast to a damage type
              // and the second passed as the amount to GetCrewBaseDamage for the captain (-1).
              NewCombatEffect damageEffect = new NewCombatEffect(commandSpec.Effects.First(e => dmgString.Effects.Contains(e.Effect)));
              int dmg = CombatUtils.GetCrewBaseDamage(-1, (NewCombatEffectSpec.DamageType)damageEffect.Parameters[0], damageEffect.Parameters[1]);
              tooltipText.AppendFormat(GetTooltip(tp_CAPTAINDICE_01), GetFilledTooltip(effect.Tooltip, new string[] { dmg.ToString() }));
              break;
            case CommandEffectValueString.CommandEffectValueType.Heal:
              int heal = CombatUtils.GetCrewBaseHeal(-1);
              tooltipText.AppendFormat(GetTooltip(tp_CAPTAINDICE_01), GetFilledTooltip(effect.Tooltip, new string[] { heal.ToString() }));
              break;
          }
          tooltipText.AppendLine();
        }
        if (j < commandSpecs.Count - 1)
        {
          tooltipText.AppendLine("----");
        }
      }
      GUIComp.SetTooltipText(tooltipText.TrimEnd().ToString());
    }
	}

	/// <summary>
	/// The first face of each die decides the switcher's look. Of the shader bool properties named
	/// in AllDiceSwitcherNames, only the one matching that face is set true. "_isActive" lights
	/// when the die is selected or hovered, "_isRollover" only when hovered.
	/// </summary>
	private void UpdateDiceSwitcher(CaptainSpriteGUIComponent GUIComp)
	{
    if (GUIComp.UIIndex >= gameDB.Captain.CombatDices.Count)
    {
      GUIComp.gameObject.SetActive(false);
      GUIComp.SetTooltipText(string.Empty);
      return;
    }
    GUIComp.gameObject.SetActive(true);

    NewCombatDiceFace side = gameDB.Captain.CombatDices[GUIComp.UIIndex].Faces[0];
    DiceSwitcherInfo switcher = Singleton<CombatGUISingleton>.Instance.DiceSwitchers.First(s => s.Side == side.Face);
    foreach (string sideName in Singleton<CombatGUISingleton>.Instance.AllDiceSwitcherNames)
    {
      GUIComp.ChangeBoolProperty(sideName, switcher.SideParamName == sideName);
    }
    GUIComp.ChangeBoolProperty("_isActive", GUIComp.UIIndex == diceSelected || GUIComp.UIIndex == diceHighlight);
    GUIComp.ChangeBoolProperty("_isRollover", GUIComp.UIIndex == diceHighlight);

    GUIComp.SetTooltipText(GetFilledTooltip(tp_CAPTAINDICE_03, new string[] { side.Face.ToString() }));
	}

	/// <summary>
	/// With no object, the slot is cleared and shows the empty-slot tooltip. Otherwise the icon is
	/// highlighted while the captain inventory is open or the slot is hovered, and the tooltip has
	/// the name, description and a closing line, separated by "---".
	/// </summary>
	private void UpdateObject(CaptainSpriteGUIComponent GUIComp)
	{
    StringBuilder tooltipText = new StringBuilder(50);

    if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.None)
    {
      GUIComp.Change(null);
      tooltipText.Append(GetTooltip(tp_OBJECT_03));
      GUIComp.SetTooltipText(tooltipText.ToString());
    }
    else
    {
      ObjectIcons objectIcons = Singleton<InventoryGUISingleton>.Instance.ObjectGUIElements.First(o => o.ObjectType == gameDB.Captain.OwnedObject);
      GUIComp.Change((NavigationGUICoordinator.Instance.CaptainInventoryGUI.IsShown() || objectHovered) ? objectIcons.SmallSelected : objectIcons.SmallUnselected);

      ObjectSpec specs = gameStaticDB.Objects.Specs.First(s => s.ObjectType == gameDB.Captain.OwnedObject);
      tooltipText.Append(GetFilledTooltip(tp_OBJECT_01, new string[] { specs.Name.ToBold() }));
      tooltipText.Append("\n---\n");
      tooltipText.Append(GetFilledTooltip(tp_OBJECT_02, new string[] { specs.Description }));
      tooltipText.Append("\n---\n");
      tooltipText.Append(GetTooltip(tp_OBJECT_00));
      GUIComp.SetTooltipText(tooltipText.ToString());
    }
  }

  /// <summary>
  /// Reuses the skill box sprites and follows the same inventory-open-or-hovered rule as
  /// UpdateObject, so slot and icon light up together.
  /// </summary>
  private void UpdateObjectSlot(CaptainSpriteGUIComponent GUIComp)
  {
    GUIComp.Change((NavigationGUICoordinator.Instance.CaptainInventoryGUI.IsShown() || objectHovered)
      ? CaptainGUISingleton.Instance.SkillBoxSelected 
      : CaptainGUISingleton.Instance.SkillBoxUnselected);
  }

  /// <summary>
  /// Hidden inside the level-up popup. Otherwise it compares the effective level with the base
  /// level: with base 4 and effective 6 it shows the up arrow, with equal values the even marker.
  /// </summary>
  private void UpdateWorkingSkillChangeIcon(CaptainSpriteGUIComponent GUIComp)
  {
    if (popupManager.CanLevelUpCaptain())
    {
      GUIComp.Change(null);
      return;
    }

    int workingSkillLevel = gameDB.Captain.GetWorkingSkill((CrewClassDB.WorkingSkillType)GUIComp.UIIndex);
    int actualLevel = DBUtils.Instance.GetCaptainWorkingSkillLevel((CrewClassDB.WorkingSkillType)GUIComp.UIIndex);
    if (actualLevel > workingSkillLevel)
    {
      GUIComp.Change(CrewGUISingleton.Instance.ValueBonusUp);
    }
    else if (actualLevel < workingSkillLevel)
    {
      GUIComp.Change(CrewGUISingleton.Instance.ValueBonusDown);
    }
    else
    {
      GUIComp.Change(CrewGUISingleton.Instance.ValueBonusEven);
    }
  }

  /// <summary>
  /// Falling max HP from states takes precedence, so a captain who is both regenerating and
  /// affected by such a state shows the down arrow.
  /// </summary>
  private void UpdateHPChangeIcon(CaptainSpriteGUIComponent GUIComp)
  {
    bool loseHPPerDay = DBUtils.Instance.AreStatesLoweringCaptainMaxHP();
    bool gainHPPerDay = DBUtils.Instance.GetHPRestoredPerDay(null) > 0f;
    if (loseHPPerDay)
    {
      GUIComp.Change(CrewGUISingleton.Instance.ValueBonusDown);
    }
    else if (gainHPPerDay)
    {
      GUIComp.Change(CrewGUISingleton.Instance.ValueBonusUp);
    }
    else
    {
      GUIComp.Change(CrewGUISingleton.Instance.ValueBonusEven);
    }
  }

  /// <summary>
  /// When the tutorial popup cannot be shown, the disabled sprite and alternate tooltip are used
  /// regardless of hover.
  /// </summary>
  private void UpdateHelp(CaptainSpriteGUIComponent GUIComp)
  {
    if (!simEventManager.CanShowTutorialPopup())
    {
      GUIComp.Change(TutorialPopupGUISingleton.Instance.HelpDisabled);
      GUIComp.SetTooltipText(GetTooltip(tp_HELP_01));
    }
    else
    {
      GUIComp.Change(helpHighlight ? TutorialPopupGUISingleton.Instance.HelpHighlight : TutorialPopupGUISingleton.Instance.HelpIdle);
      GUIComp.SetTooltipText(GetTooltip(tp_HELP_00));
    }
  }

  /// <summary>
  /// A button whose step would leave the clamped range shows the inactive sprite; otherwise it
  /// follows the hover highlight.
  /// </summary>
  private void UpdateTraitScrollIcon(CaptainSpriteGUIComponent GUIComp)
  {
    if (IsScrollEnabled(GUIComp.UIIndex))
    {
      GUIComp.Change((GUIComp.UIIndex == traitScrollHighlight) ? JournalGUISingleton.Instance.ScrollSelectedButton : JournalGUISingleton.Instance.ScrollUnselectedButton);
    }
    else
    {
      GUIComp.Change(JournalGUISingleton.Instance.ScrollInactiveButton);
    }

  }

  #endregion
  
  #region GUI Events

	/// <summary>
	/// Does nothing; every redraw goes through UpdateGUIComponent per dirty component.
	/// </summary>
	protected override void UpdateAllGUIComponents()
	{
	}

	/// <summary>
	/// Each case casts comp.component to the concrete type its Update method expects, so a
	/// component tagged with the wrong CaptainGUIType throws InvalidCastException. Button IDs and
	/// the _OLD values have no case and are ignored.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		// All captain views have an Index being their Captain GUI View Type
		// This is a good differentiating point.
		switch ((CaptainGUIType)comp.ID)
		{
			case CaptainGUIType.Name:UpdateName((CaptainTextGUIComponent)comp.component);break;
			case CaptainGUIType.Portrait:UpdatePortrait((CaptainSpriteGUIComponent)comp.component);break;
			case CaptainGUIType.Level:UpdateLevel((CaptainTextGUIComponent)comp.component);break;
			case CaptainGUIType.Prestige:UpdatePrestige((CaptainTextGUIComponent)comp.component);break;
			case CaptainGUIType.Cash:UpdateCash((CaptainTextGUIComponent)comp.component);break;
			case CaptainGUIType.Lay:UpdateLay((CaptainTextGUIComponent)comp.component);break;

			case CaptainGUIType.PointsLeft:UpdatePointsLeft((CaptainTextGUIComponent)comp.component); break;
			case CaptainGUIType.WorkingSkillUp:UpdateSkillUp((CaptainButtonGUIComponent)comp.component); break;
      case CaptainGUIType.WorkingSkillUpIcon: UpdateWorkingSkillUpIcon((CaptainSpriteGUIComponent)comp.component); break;

			case CaptainGUIType.HealthBar:UpdateHealth((CaptainHealthBarGUIComponent)comp.component); break;
      case CaptainGUIType.HealthText: UpdateHealthText((CaptainTextGUIComponent)comp.component); break;
      
      case CaptainGUIType.XPBar:UpdateXP((CaptainHealthBarGUIComponent)comp.component); break;
      case CaptainGUIType.XPText: UpdateXPText((CaptainTextGUIComponent)comp.component); break;
      
			case CaptainGUIType.Skill:UpdateSkill((CaptainSpriteGUIComponent)comp.component); break;
			case CaptainGUIType.Trait:UpdateTrait((CaptainSpriteGUIComponent)comp.component); break;
			case CaptainGUIType.Modifier:UpdateState((CaptainSpriteGUIComponent)comp.component); break;

			// Working skill labels share one ID and are told apart by comp.index, 0 to 3 in enum
			// order.
			case CaptainGUIType.WorkingSkill:
				switch (comp.index)
				{
          case 0: UpdateHunting((CaptainTextGUIComponent)comp.component); break;
					case 1: UpdateSailing((CaptainTextGUIComponent)comp.component); break;
					case 2: UpdateScience((CaptainTextGUIComponent)comp.component); break;
					case 3: UpdateCrafting((CaptainTextGUIComponent)comp.component); break;
				}
				break;
			
			case CaptainGUIType.SwitchUISprite: UpdateSwitchUI((CaptainSpriteGUIComponent)comp.component); break;
			case CaptainGUIType.SkillBox: UpdateSkillBox((CaptainSpriteGUIComponent)comp.component); break;
			case CaptainGUIType.SkillsNotification: UpdateSkillNotification((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.HourglassIcon: UpdateHourglassButton((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.CloseIcon: UpdateCloseButton((CaptainSpriteGUIComponent)comp.component); break;
			case CaptainGUIType.WidgetBackground: UpdateWidgetButton((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.DiceFace: UpdateDiceFace((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.DiceSwitcher: UpdateDiceSwitcher((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.Object: UpdateObject((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.ObjectSlot: UpdateObjectSlot((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.WorkingSkillChangeIcon: UpdateWorkingSkillChangeIcon((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.HPChangeIcon: UpdateHPChangeIcon((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.HelpIcon: UpdateHelp((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.TraitScrollIcon: UpdateTraitScrollIcon((CaptainSpriteGUIComponent)comp.component); break;
      case CaptainGUIType.WorkingSkillNotification: UpdateWorkingSkillNotification((CaptainSpriteGUIComponent)comp.component); break;
    }
	}

	/// <summary>
	/// Dispatches on the button's GUIType and returns each handler's result to the caller. Most
	/// handlers return true, OnFaceHover returns false, and the help, scroll, skill and widget
	/// handlers return a condition; unlisted types return false.
	/// </summary>
	public bool OnHover(CaptainButtonGUIComponent GUIComp)
	{
		switch ((CaptainGUIType)GUIComp.GUIType)
		{			
			// The highlight lasts one frame unless OnHover sets it again, because LateUpdate
			// clears it.
			case CaptainGUIType.SwitchUI:
        switchUIHighlight = true;
        SetComponentsDirty((int)CaptainGUIType.SwitchUISprite);
        return true;
			case CaptainGUIType.CloseButton: return OnCloseHover(GUIComp);
      case CaptainGUIType.HourglassButton: return OnHourglassHover(GUIComp);
      case CaptainGUIType.SkillButton: return OnSkillHover(GUIComp);
			case CaptainGUIType.WidgetButton: return OnWidgetHover(GUIComp);
			// Portrait and health-bar buttons behave like the widget background for both hover and
			// click.
			case CaptainGUIType.PortraitButton: return OnWidgetHover(GUIComp);
			case CaptainGUIType.HealthBarButton: return OnWidgetHover(GUIComp);
      case CaptainGUIType.ObjectButton:return OnObjectHover(GUIComp);

      case CaptainGUIType.DiceSwitcherButton:return OnDiceHover(GUIComp);
      case CaptainGUIType.DiceFaceButton:return OnFaceHover(GUIComp);

			// The highlight stays until OnHoverNothing resets it to -1 and marks the same four
			// groups dirty.
			case CaptainGUIType.WorkingSkillUp:
				workingSkillUpHighlight = GUIComp.UIIndex;
				SetComponentsDirty((int)CaptainGUIType.WorkingSkill);
				SetComponentsDirty((int)CaptainGUIType.PointsLeft);
        SetComponentsDirty((int)CaptainGUIType.WorkingSkillUp);
        SetComponentsDirty((int)CaptainGUIType.WorkingSkillUpIcon);
        return true;
      case CaptainGUIType.HelpButton: return OnHelpHover(GUIComp);
      case CaptainGUIType.TraitScrollButton: return OnTraitScrollHover(GUIComp);
      default:return false;
		}
	}

	public bool OnClick(CaptainButtonGUIComponent GUIComp)
	{
		switch ((CaptainGUIType)GUIComp.GUIType)
		{
			// Spends a point on the skill given by the button's UIIndex and marks dependent
			// components dirty. It then has DBUtils recompute trait parameters and combat dice,
			// since dice faces and the switcher display values derived from working skills.
			case CaptainGUIType.WorkingSkillUp:
				DBUtils.Instance.AssignCaptainWorkingSkillPoint((CrewClassDB.WorkingSkillType)GUIComp.UIIndex);
				SetComponentsDirty((int)CaptainGUIType.WorkingSkill);
				SetComponentsDirty((int)CaptainGUIType.PointsLeft);
				SetComponentsDirty((int)CaptainGUIType.WorkingSkillUp);
        SetComponentsDirty((int)CaptainGUIType.WorkingSkillUpIcon);
        SetComponentsDirty((int)CaptainGUIType.DiceFace);
        SetComponentsDirty((int)CaptainGUIType.DiceSwitcher);
        SetComponentsDirty((int)CaptainGUIType.WorkingSkillNotification);
        DBUtils.Instance.UpdateCaptainTraitsParameters();
				DBUtils.Instance.UpdateCaptainCombatDices();
				return true;
			
			// Switching needs at least one hired crew member; otherwise it falls through to return
			// false. On success this panel is deactivated, so OnSkillUnlocked skips its dirty
			// marks until the captain panel is active again.
			case CaptainGUIType.SwitchUI:
				if (gameDB.HiredCrew.Count > 0)
				{
					gameObject.SetActive(false);
					UICrew.SetActive(true);
          UICrew.GetComponent<CrewGUIManager>().OnShowUI();
					return true;
				}
				break;
			// Clicks on locked slots are ignored, so SkillSelected always refers to an unlocked
			// slot.
			case CaptainGUIType.SkillButton:
				if (GUIComp.UIIndex < DBUtils.Instance.GetCaptainSkillSlots())
				{
					SkillSelected = GUIComp.UIIndex;
          NavigationGUICoordinator.Instance.OnCaptainSkillSelected(SkillSelected);
          SetComponentsDirty((int)CaptainGUIType.Skill);
          SetComponentsDirty((int)CaptainGUIType.SkillBox);
					return true;
				}
				break;
      case CaptainGUIType.HourglassButton: return OnHourglassClick(GUIComp);
      case CaptainGUIType.CloseButton: return OnCloseClick(GUIComp);
			case CaptainGUIType.WidgetButton: return OnCompactPortraitClick(GUIComp);
			case CaptainGUIType.PortraitButton: return OnCompactPortraitClick(GUIComp);
			case CaptainGUIType.HealthBarButton: return OnCompactPortraitClick(GUIComp);
      case CaptainGUIType.DiceFaceButton: return OnSideClick(GUIComp);
      case CaptainGUIType.DiceSwitcherButton: return OnDiceClick(GUIComp);
      case CaptainGUIType.ObjectButton: return OnObjectClick(GUIComp);
      case CaptainGUIType.HelpButton: return OnHelpClick(GUIComp);
      case CaptainGUIType.TraitScrollButton: return OnTraitScrollClick(GUIComp);
		}

		return false;
	}

	/// <summary>
	/// The XOR means it acts only when the requested state differs from the current one, so
	/// repeated calls are harmless. Opening marks everything dirty before notifying the coordinator
	/// and calling ShowGUI; closing notifies and then hides.
	/// </summary>
	public void SetExpanded(bool expand, bool clicked = false)
	{
		bool wasExpanded = ExpandedGUI.activeInHierarchy;

		if (wasExpanded ^ expand)
		{
			ExpandedGUI.SetActive(expand);
			if (wasExpanded)
      {
        NavigationGUICoordinator.Instance.OnCaptainClosed();
        HideGUI();
      }
			else
			{
				SetAllComponentsDirty();
        NavigationGUICoordinator.Instance.OnCaptainExpanded();
        NotifyCaptainSelected(clicked);
        ShowGUI();
      }
		}
  }

	// Open the GUI when clicking on the portrait
	private bool OnCompactPortraitClick(CaptainButtonGUIComponent guiComp)
	{
		bool expand = !ExpandedGUI.activeInHierarchy;
		if (!CantOpen || !expand)
		{
			SetExpanded(expand, true);
			return true;
		}
		return false;
	}

  /// <summary>
  /// Flips the flag stored in gameDB.GUIConfig, so the choice persists beyond this panel, and
  /// redraws the icon with the new sprite and tooltip.
  /// </summary>
  private bool OnHourglassClick(CaptainButtonGUIComponent guiComp)
  {
    gameDB.GUIConfig.CaptainHourglassActive = !gameDB.GUIConfig.CaptainHourglassActive;
    SetComponentsDirty((int)CaptainGUIType.HourglassIcon);
    return true;
  }

  /// <summary>
  /// The highlight is set even when help is unavailable, although UpdateHelp then shows the
  /// disabled sprite; the return value reports availability.
  /// </summary>
  private bool OnHelpHover(CaptainButtonGUIComponent guiComp)
  {
    helpHighlight = true;
    SetComponentsDirty((int)CaptainGUIType.HelpIcon);
    return simEventManager.CanShowTutorialPopup();
  }
  /// <summary>
  /// Opens the captain tutorial at page 0 only when the simulation allows tutorial popups, and
  /// redraws the icon.
  /// </summary>
  private bool OnHelpClick(CaptainButtonGUIComponent guiComp)
  {
    if (simEventManager.CanShowTutorialPopup())
    {
      tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Captain, 0);
      SetComponentsDirty((int)CaptainGUIType.HelpIcon);
      return true;
    }
    return false;
  }

  /// <summary>
  /// A disabled scroll button gets no highlight, so OnHoverNothing's reset covers only buttons that
  /// can move.
  /// </summary>
  private bool OnTraitScrollHover(CaptainButtonGUIComponent guiComp)
  {
    if (IsScrollEnabled(guiComp.UIIndex))
    {
      traitScrollHighlight = guiComp.UIIndex;
      SetComponentsDirty((int)CaptainGUIType.TraitScrollIcon);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Recomputes the step and clamps it as IsScrollEnabled does, then stores it. From offset 0 the
  /// forward button gives 1. Everything is marked dirty because every trait slot shows a different
  /// trait after the shift.
  /// </summary>
  private bool OnTraitScrollClick(CaptainButtonGUIComponent guiComp)
  {
    if (IsScrollEnabled(guiComp.UIIndex))
    {
      int nextScrollIndex = (guiComp.UIIndex == 0) ? traitScrollIndex - 1 : traitScrollIndex + 1;  
      int clampedScrollOffset = Utils.ClampScrollOffset(nextScrollIndex, gameDB.Captain.Traits.Count, TraitSlots);
      if (nextScrollIndex == clampedScrollOffset)
      {
        traitScrollIndex = clampedScrollOffset;
        SetAllComponentsDirty();
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Only raises the flag; LateUpdate performs the collapse.
  /// </summary>
  private bool OnCloseClick(CaptainButtonGUIComponent guiComp)
  {
    close = true;
    return true;
  }

  /// <summary>
  /// Face clicks count as handled without changing state.
  /// </summary>
  private bool OnSideClick(CaptainButtonGUIComponent guiComp)
  {
    return true;
  }

  /// <summary>
  /// Selecting a die redraws both the switchers (active state) and the face row, which now shows
  /// that die's faces.
  /// </summary>
  private bool OnDiceClick(CaptainButtonGUIComponent guiComp)
  {
    diceSelected = guiComp.UIIndex;
    SetComponentsDirty((int)CaptainGUIType.DiceSwitcher);
    SetComponentsDirty((int)CaptainGUIType.DiceFace);
    return true;
  }

  /// <summary>
  /// Everything is marked dirty because the object and slot sprites depend on whether the
  /// coordinator now has the inventory open.
  /// </summary>
  private bool OnObjectClick(CaptainButtonGUIComponent guiComp)
  {
    NavigationGUICoordinator.Instance.OnCaptainObjectClicked();
    SetAllComponentsDirty();
    return true;
  }

  /// <summary>
  /// Close and hourglass hovers exclude each other, so moving straight from one to the other never
  /// leaves both highlighted.
  /// </summary>
  private bool OnCloseHover(CaptainButtonGUIComponent guiComp)
  {
    closeHovered = true;
    hourglassHovered = false;
    SetComponentsDirty((int)CaptainGUIType.CloseIcon);
    SetComponentsDirty((int)CaptainGUIType.HourglassIcon);
    return true;
  }

  private bool OnHourglassHover(CaptainButtonGUIComponent guiComp)
  {
    hourglassHovered = true;
    closeHovered = false;
    SetComponentsDirty((int)CaptainGUIType.HourglassIcon);
    SetComponentsDirty((int)CaptainGUIType.CloseIcon);
    return true;
  }

  /// <summary>
  /// The highlight is stored even for locked slots, but UpdateSkillBox blanks those anyway; the
  /// return value is false for them.
  /// </summary>
  private bool OnSkillHover(CaptainButtonGUIComponent guiComp)
  {
    skillHighlight = guiComp.UIIndex;
    SetComponentsDirty((int)CaptainGUIType.SkillBox);
    return guiComp.UIIndex < DBUtils.Instance.GetCaptainSkillSlots();
  }

  /// <summary>
  /// Unlike OnCaptainHovered, this leaves widgetHoveredThisFrame untouched, so LateUpdate resets
  /// widgetHovered unless that flag is still set. The -1 asks the coordinator to show the path for
  /// the captain.
  /// </summary>
  private bool OnWidgetHover(CaptainButtonGUIComponent guiComp)
  {
    if (!CantOpen)
    {
      widgetHovered = true;
      SetComponentsDirty((int)CaptainGUIType.WidgetBackground);

      // Show path to Captain
      NavigationGUICoordinator.Instance.OnCrewMemberHovered(-1, NavigationGUICoordinator.GUIType.Captain);
      return true;
    }
    return false;
  }

  private bool OnObjectHover(CaptainButtonGUIComponent guiComp)
  {
    objectHovered = true;
    SetComponentsDirty((int)CaptainGUIType.Object);
    SetComponentsDirty((int)CaptainGUIType.ObjectSlot);
    return true;
  }

  /// <summary>
  /// Returns false even though it updates the face highlight.
  /// </summary>
  private bool OnFaceHover(CaptainButtonGUIComponent guiComp)
  {
    faceHighlight = guiComp.UIIndex;
    SetComponentsDirty((int)CaptainGUIType.DiceFace);
    return false;
  }

  private bool OnDiceHover(CaptainButtonGUIComponent guiComp)
  {
    diceHighlight = guiComp.UIIndex;
    SetComponentsDirty((int)CaptainGUIType.DiceSwitcher);
    return true;
  }
  #endregion

  /// <summary>
  /// Each highlight is cleared and redrawn only when it is actually set, which avoids marking
  /// components dirty on every frame with nothing hovered. skillHighlight, switchUIHighlight and
  /// widgetHovered are reset in LateUpdate instead.
  /// </summary>
  protected override void OnHoverNothing()
  {
    if (closeHovered)
    {
      closeHovered = false;
      SetComponentsDirty((int)CaptainGUIType.CloseIcon);
    }
    if (hourglassHovered)
    {
      hourglassHovered = false;
      SetComponentsDirty((int)CaptainGUIType.HourglassIcon);
    }
    if (objectHovered)
    {
      objectHovered = false;
      SetComponentsDirty((int)CaptainGUIType.Object);
      SetComponentsDirty((int)CaptainGUIType.ObjectSlot);
    }
    if (faceHighlight != -1)
    {
      faceHighlight = -1;
      SetComponentsDirty((int)CaptainGUIType.DiceFace);
    }
    if (diceHighlight != -1)
    {
      diceHighlight = -1;
      SetComponentsDirty((int)CaptainGUIType.DiceSwitcher);
    }
    if (workingSkillUpHighlight != -1)
    {
      workingSkillUpHighlight = -1;
      SetComponentsDirty((int)CaptainGUIType.WorkingSkill);
      SetComponentsDirty((int)CaptainGUIType.PointsLeft);
      SetComponentsDirty((int)CaptainGUIType.WorkingSkillUp);
      SetComponentsDirty((int)CaptainGUIType.WorkingSkillUpIcon);
    }
    if (helpHighlight)
    {
      helpHighlight = false;
      SetComponentsDirty((int)CaptainGUIType.HelpIcon);
    }
    if (traitScrollHighlight != -1)
    {
      traitScrollHighlight = -1;
      SetComponentsDirty((int)CaptainGUIType.TraitScrollIcon);
    }
  }

  /// <summary>
  /// Resets selections and highlights to -1, except diceSelected, which is set to 0 so the first
  /// die's faces show. Everything is then marked dirty so the next pass redraws from these values.
  /// </summary>
  protected override void Init()
	{
		SkillSelected = -1;
    faceHighlight = -1;
    diceSelected = 0;
    diceHighlight = -1;
		workingSkillUpHighlight = -1;
    traitScrollHighlight = -1;
    SetAllComponentsDirty();
  }

	/// <summary>
	/// Portrait, health bar, health text and HP change icon are redrawn every frame, because HP and
	/// its modifiers can change from code outside this panel. The one-frame flags are cleared after
	/// that.
	/// </summary>
	private void LateUpdate()
	{
    SetComponentsDirty((int)CaptainGUIType.Portrait);
    SetComponentsDirty((int)CaptainGUIType.HealthBar);
    SetComponentsDirty((int)CaptainGUIType.HealthText);
    SetComponentsDirty((int)CaptainGUIType.HPChangeIcon);
    if (switchUIHighlight)
		{
			switchUIHighlight = false;
			SetComponentsDirty((int)CaptainGUIType.SwitchUISprite);
		}
		// The close request is handled here, after that frame's event handlers have run, and
		// passes clicked = true to SetExpanded.
		if (close)
		{
			SetExpanded(false, true);
			close = false;
		}
    if (skillHighlight != -1)
    {
      skillHighlight = -1;
      SetComponentsDirty((int)CaptainGUIType.SkillBox);
    }
    // Once the hover has been drawn (ThisFrame cleared) or was never marked for this frame, the
    // background returns to its idle sprite.
    if (widgetHovered && !widgetHoveredThisFrame)
    {
      widgetHovered = false;
      SetComponentsDirty((int)CaptainGUIType.WidgetBackground);
    }
    // Keyboard shortcut to toggle the captain screen
    if (HotkeyManager.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.Captain))
    {
      // The hotkey toggles the panel through the same path as a portrait click, so CantOpen blocks
      // it from opening but not from closing.
      OnCompactPortraitClick(null);
    }
  }
}
