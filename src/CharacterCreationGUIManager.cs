/*
 * Runs the character-creation screen, where the player sets the captain's name, spends
 * working-skill points, picks one trait from a popup, toggles tutorial and ironman options, and
 * then starts play or returns to the menu. Button components report hover and click through
 * OnHover and OnClick. The handlers change private highlight and selection flags, write captain
 * data through DBUtils and gameDB, and mark component IDs dirty. UpdateGUIComponent then sends
 * each refreshed component to an Update method, which picks its sprite, colour and tooltip from
 * those flags and the stored captain data. ShowGUI calls Init to reset the captain and every flag
 * before anything is drawn. Play is allowed only once the name is set, no points are left and a
 * trait is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class CharacterCreationGUIManager : GUIManager
{ 
	/// <summary>
	/// ShowGUI activates all of these objects and HideGUI deactivates them, with no other
	/// filtering.
	/// </summary>
	public GameObject[] GUIObjects;
	public KeyboardInputManager KeyboardManager;
	public MainMenuGUIManager MainMenuGUI;
	public InfoBoxGUIManager InfoBoxGUI;
	public MainMenuMusicController MainMenuMusic;
	
	/// <summary>
	/// While a name edit is in progress, UpdateCaptainName copies this field's raw string into
	/// gameDB.Captain.Name on every refresh, so the stored name follows each keystroke.
	/// </summary>
	public EditableTextManager EditableText;
	public TextMesh CaptainNameTextMesh;
	
	// Cut-scene video player    
	private SimpleVideoPlayer VideoPlayer;
	/// <summary>
	/// Looked up with FindObjectOfType in Init if it is still null, and looked up again just before
	/// a tutorial session starts.
	/// </summary>
	private TutorialManager tutorialManager;
	
	/// <summary>
	/// Hover highlight flag. An On*Hover handler sets it and OnHoverNothing clears it, and each
	/// change marks the matching component dirty.
	/// </summary>
	private bool SelectedTraitHighlight = false;
	/// <summary>
	/// True while the trait popup is open. It shows the popup object, blanks the working-skill
	/// tooltips and makes skill up and down clicks return false.
	/// </summary>
	private bool TraitSelected = false;
	private bool PlayHighlight = false;
	private bool MenuHighlight = false;
    /// <summary>
    /// Set by OnMenuClick and consumed in LateUpdate, so the screen is hidden after the frame's
    /// input handling rather than in the middle of it.
    /// </summary>
    private bool hide = false;
	
	/// <summary>
	/// UIIndex of the hovered skill up button, or -1 when none is hovered; UpdateWorkingSkillUp
	/// compares each button's UIIndex against it.
	/// </summary>
	private int levelUpHighlight;
    /// <summary>
    /// Same rule for the skill down buttons, with -1 meaning none; Init and OnHoverNothing reset it
    /// to -1.
    /// </summary>
    private int levelDownHighlight;
	
	/// <summary>
	/// Position of the hovered popup trait in the filtered character-creation trait list, or -1
	/// when none.
	/// </summary>
	private int traitPopupHighlight;
	/// <summary>
	/// Position of the chosen popup trait in the same filtered list, or -1 when none. Title,
	/// description and assign rendering all return early on -1.
	/// </summary>
	private int traitPopupSelected;
	private bool assignPopupHighlight = false;
	private bool closePopupHighlight = false;
    private bool tutorialHighlight = false;
    private bool tutorialSelected = false;
    private bool ironmanHighlight = false;
    private bool ironmanSelected = false;

	/// <summary>
	/// Members are cast to int and compared with GetGuiID and passed to SetComponentsDirty. Values
	/// run from 0 in declaration order, so inserting or reordering a member shifts the integer of
	/// every member after it.
	/// </summary>
	public enum CharacterCreationGUIType {		
		SelectedTraitIcon,
		SelectedTraitButton,
		TraitsPopup,
		TraitsPopupTraitIcon,
		TraitsPopupTraitButton,
		TraitsPopupTraitTitle,
		TraitsPopupTraitDescription,
		TraitsPopupAssignButton,
		TraitsPopupAssignBack,
		TraitsPopupCloseButton,
		TraitsPopupCloseBack,
		CaptainName,
		CaptainNameButton,
		WorkingSkillValue,
		WorkingSkillUp,
		WorkingSkillUpButton,
		WorkingSkillPointsLeft,
		PlayBack,
		PlayButton,
		MenuBack,
		MenuButton,
		PlayText,
		TutorialCheckBoxSprite,
		TutorialCheckBoxButton,
        TraitsPopupAssignText,
        WorkingSkillDown,
        WorkingSkillDownButton,
        IronmanCheckBoxSprite,
        IronmanCheckBoxButton,
	}
	
	// Get text from DB
	int tp_CHARCREATION_00 = "CHARCREATION_00".GetHashCode();
	/// <summary>
	/// Each field holds the string hash of a text key and serves as the integer id passed to
	/// GetTooltip or GetFilledTooltip.
	/// </summary>
	int tp_CHARCREATION_01 = "CHARCREATION_01".GetHashCode();
	int tp_CHARCREATION_03 = "CHARCREATION_03".GetHashCode();
	int tp_CHARCREATION_04 = "CHARCREATION_04".GetHashCode();
	int tp_CHARCREATION_05 = "CHARCREATION_05".GetHashCode();
	int tp_CHARCREATION_06 = "CHARCREATION_06".GetHashCode();
	int tp_CHARCREATION_07 = "CHARCREATION_07".GetHashCode();
    int tp_CHARCREATION_08 = "CHARCREATION_08".GetHashCode();
    int tp_CHARCREATION_09 = "CHARCREATION_09".GetHashCode();
    int tp_CHARCREATION_10 = "CHARCREATION_10".GetHashCode();
    int tp_CHARCREATION_11 = "CHARCREATION_11".GetHashCode();
    int tp_CHARCREATION_12 = "CHARCREATION_12".GetHashCode();
    int tp_CHARCREATION_13 = "CHARCREATION_13".GetHashCode();
    int tp_CHARCREATION_14 = "CHARCREATION_14".GetHashCode();
    int tp_CHARCREATION_15 = "CHARCREATION_15".GetHashCode();
    int tp_CHARCREATION_16 = "CHARCREATION_16".GetHashCode();
    int tp_CHARCREATION_17 = "CHARCREATION_17".GetHashCode();
    int tp_WORKINGSKILL_01 = "WORKINGSKILL_01".GetHashCode();

	/// <summary>
	/// Objects are activated before Init, so the components exist when Init marks everything dirty;
	/// the base class runs last.
	/// </summary>
	public override void ShowGUI()
	{
		foreach(GameObject obj in GUIObjects)
			obj.SetActive(true);
			
		Init();
			
		base.ShowGUI();
	}

	
	/// <summary>
	/// Deactivates the screen's objects but leaves captain data and flags as they are; they are
	/// reset only by the next ShowGUI through Init.
	/// </summary>
	public override void HideGUI()
	{
		foreach(GameObject obj in GUIObjects)
			obj.SetActive(false);
			
		base.HideGUI();
	}
	
	/// <summary>
	/// Play needs three things: a captain name, zero unassigned points and at least one trait. For
	/// example, with the name set, 0 points left and no trait, this returns false.
	/// </summary>
	private bool IsPlayEnabled()
	{
		if (!Singleton<DBUtils>.Instance.IsCaptainNameSet())
			return false;
		
		if (Singleton<DBUtils>.Instance.GetCaptainPointsLeftToAssign() > 0)
			return false;
		
		if (Singleton<DBUtils>.Instance.GetMemberTraits(-1).Count == 0)
			return false;
		
		return true;
	}

    /// <summary>
    /// Shows the captain's current trait icon, or the generic selected or unselected sprite when
    /// there is no trait. The tooltip always ends with the general trait hint.
    /// </summary>
    private void UpdateSelectedTraitIcon(CharacterCreationSpriteGUIComponent guiComp)
    {
        List<CrewTraitSpecsDB.CrewTraitType> traits = Singleton<DBUtils>.Instance.GetMemberTraits(-1);
        StringBuilder s = new StringBuilder(100);
        
        if (traits.Count == 0)
        {
            // empty set
            guiComp.Change(SelectedTraitHighlight ? Singleton<CharacterCreationGUISingleton>.Instance.TraitSelected : Singleton<CharacterCreationGUISingleton>.Instance.TraitUnselected);
        }
        else
        {
            // First needs a TraitGUIElements entry for the trait. Only the first assigned trait is
            // shown, which fits the assign click keeping at most one.
            TraitGUIElements traitGUI = Singleton<TraitGUISingleton>.Instance.Elements.First((e) => { return e.Type == traits[0]; });
            guiComp.Change(SelectedTraitHighlight ? traitGUI.IconSelected : traitGUI.Icon);
            
            s.AppendLine(GetFilledTooltip(tp_CHARCREATION_15, EnumUtil<CrewTraitSpecsDB.CrewTraitType>.ToString(traits[0]).ToBold()));
            s.AppendLine("----");
        }

        s.Append(GetTooltip(tp_CHARCREATION_08));
        guiComp.SetTooltipText(s.ToString());
    }
	
	
	private void UpdateTraitsPopup(CharacterCreationSpriteGUIComponent guiComp)
	{
		guiComp.gameObject.SetActive(TraitSelected);
	}
	
	
	/// <summary>
	/// Rebuilds the filtered list of trait types on each call. UIIndex is the icon's position in
	/// that list, so it must be below the list's count.
	/// </summary>
	private void UpdateTraitsPopupTraitIcon(CharacterCreationSpriteGUIComponent guiComp)
	{
		List<CrewTraitSpecsDB.CrewTraitType> traits = gameStaticDB.Traits.Parameters.Where(
			(t) => { return CrewTraitSpecsDB.IsTraitInCharacterCreation(t.Type);}
			).Select(
			(t) => { return t.Type;}).ToList();
		
		TraitGUIElements traitGUI = Singleton<TraitGUISingleton>.Instance.Elements.First((e) => { return e.Type == traits[guiComp.UIIndex]; });
		// The big icon is drawn selected when the icon is hovered or is the chosen one, so hover
		// and selection look the same.
		guiComp.Change((traitPopupHighlight == guiComp.UIIndex || traitPopupSelected == guiComp.UIIndex) ? traitGUI.BigIconSelected : traitGUI.BigIcon);
		
		StringBuilder s = new StringBuilder(100);
        s.AppendLine(GetFilledTooltip(tp_CHARCREATION_09, EnumUtil<CrewTraitSpecsDB.CrewTraitType>.ToString(traits[guiComp.UIIndex]).ToBold()));
        s.AppendLine("----");
        s.Append(GetTooltip(tp_CHARCREATION_10));
        guiComp.SetTooltipText(s.ToString());
	}
	
	
	/// <summary>
	/// Shows the chosen trait's name, or empty text when nothing is chosen.
	/// </summary>
	private void UpdateTraitsPopupTraitTitle(CharacterCreationTextGUIComponent guiComp)
	{
		if (traitPopupSelected == -1)
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		// This filter must list traits in the same order as the icon list, because
		// traitPopupSelected indexes both.
		List<TraitParam> traits = gameStaticDB.Traits.Parameters.Where((t) => { return CrewTraitSpecsDB.IsTraitInCharacterCreation(t.Type);}).ToList();
		
		// Looks up the name spec by the trait's type instead of by position, because ParamSpecs is
		// not filtered.
		TraitParamSpec traitSpec = gameStaticDB.Traits.ParamSpecs.First(
			(t) => { return t.Type == traits[traitPopupSelected].Type;});
		
		guiComp.Change(traitSpec.Name);
	}
	
	
	/// <summary>
	/// Shows the chosen trait's description, or empty text when nothing is chosen.
	/// </summary>
	private void UpdateTraitsPopupTraitDescription(CharacterCreationTextGUIComponent guiComp)
	{
		if (traitPopupSelected == -1)
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		// Filters ParametersCaptain, not Parameters, and indexes it with traitPopupSelected, so
		// both filtered lists are read with the same position.
		List<TraitParam> traits = gameStaticDB.Traits.ParametersCaptain.Where((t) => { return CrewTraitSpecsDB.IsTraitInCharacterCreation(t.Type);}).ToList();
		guiComp.Change(traits[traitPopupSelected].Description);
	}
	

	
	/// <summary>
	/// With no chosen trait, the assign button shows its inactive sprite and has no tooltip.
	/// Otherwise the sprite follows hover and the tooltip names the trait.
	/// </summary>
	private void UpdateTraitsPopupAssignBack(CharacterCreationSpriteGUIComponent guiComp)
	{
		if (traitPopupSelected == -1)
		{
			guiComp.Change(Singleton<CharacterCreationGUISingleton>.Instance.AssignInactive);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		List<CrewTraitSpecsDB.CrewTraitType> traits = gameStaticDB.Traits.Parameters.Where((t) => { return CrewTraitSpecsDB.IsTraitInCharacterCreation(t.Type);}).Select((t) => { return t.Type;}).ToList();
		guiComp.Change(assignPopupHighlight ? Singleton<CharacterCreationGUISingleton>.Instance.AssignHighlight : Singleton<CharacterCreationGUISingleton>.Instance.AssignIdle);
		guiComp.SetTooltipText(GetFilledTooltip(tp_CHARCREATION_11, EnumUtil<CrewTraitSpecsDB.CrewTraitType>.ToString(traits[traitPopupSelected])));
	}
	
	
	/// <summary>
	/// Only the text colour changes: inactive grey-out with no choice, otherwise selected or
	/// unselected colour by hover.
	/// </summary>
	private void UpdateTraitsPopupAssignText(CharacterCreationTextGUIComponent guiComp)
	{
		if (traitPopupSelected == -1)
		{
			guiComp.ChangeColor(Singleton<CharacterCreationGUISingleton>.Instance.InactiveTextColor);
			return;
		}
		
		guiComp.ChangeColor(assignPopupHighlight ? Singleton<CharacterCreationGUISingleton>.Instance.SelectedTextColor : Singleton<CharacterCreationGUISingleton>.Instance.UnselectedTextColor);
	}
	
	
	private void UpdateTraitsPopupCloseBack(CharacterCreationSpriteGUIComponent guiComp)
	{
		guiComp.Change(closePopupHighlight ? Singleton<CharacterCreationGUISingleton>.Instance.CloseHighlight : Singleton<CharacterCreationGUISingleton>.Instance.CloseIdle);
        guiComp.SetTooltipText(GetTooltip(tp_CHARCREATION_14));
	}

	
	/// <summary>
	/// While editing, it shows the formatted edit string with no tooltip and stores the plain
	/// string as the captain name. Otherwise it shows the stored name with the name tooltip.
	/// </summary>
	private void UpdateCaptainName(CharacterCreationTextGUIComponent guiComp)
	{
		if (EditableText.IsEditing())
		{
			guiComp.Change(EditableText.GetFormattedString());
			guiComp.SetTooltipText(string.Empty);
			gameDB.Captain.Name = EditableText.GetString();
		}
		else
		{
			guiComp.Change(gameDB.Captain.Name);
			guiComp.SetTooltipText(GetTooltip(tp_CHARCREATION_00));
		}
	}
	
	
	/// <summary>
	/// The same UIIndex is cast to both WorkingSkillType and ClassType, so each component's index
	/// must be valid in both enums.
	/// </summary>
	private void UpdateWorkingSkillValue(CharacterCreationTextGUIComponent guiComp)
	{
		int skillValue = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(-1, (CrewClassDB.WorkingSkillType)guiComp.UIIndex);
		guiComp.Change(skillValue.ToString());

        string description = gameStaticDB.GetClassFromType((CrewClassDB.ClassType)guiComp.UIIndex).Description;
        // Tooltips are empty while the trait popup is open, so they do not show over it.
        if (TraitSelected)
        {
            guiComp.SetTooltipText(string.Empty);
        }
        else
        {
            StringBuilder tooltiptext = new StringBuilder(200);
            tooltiptext.AppendLine(GetFilledTooltip(tp_CHARCREATION_01, description));

            // Smart trait bonus for this working skill.
            AssignedTrait trait = gameDB.Captain.Traits.FirstOrDefault((t) => { return t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart; });
            // The Smart trait's first parameter holds the index of the skill it boosts. For
            // example, with parameter 2 only the component whose UIIndex is 2 gets the bonus line.
            if (trait != null
                && trait.Parameters.Count > 0
                && trait.Parameters[0] == guiComp.UIIndex)
            {
                // The bonus is truncated to int and shown with a sign through
                // Utils.GetSignedNumber, so a bonus of 1 is shown signed.
                int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Smart);
                tooltiptext.AppendLine("----");
                tooltiptext.Append(GetFilledTooltip(tp_WORKINGSKILL_01, Utils.GetSignedNumber(bonus)));
            }
            
            guiComp.SetTooltipText(tooltiptext.TrimEnd().ToString());
        }
	}
	
	
	/// <summary>
	/// The up arrow is shown only while points remain. When it is hidden, its sprite is left
	/// unchanged, though its tooltip is still updated.
	/// </summary>
	private void UpdateWorkingSkillUp(CharacterCreationSpriteGUIComponent guiComp)
	{
		bool isActive = Singleton<DBUtils>.Instance.GetCaptainPointsLeftToAssign() > 0;
		guiComp.gameObject.SetActive(isActive);
		if (isActive)
		{
			guiComp.Change(guiComp.UIIndex == levelUpHighlight? Singleton<CharacterCreationGUISingleton>.Instance.LevelUpHighlight :Singleton<CharacterCreationGUISingleton>.Instance.LevelUpIdle);
		}

        if (TraitSelected)
        {
            guiComp.SetTooltipText(string.Empty);
        }
        else
        {
			string workingSkillName = gameStaticDB.GetClassFromType((CrewClassDB.ClassType)guiComp.UIIndex).SkillName;
			guiComp.SetTooltipText(GetFilledTooltip(tp_CHARCREATION_03, workingSkillName));
        }
	}


    /// <summary>
    /// The down arrow is shown only when the skill is above 0. When hidden, its sprite is set to
    /// null.
    /// </summary>
    private void UpdateWorkingSkillDown(CharacterCreationSpriteGUIComponent guiComp)
    {
        int skillValue = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(-1, (CrewClassDB.WorkingSkillType)guiComp.UIIndex);
        bool isActive = skillValue > 0;
        guiComp.gameObject.SetActive(isActive);
        if (isActive)
        {
            guiComp.Change(guiComp.UIIndex == levelDownHighlight ? Singleton<CharacterCreationGUISingleton>.Instance.LevelDownHighlight : Singleton<CharacterCreationGUISingleton>.Instance.LevelDownIdle);
        }
        else
        {
            guiComp.Change(null);
        }

        if (TraitSelected)
        {
            guiComp.SetTooltipText(string.Empty);
        }
        else
        {
			string workingSkillName = gameStaticDB.GetClassFromType((CrewClassDB.ClassType)guiComp.UIIndex).SkillName;
			guiComp.SetTooltipText(GetFilledTooltip(tp_CHARCREATION_16, workingSkillName));
        }
    }
	
	
	/// <summary>
	/// PointsLeft is used as a format string, with the remaining count as its single argument.
	/// </summary>
	private void UpdateWorkingSkillPointsLeft(CharacterCreationTextGUIComponent guiComp)
	{
		int assignLeft = Singleton<DBUtils>.Instance.GetCaptainPointsLeftToAssign();
		guiComp.Change(string.Format(Singleton<CharacterCreationGUISingleton>.Instance.PointsLeft, assignLeft.ToString()));
	}
	
	
	/// <summary>
	/// When play is disabled, the tooltip lists each unmet condition it checks: points left and no
	/// trait. The name condition from IsPlayEnabled adds no line here.
	/// </summary>
	private void UpdatePlayBack(CharacterCreationSpriteGUIComponent guiComp)
	{
		if (IsPlayEnabled())
		{
            guiComp.Change(PlayHighlight ? Singleton<CharacterCreationGUISingleton>.Instance.PlayHighlight : Singleton<CharacterCreationGUISingleton>.Instance.PlayIdle);
            guiComp.SetTooltipText(GetTooltip(tp_CHARCREATION_04));
		}
		else
		{
			guiComp.Change(Singleton<CharacterCreationGUISingleton>.Instance.PlayInactive);

            //tooltip
			StringBuilder tooltiptext = new StringBuilder(100);
            tooltiptext.AppendLine(GetTooltip(tp_CHARCREATION_05));
            tooltiptext.AppendLine("----");

            if (Singleton<DBUtils>.Instance.GetCaptainPointsLeftToAssign() > 0)
            {
                tooltiptext.AppendLine(GetTooltip(tp_CHARCREATION_06));
            }
            if (Singleton<DBUtils>.Instance.GetMemberTraits(-1).Count == 0)
            {
                tooltiptext.AppendLine(GetTooltip(tp_CHARCREATION_07));
            }

			guiComp.SetTooltipText(tooltiptext.TrimEnd().ToString());
		}
	}
	
	
	private void UpdateMenuBack(CharacterCreationSpriteGUIComponent guiComp)
	{
		guiComp.Change(MenuHighlight ? Singleton<CharacterCreationGUISingleton>.Instance.MenuHighlight : Singleton<CharacterCreationGUISingleton>.Instance.MenuIdle); 
		guiComp.SetTooltipText(GetTooltip(tp_CHARCREATION_13));
	}
	
	
	/// <summary>
	/// Uses the same enabled check as UpdatePlayBack, so the text colour and background agree.
	/// </summary>
	private void UpdatePlayText(CharacterCreationTextGUIComponent guiComp)
	{
		if (IsPlayEnabled())
		{
			guiComp.ChangeColor(PlayHighlight ? Singleton<CharacterCreationGUISingleton>.Instance.SelectedTextColor: Singleton<CharacterCreationGUISingleton>.Instance.UnselectedTextColor);
		}
		else 
		{
			guiComp.ChangeColor(Singleton<CharacterCreationGUISingleton>.Instance.InactiveTextColor);
		}
	}
	
	
	/// <summary>
	/// Picks one of four sprites from the hover and checked flags.
	/// </summary>
	private void UpdateTutorialCheckBox(CharacterCreationSpriteGUIComponent guiComp)
	{
		if (tutorialHighlight)
		{
			guiComp.Change(tutorialSelected ? Singleton<CharacterCreationGUISingleton>.Instance.CheckBoxHighlightChecked : Singleton<CharacterCreationGUISingleton>.Instance.CheckBoxHighlightUnchecked);
		}
		else
		{
			guiComp.Change(tutorialSelected ? Singleton<CharacterCreationGUISingleton>.Instance.CheckBoxIdleChecked : Singleton<CharacterCreationGUISingleton>.Instance.CheckBoxIdleUnchecked);
		}

        guiComp.SetTooltipText(GetTooltip(tp_CHARCREATION_12));
	}


    /// <summary>
    /// Same four-sprite choice as the tutorial checkbox, driven by the ironman flags.
    /// </summary>
    private void UpdateIronmanCheckBox(CharacterCreationSpriteGUIComponent guiComp)
    {
        if (ironmanHighlight)
        {
            guiComp.Change(ironmanSelected ? Singleton<CharacterCreationGUISingleton>.Instance.CheckBoxHighlightChecked : Singleton<CharacterCreationGUISingleton>.Instance.CheckBoxHighlightUnchecked);
        }
        else
        {
            guiComp.Change(ironmanSelected ? Singleton<CharacterCreationGUISingleton>.Instance.CheckBoxIdleChecked : Singleton<CharacterCreationGUISingleton>.Instance.CheckBoxIdleUnchecked);
        }

        guiComp.SetTooltipText(GetTooltip(tp_CHARCREATION_17));
    }
	
	
	// GUI UPDATE
	protected override void UpdateAllGUIComponents()
	{
		
	}
	
	
	/// <summary>
	/// Dispatches by integer GUI id. Each cast assumes the component type bound to that id; ids not
	/// listed, such as button ids, are ignored.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch (comp.component.GetGuiID())
		{
		case (int)CharacterCreationGUIType.SelectedTraitIcon:		UpdateSelectedTraitIcon((CharacterCreationSpriteGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.TraitsPopup:				UpdateTraitsPopup((CharacterCreationSpriteGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.TraitsPopupTraitIcon:	UpdateTraitsPopupTraitIcon((CharacterCreationSpriteGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.TraitsPopupTraitTitle:	UpdateTraitsPopupTraitTitle((CharacterCreationTextGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.TraitsPopupTraitDescription: UpdateTraitsPopupTraitDescription((CharacterCreationTextGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.TraitsPopupAssignBack:	UpdateTraitsPopupAssignBack((CharacterCreationSpriteGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.TraitsPopupAssignText:	UpdateTraitsPopupAssignText((CharacterCreationTextGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.TraitsPopupCloseBack:	UpdateTraitsPopupCloseBack((CharacterCreationSpriteGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.CaptainName:				UpdateCaptainName((CharacterCreationTextGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.WorkingSkillValue:		UpdateWorkingSkillValue((CharacterCreationTextGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.WorkingSkillUp:			UpdateWorkingSkillUp((CharacterCreationSpriteGUIComponent)comp.component); break;
        case (int)CharacterCreationGUIType.WorkingSkillDown:        UpdateWorkingSkillDown((CharacterCreationSpriteGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.WorkingSkillPointsLeft:	UpdateWorkingSkillPointsLeft((CharacterCreationTextGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.PlayBack:				UpdatePlayBack((CharacterCreationSpriteGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.MenuBack:				UpdateMenuBack((CharacterCreationSpriteGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.PlayText:				UpdatePlayText((CharacterCreationTextGUIComponent)comp.component); break;
		case (int)CharacterCreationGUIType.TutorialCheckBoxSprite:	UpdateTutorialCheckBox((CharacterCreationSpriteGUIComponent)comp.component); break;
        case (int)CharacterCreationGUIType.IronmanCheckBoxSprite:	UpdateIronmanCheckBox((CharacterCreationSpriteGUIComponent)comp.component); break;
		}
	}
	
	
	// INPUT
	protected override void OnHoverNothing()
	{
		// Each flag is reset only if it was set, so only components whose look actually changes
		// are marked dirty.
		if (SelectedTraitHighlight)
		{
			SelectedTraitHighlight = false;
			SetComponentsDirty((int)CharacterCreationGUIType.SelectedTraitIcon);
		}
		
		if (MenuHighlight)
		{
			MenuHighlight = false;
			SetComponentsDirty((int)CharacterCreationGUIType.MenuBack);
		}
		
		if (PlayHighlight)
		{
			PlayHighlight = false;
			SetComponentsDirty((int)CharacterCreationGUIType.PlayBack);
			SetComponentsDirty((int)CharacterCreationGUIType.PlayText);
		}
		
		// -1 means no up button is hovered, matching the initial value from Init.
		if(levelUpHighlight != -1)
		{
			levelUpHighlight = -1;
			SetComponentsDirty((int)CharacterCreationGUIType.WorkingSkillUp);
		}

        if (levelDownHighlight != -1)
        {
            levelDownHighlight = -1;
            SetComponentsDirty((int)CharacterCreationGUIType.WorkingSkillDown);
        }
		
		if (assignPopupHighlight)
		{
			assignPopupHighlight = false;
			SetComponentsDirty((int)CharacterCreationGUIType.TraitsPopupAssignBack);
			SetComponentsDirty((int)CharacterCreationGUIType.TraitsPopupAssignText);
		}

		if (closePopupHighlight)
		{
			closePopupHighlight = false;
			SetComponentsDirty((int)CharacterCreationGUIType.TraitsPopupCloseBack);
		}	
		
		if (traitPopupHighlight != -1)
		{
			traitPopupHighlight = -1;
			SetComponentsDirty((int)CharacterCreationGUIType.TraitsPopupTraitIcon);
		}
        
        if (tutorialHighlight)
		{
			tutorialHighlight = false;
			SetComponentsDirty((int)CharacterCreationGUIType.TutorialCheckBoxSprite);
		}

        if (ironmanHighlight)
        {
            ironmanHighlight = false;
            SetComponentsDirty((int)CharacterCreationGUIType.IronmanCheckBoxSprite);
        }
	}
	
	
	/// <summary>
	/// Routes a button hover by its GUIType. Unknown types return false.
	/// </summary>
	public bool OnHover(CharacterCreationButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
		case CharacterCreationGUIType.SelectedTraitButton:		return OnSelectedTraitHover(guiComp);
		case CharacterCreationGUIType.TraitsPopupTraitButton:	return OnTraitsPopupTraitHover(guiComp);
		case CharacterCreationGUIType.TraitsPopupAssignButton:	return OnTraitsPopupAssignHover(guiComp);
		case CharacterCreationGUIType.WorkingSkillUpButton:		return OnWorkingSkillUpHover(guiComp);
		case CharacterCreationGUIType.PlayButton:				return OnPlayHover(guiComp);
		case CharacterCreationGUIType.MenuButton:				return OnMenuHover(guiComp);
		case CharacterCreationGUIType.CaptainNameButton:		return OnCaptainNameHover(guiComp);
		case CharacterCreationGUIType.TraitsPopupCloseButton:	return OnPopupCloseHover(guiComp);
        case CharacterCreationGUIType.TutorialCheckBoxButton:   return OnTutorialHover(guiComp);
        case CharacterCreationGUIType.IronmanCheckBoxButton:    return OnIronmanHover(guiComp);
        case CharacterCreationGUIType.WorkingSkillDownButton:   return OnWorkingSkillDownHover(guiComp);
		default:												return false;
		}
	}
	
	
	/// <summary>
	/// Routes a button click by its GUIType. Unknown types return false, and each handler's result
	/// is passed through.
	/// </summary>
	public bool OnClick(CharacterCreationButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
		case CharacterCreationGUIType.SelectedTraitButton:		return OnSelectedTraitClick(guiComp);
		case CharacterCreationGUIType.TraitsPopupTraitButton:	return OnTraitsPopupTraitClick(guiComp);
		case CharacterCreationGUIType.TraitsPopupAssignButton:	return OnTraitsPopupAssignClick(guiComp);
		case CharacterCreationGUIType.WorkingSkillUpButton:		return OnWorkingSkillUpClick(guiComp);
		case CharacterCreationGUIType.PlayButton:				return OnPlayClick(guiComp);
		case CharacterCreationGUIType.MenuButton:				return OnMenuClick(guiComp);
		case CharacterCreationGUIType.CaptainNameButton:		return OnCaptainNameClick(guiComp);
		case CharacterCreationGUIType.TraitsPopupCloseButton:	return OnPopupCloseClick(guiComp);
		case CharacterCreationGUIType.TutorialCheckBoxButton:	return OnTutorialClick(guiComp);
        case CharacterCreationGUIType.WorkingSkillDownButton:   return OnWorkingSkillDownClick(guiComp);
        case CharacterCreationGUIType.IronmanCheckBoxButton:    return OnIronmanClick(guiComp);
		default:												return false;
		}
	}

	
	/// <summary>
	/// Returns true; the only effect is to redraw the trait icon highlighted.
	/// </summary>
	private bool OnSelectedTraitHover(CharacterCreationButtonGUIComponent guiComp)
	{
		SelectedTraitHighlight = true;
		SetComponentsDirty((int)CharacterCreationGUIType.SelectedTraitIcon);	
		return true;
	}
	
	
	private bool OnTraitsPopupTraitHover(CharacterCreationButtonGUIComponent guiComp)
	{
		traitPopupHighlight = guiComp.UIIndex;
		SetComponentsDirty((int)CharacterCreationGUIType.TraitsPopupTraitIcon);	
		return true;
	}
	
	
	/// <summary>
	/// The button is highlighted even without a chosen trait, but the handler then returns false.
	/// </summary>
	private bool OnTraitsPopupAssignHover(CharacterCreationButtonGUIComponent guiComp)
	{
		assignPopupHighlight = true;
		SetComponentsDirty((int)CharacterCreationGUIType.TraitsPopupAssignBack);	
		SetComponentsDirty((int)CharacterCreationGUIType.TraitsPopupAssignText);	
		return traitPopupSelected != -1;
	}
	
	
	private bool OnWorkingSkillUpHover(CharacterCreationButtonGUIComponent guiComp)
	{
		levelUpHighlight = guiComp.UIIndex;
		SetComponentsDirty((int)CharacterCreationGUIType.WorkingSkillUp);	
		return true;
	}

    private bool OnWorkingSkillDownHover(CharacterCreationButtonGUIComponent guiComp)
    {
        levelDownHighlight = guiComp.UIIndex;
        SetComponentsDirty((int)CharacterCreationGUIType.WorkingSkillDown);
        return true;
    }
	
	/// <summary>
	/// A disabled Play button gets no highlight and returns false.
	/// </summary>
	private bool OnPlayHover(CharacterCreationButtonGUIComponent guiComp)
	{
		if (!IsPlayEnabled())
			return false;
		
		PlayHighlight = true;
		SetComponentsDirty((int)CharacterCreationGUIType.PlayBack);	
		SetComponentsDirty((int)CharacterCreationGUIType.PlayText);	
		return true;
	}
	
	
	private bool OnMenuHover(CharacterCreationButtonGUIComponent guiComp)
	{
		MenuHighlight = true;
		SetComponentsDirty((int)CharacterCreationGUIType.MenuBack);	
		return true;
	}
	
	
	private bool OnPopupCloseHover(CharacterCreationButtonGUIComponent guiComp)
	{
		closePopupHighlight = true;
		SetComponentsDirty((int)CharacterCreationGUIType.TraitsPopupCloseBack);	
		return true;
	}


    private bool OnTutorialHover(CharacterCreationButtonGUIComponent guiComp)
    {
        tutorialHighlight = true;
        SetComponentsDirty((int)CharacterCreationGUIType.TutorialCheckBoxSprite);
        return true;
    }


    private bool OnIronmanHover(CharacterCreationButtonGUIComponent guiComp)
    {
        ironmanHighlight = true;
        SetComponentsDirty((int)CharacterCreationGUIType.IronmanCheckBoxSprite);
        return true;
    }	


	/// <summary>
	/// Opening the popup ends any name edit and preselects the current trait. IndexOf gives -1 if
	/// that trait is not in the filtered list, which leaves nothing selected.
	/// </summary>
	private bool OnSelectedTraitClick(CharacterCreationButtonGUIComponent guiComp)
	{
		EditableText.StopEdit();
		TraitSelected = true;
		
		List<CrewTraitSpecsDB.CrewTraitType> traits = gameStaticDB.Traits.Parameters.Where(
			(t) => { return CrewTraitSpecsDB.IsTraitInCharacterCreation(t.Type);}
			).Select(
			(t) => { return t.Type;}).ToList();
		
		List<CrewTraitSpecsDB.CrewTraitType> currentTraits = Singleton<DBUtils>.Instance.GetMemberTraits(-1);
		if (currentTraits.Count == 0)
		{
			traitPopupSelected = -1;
		}
		else
		{
			// Positions must come from the same filtered list the popup icons use, or the wrong
			// icon is preselected.
			traitPopupSelected = traits.IndexOf(currentTraits[0]);
		}
		
		// Everything is marked dirty because the open popup changes skill tooltips and the popup's
		// own parts at once.
		SetAllComponentsDirty();
		return true;
	}
	
	
	/// <summary>
	/// UIIndex becomes the chosen position; the assign button then turns active on redraw.
	/// </summary>
	private bool OnTraitsPopupTraitClick(CharacterCreationButtonGUIComponent guiComp)
	{
		traitPopupSelected = guiComp.UIIndex;
		SetAllComponentsDirty();
		return true;
	}
	
	
	/// <summary>
	/// Clearing the captain's traits before SetTrait keeps at most one trait. The popup then closes
	/// and its selection resets to -1.
	/// </summary>
	private bool OnTraitsPopupAssignClick(CharacterCreationButtonGUIComponent guiComp)
	{
		if (traitPopupSelected == -1)
			return false;
		
		List<CrewTraitSpecsDB.CrewTraitType> traits = gameStaticDB.Traits.Parameters.Where(
			(t) => { return CrewTraitSpecsDB.IsTraitInCharacterCreation(t.Type);})
			.Select(	(t) => { return t.Type;}).ToList();
		
		gameDB.Captain.Traits.Clear();
		Singleton<DBUtils>.Instance.SetTrait(-1, traits[traitPopupSelected], true);
		traitPopupSelected = -1;
		TraitSelected = false;
		
		SetAllComponentsDirty();
		
		return true;
	}
	
	
	/// <summary>
	/// Closes the popup without touching its selection, so reopening recomputes it from the
	/// captain's current trait.
	/// </summary>
	private bool OnPopupCloseClick(CharacterCreationButtonGUIComponent guiComp)
	{
		TraitSelected = false;
		EditableText.StopEdit();
		
		SetAllComponentsDirty();
		return true;
	}
	
	
	/// <summary>
	/// Only the name component is refreshed.
	/// </summary>
	private bool OnCaptainNameHover(CharacterCreationButtonGUIComponent guiComp)
	{
		SetComponentsDirty((int)CharacterCreationGUIType.CaptainName);		
		return true;
	}
	
	/// <summary>
	/// Starts editing on the clicked button's object and the name text mesh; later keystrokes go
	/// through OnKeyStroke and OnSpecialKeyStroke.
	/// </summary>
	private bool OnCaptainNameClick(CharacterCreationButtonGUIComponent guiComp)
	{
		EditableText.OnStartEdit(guiComp.gameObject, CaptainNameTextMesh);
		SetAllComponentsDirty();
		return true;
	}

	
	/// <summary>
	/// Refused while the popup is open or when no points remain. After a point is assigned, combat
	/// dice are recomputed before the redraw.
	/// </summary>
	private bool OnWorkingSkillUpClick(CharacterCreationButtonGUIComponent guiComp)
	{
        if (TraitSelected) return false;
		if (Singleton<DBUtils>.Instance.GetCaptainPointsLeftToAssign() > 0)
		{
			Singleton<DBUtils>.Instance.AssignCaptainWorkingSkillPoint((CrewClassDB.WorkingSkillType)guiComp.UIIndex);
			EditableText.StopEdit();
			
			// update captain dice
			Singleton<DBUtils>.Instance.UpdateCaptainCombatDices();
			
			SetAllComponentsDirty();
			return true;
		}
		
		return false;
	}


    /// <summary>
    /// Refused while the popup is open or when the skill is already 0, which keeps levels from
    /// going below zero. Otherwise it mirrors the up click.
    /// </summary>
    private bool OnWorkingSkillDownClick(CharacterCreationButtonGUIComponent guiComp)
    {
        if (TraitSelected) return false;
        int skillValue = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(-1, (CrewClassDB.WorkingSkillType)guiComp.UIIndex);
        if (skillValue > 0)
        {
            Singleton<DBUtils>.Instance.RemoveCaptainWorkingSkillPoint((CrewClassDB.WorkingSkillType)guiComp.UIIndex);
            EditableText.StopEdit();

            // update captain dice
            Singleton<DBUtils>.Instance.UpdateCaptainCombatDices();

            SetAllComponentsDirty();
            return true;
        }

        return false;
    }
	
	
	/// <summary>
	/// Rechecks IsPlayEnabled because a click can arrive without a prior successful hover. Ironman
	/// is stored before either path.
	/// </summary>
	private bool OnPlayClick(CharacterCreationButtonGUIComponent guiComp)
	{
		if (!IsPlayEnabled())
			return false;
		
		EditableText.StopEdit();

        gameDB.Ironman = ironmanSelected;
		
		if (tutorialSelected)
		{
			// The tutorial path starts a session with the captain's name and leaves this screen
			// and the other GUIs visible.
			tutorialManager = FindObjectOfType<TutorialManager>();
			tutorialManager.StartTutorialSession(gameDB.Captain.Name);
		}
		else
		{
			// Play opening video
			VideoPlayer.StartVideo(this);			
			// The intro path starts the video with this manager, notifies the menu music, then
			// hides this screen, the main menu and the info box.
			MainMenuMusic.OnIntroVideoStart();
			
			HideGUI();
			MainMenuGUI.HideGUI();
			InfoBoxGUI.HideGUI();
		}

		return true;
	}
	
	
	/// <summary>
	/// Only sets the flag; hiding and MainMenuGUI.OnBack run in LateUpdate.
	/// </summary>
	private bool OnMenuClick(CharacterCreationButtonGUIComponent guiComp)
	{
		hide = true;
		EditableText.StopEdit();
		SetAllComponentsDirty();
		return true;
	}
	
	
	/// <summary>
	/// Toggles the checkbox; OnPlayClick reads the value.
	/// </summary>
	private bool OnTutorialClick(CharacterCreationButtonGUIComponent guiComp)
	{
		tutorialSelected = !tutorialSelected;
		SetComponentsDirty((int)CharacterCreationGUIType.TutorialCheckBoxSprite);	
		return true;
	}


    /// <summary>
    /// Toggles the checkbox; OnPlayClick copies the value into gameDB.Ironman.
    /// </summary>
    private bool OnIronmanClick(CharacterCreationButtonGUIComponent guiComp)
    {
        ironmanSelected = !ironmanSelected;
        SetComponentsDirty((int)CharacterCreationGUIType.IronmanCheckBoxSprite);
        return true;
    }


	/// <summary>
	/// The current city is set before the level switch so the harbor level finds it already set.
	/// </summary>
	private void OnCutsceneFinished()
	{
		// Show harbor only after cut-scene has finished
		gameDB.CurrentCity = CityDB.CityID.Nantucket;
		Singleton<LevelManager>.Instance.SwitchLevel(LevelManager.LevelType.Harbor);
	}
	

	/// <summary>
	/// Forwards the key to the edit buffer and redraws everything, because the name also affects
	/// whether Play is enabled.
	/// </summary>
	public void OnKeyStroke()
	{
		EditableText.OnKeyDown();
		SetAllComponentsDirty();
	}
	
	
	/// <summary>
	/// Same as OnKeyStroke for special keys.
	/// </summary>
	public void OnSpecialKeyStroke()
	{
		EditableText.OnSpecialKeyDown();
		SetAllComponentsDirty();
	}
	
	
	/// <summary>
	/// Resets the name to the default, all four working skills to 0 and the traits to empty. It
	/// also resets every highlight to none, tutorial to checked and ironman to unchecked.
	/// </summary>
	protected override void Init()
	{
	
		gameDB.Captain.Name = Singleton<CharacterCreationGUISingleton>.Instance.CaptainDefaultName;
		// The edit buffer is seeded with the default name so a later edit starts from it.
		EditableText.ClearText(gameDB.Captain.Name);
		
		gameDB.Captain.Hunting = 0;
		gameDB.Captain.Sailing = 0;
		gameDB.Captain.Science = 0;
		gameDB.Captain.Crafting = 0;
		
		gameDB.Captain.Traits.Clear();
		
		levelUpHighlight = -1;
        levelDownHighlight = -1;

		traitPopupHighlight = -1;
		traitPopupSelected = -1;
		assignPopupHighlight = false;
		closePopupHighlight = false;
		TraitSelected = false;
		
		tutorialHighlight = false;
		tutorialSelected = true;
		
		ironmanHighlight = false;
		ironmanSelected = false;

		// Scene lookups are cached, so repeated ShowGUI calls search only while a reference is
		// still null.
		if (tutorialManager == null)	
			tutorialManager = FindObjectOfType<TutorialManager>();
		if (VideoPlayer == null)
			VideoPlayer = FindObjectOfType<SimpleVideoPlayer>();

		SetAllComponentsDirty();
	}


	/// <summary>
	/// Runs after the frame's input and updates.
	/// </summary>
	void LateUpdate()
	{
        if (hide)
        {
            hide = false;
            HideGUI();

            MainMenuGUI.OnBack();
        }

		// The name is refreshed every frame while editing, so the formatted edit string stays
		// current even on frames with no keystroke.
		if (EditableText.IsEditing())
			SetComponentsDirty((int)CharacterCreationGUIType.CaptainName);
	}
}
