/*
 * Runs the crew screen: it keeps selection and hover state for a list of hired crew members and a
 * detail panel for the selected one, and turns that state into sprites, texts and tooltips. Hover
 * and click handlers change fields such as CrewSelected, crewHighlight, diceHovered or
 * traitScrollIndex, then mark the affected component IDs dirty. UpdateGUIComponent routes each
 * tagged component by its CrewGUIType ID to an Update method. That method reads the member from
 * gameDB and static data from gameStaticDB or DBUtils. LateUpdate marks the changing stats dirty
 * every frame and clears one-frame highlights, so hover handlers must set them again on each frame
 * they still apply. OnShowUI and Init bring a stale selection back to index 0 before the first
 * refresh.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Overrides the GUIManager hooks OnLevelLoaded, UpdateGUIComponent, UpdateAllGUIComponents,
/// OnHoverNothing and Init; the button components call the public OnHover and OnClick with
/// themselves as argument.
/// </summary>
public class CrewGUIManager : GUIManager {
    /// <summary>
    /// Each value doubles as an integer component ID, cast to int for SetComponentsDirty and
    /// matched in UpdateGUIComponent; since the IDs are the enum's integer values, inserting or
    /// reordering members changes the number each component is matched by. Values such as SwitchUI,
    /// SkillButton, DiceButton, PromoteSkillsButton, ObjectButton, NationalityButton and
    /// TraitScrollButton are read from a button's GUIType in OnHover and OnClick and fall to the
    /// default branch of UpdateGUIComponent.
    /// </summary>
    public enum CrewGUIType {
        Member,
        MemberName,
        MemberLevel,
        MemberWorkingSkill,
        MemberHealth,
        Class,
        HP,
        WorkingSkillName,
        WorkingSkillValue,
        Morale,
        Lay,
        Object,
        Trait,
        Modifier,
        Skill,
        SwitchUI,
        SkillButton,
        SwitchUISprite,
        DiceButton,
        DiceSprite,
        PromoteSkillsButton,
        PromoteSkillsSprite,
        PromoteSkillsText,
        DiceFace,
        DiceValue,
        DiceValueBack,
        ObjectButton,
        Level,
        NationalityIcon,
        WorkingSkillChangeIcon,
        HPChangeIcon,
        NationalityButton,
        MemberBack,
        ObjectSlot,
        SkillSlot,
        ObjectNotification,
        MemberOverlay,
        TraitScrollButton,
        TraitScrollIcon,
        XPBar,
        XPText,
        CrewNotification,
        PanelComplete,
        PanelEmpty
    };

    /// <summary>
    /// Captain panel that OnSwitchClick activates; it must carry a CaptainGUIManager component,
    /// because GetComponent is called on it and OnShowUI is invoked on the result.
    /// </summary>
    public GameObject UICaptain;
    /// <summary>
    /// Index of the clicked skill slot, -1 for none; OnSkillClick sets it and LateUpdate puts it
    /// back to -1 and redraws the skill icons, so the selected look lasts only until that
    /// LateUpdate.
    /// </summary>
    public int SkillSelected;
    /// <summary>
    /// UpdateMember toggles this and SkillSlots opposite to each other for the selected entry, and
    /// hides both when there is no crew or no member at the selected index.
    /// </summary>
    public GameObject PromoteSkillsButton;
    public GameObject SkillSlots;
    /// <summary>
    /// Hidden or shown by UpdateDiceButton once DiceTooltipDelay has passed since hovering began,
    /// and moved onto the hovered dice button.
    /// </summary>
    public GameObject DiceTooltip;
    /// <summary>
    /// Index into the hired crew, in the same index space as the list buttons' UIIndex, not a
    /// member ID; Init resets it to 0 when GetHiredMember finds nobody at this index.
    /// </summary>
    public int CrewSelected;
    /// <summary>
    /// Compared against CrewMember.ID in UpdateMemberOverlay, not against a list index, so it stays
    /// on the same member if the list order changes.
    /// </summary>
    public int CrewBlinking;
    /// <summary>
    /// Seconds of real time between the first dice hover and the tooltip showing; with hovering
    /// begun at 10.0 and a delay of 0.5, UpdateDiceButton shows the tooltip from 10.5 onward.
    /// </summary>
    public float DiceTooltipDelay;
    public GameObject CrewListBlink;
    public GameObject CrewDetailBlink;
    
	/// <summary>
	/// Number of trait slots visible at once; used as the window size when the trait scroll offset
	/// is clamped.
	/// </summary>
	public int TraitSlots;

	/// <summary>
	/// Offset of the first trait shown: trait slot i displays Traits[traitScrollIndex + i].
	/// SelectMember resets it, and OnMemberClick resets it when the selection changes, so a new
	/// member starts at the top.
	/// </summary>
	private int traitScrollIndex;
	/// <summary>
	/// UIIndex of the hovered trait scroll button, -1 for none; index 0 is the button that lowers
	/// the offset and any other index raises it, as IsScrollEnabled reads it.
	/// </summary>
	private int traitScrollHighlight;

	/// <summary>
	/// List index of the hovered crew entry, -1 for none; LateUpdate clears it unless
	/// memberHoveredThisFrame was set.
	/// </summary>
	private int crewHighlight;
	private bool switchUIHighlight;
	private bool promoteSkillsHighlight;
    private int skillHovered;
	/// <summary>
	/// float.MaxValue is the marker for no dice hover; any other value is the
	/// Time.realtimeSinceStartup at which dice hovering began, and is the start of the
	/// DiceTooltipDelay countdown.
	/// </summary>
	private float DiceHighlightTime;
	private bool objectHovered;
	private bool nationHovered;
    /// <summary>
    /// UIIndex of the hovered dice, -1 for none; OnHoverNothing resets it and UpdateDiceFace hides
    /// the faces while it is -1.
    /// </summary>
    private int diceHovered;
    /// <summary>
    /// Set only by HighlightMember; LateUpdate keeps crewHighlight while it is true, and
    /// UpdateMember clears it again. The OnHover Member branch does not set it.
    /// </summary>
    private bool memberHoveredThisFrame;

    /// <summary>
    /// Each field is the GetHashCode of a tooltip key string, computed once per instance, and is
    /// passed as the key to the base class GetTooltip or GetFilledTooltip calls below.
    /// </summary>
    private int tp_MEMBER_02                  = "MEMBER_02".GetHashCode();
    private int tp_MEMBER_03                  = "MEMBER_03".GetHashCode();
    private int tp_CLASS_00                   = "CLASS_00".GetHashCode();
    private int tp_CLASS_01                   = "CLASS_01".GetHashCode();
    private int tp_HP_00                      = "HP_00".GetHashCode();
    private int tp_HP_01                      = "HP_01".GetHashCode();
    private int tp_HP_02                      = "HP_02".GetHashCode();
    private int tp_HP_03                      = "HP_03".GetHashCode();
    private int tp_HP_04                      = "HP_04".GetHashCode();
    private int tp_HP_05                      = "HP_05".GetHashCode();
    private int tp_HP_06                      = "HP_06".GetHashCode();
    private int tp_HP_07                      = "HP_07".GetHashCode();
    private int tp_HP_08                      = "HP_08".GetHashCode();
    private int tp_HP_09                      = "HP_09".GetHashCode();
    private int tp_HP_10                      = "HP_10".GetHashCode();
    private int tp_HP_11                      = "HP_11".GetHashCode();
    private int tp_HP_13                      = "HP_13".GetHashCode();
    private int tp_WORKINGSKILL_00            = "WORKINGSKILL_00".GetHashCode();
    private int tp_WORKINGSKILL_01            = "WORKINGSKILL_01".GetHashCode();
    private int tp_WORKINGSKILL_02            = "WORKINGSKILL_02".GetHashCode();
    private int tp_WORKINGSKILL_03            = "WORKINGSKILL_03".GetHashCode();
    private int tp_WORKINGSKILL_04            = "WORKINGSKILL_04".GetHashCode();
    private int tp_WORKINGSKILL_05            = "WORKINGSKILL_05".GetHashCode();
    private int tp_WORKINGSKILL_06            = "WORKINGSKILL_06".GetHashCode();
    private int tp_WORKINGSKILL_07            = "WORKINGSKILL_07".GetHashCode();
    private int tp_WORKINGSKILL_08            = "WORKINGSKILL_08".GetHashCode();
    private int tp_WORKINGSKILL_09            = "WORKINGSKILL_09".GetHashCode();
    private int tp_WORKINGSKILL_10            = "WORKINGSKILL_10".GetHashCode();
    private int tp_WORKINGSKILL_11            = "WORKINGSKILL_11".GetHashCode();
    private int tp_WORKINGSKILL_12            = "WORKINGSKILL_12".GetHashCode();
    private int tp_WORKINGSKILL_13            = "WORKINGSKILL_13".GetHashCode();
    private int tp_WORKINGSKILL_14            = "WORKINGSKILL_14".GetHashCode();
    private int tp_WORKINGSKILL_15            = "WORKINGSKILL_15".GetHashCode();
    private int tp_WORKINGSKILL_16            = "WORKINGSKILL_16".GetHashCode();
    private int tp_WORKINGSKILL_17            = "WORKINGSKILL_17".GetHashCode();
    private int tp_WORKINGSKILL_18            = "WORKINGSKILL_18".GetHashCode();
    private int tp_MORALE_00                  = "MORALE_00".GetHashCode();
    private int tp_MORALE_01                  = "MORALE_01".GetHashCode();
    private int tp_MORALE_02                  = "MORALE_02".GetHashCode();
    private int tp_MORALE_03                  = "MORALE_03".GetHashCode();
    private int tp_MORALE_04                  = "MORALE_04".GetHashCode();
    private int tp_MORALE_05                  = "MORALE_05".GetHashCode();
    private int tp_MORALE_06                  = "MORALE_06".GetHashCode();
    private int tp_MORALE_07                  = "MORALE_07".GetHashCode();
    private int tp_MORALE_08                  = "MORALE_08".GetHashCode();
    private int tp_MORALE_09                  = "MORALE_09".GetHashCode();
    private int tp_MORALE_10                  = "MORALE_10".GetHashCode();
    private int tp_MORALE_11                  = "MORALE_11".GetHashCode();
    private int tp_MORALE_12                  = "MORALE_12".GetHashCode();
    private int tp_MORALE_13                  = "MORALE_13".GetHashCode();
    private int tp_MORALE_14                  = "MORALE_14".GetHashCode();
    private int tp_MORALE_15                  = "MORALE_15".GetHashCode();
    private int tp_MORALE_16                  = "MORALE_16".GetHashCode();
    private int tp_MORALE_17                  = "MORALE_17".GetHashCode();
    private int tp_MORALE_18                  = "MORALE_18".GetHashCode();
    private int tp_MORALE_19                  = "MORALE_19".GetHashCode();
    private int tp_MORALE_20                  = "MORALE_20".GetHashCode();
    private int tp_MORALE_21                  = "MORALE_21".GetHashCode();
    private int tp_MORALE_22                  = "MORALE_22".GetHashCode();
    private int tp_MORALE_23                  = "MORALE_23".GetHashCode();
    private int tp_MORALE_24                  = "MORALE_24".GetHashCode();
    private int tp_MORALE_25                  = "MORALE_25".GetHashCode();
    private int tp_MORALE_26                  = "MORALE_26".GetHashCode();
    private int tp_MORALE_27                  = "MORALE_27".GetHashCode();
    private int tp_MORALE_28                  = "MORALE_28".GetHashCode();
    private int tp_MORALE_29                  = "MORALE_29".GetHashCode();
    private int tp_MORALE_30                  = "MORALE_30".GetHashCode();
    private int tp_MORALE_31                  = "MORALE_31".GetHashCode();
    private int tp_MORALE_32                  = "MORALE_32".GetHashCode();
    private int tp_MORALE_33                  = "MORALE_33".GetHashCode();
    private int tp_MORALE_34                  = "MORALE_34".GetHashCode();
    private int tp_MORALE_35                  = "MORALE_35".GetHashCode();
    private int tp_MORALE_36                  = "MORALE_36".GetHashCode();
    private int tp_MORALE_37                  = "MORALE_37".GetHashCode();
    private int tp_MORALE_38                  = "MORALE_38".GetHashCode();
    private int tp_MORALE_39                  = "MORALE_39".GetHashCode();
    private int tp_LAY_00                     = "LAY_00".GetHashCode();
    private int tp_LAY_01                     = "LAY_01".GetHashCode();
    private int tp_LAY_03                     = "LAY_03".GetHashCode();
    private int tp_LAY_04                     = "LAY_04".GetHashCode();
    private int tp_LAY_05                     = "LAY_05".GetHashCode();
    private int tp_LAY_06                     = "LAY_06".GetHashCode();
    private int tp_TRAIT_00                   = "TRAIT_00".GetHashCode();
    private int tp_TRAIT_01                   = "TRAIT_01".GetHashCode();
    private int tp_STATE_00                   = "STATE_00".GetHashCode();
    private int tp_STATE_01                   = "STATE_01".GetHashCode();
    private int tp_PROMOTE_00                 = "PROMOTE_00".GetHashCode();
    private int tp_PROMOTE_01                 = "PROMOTE_01".GetHashCode();
    private int tp_SKILLS_00                  = "SKILLS_00".GetHashCode();
    private int tp_SKILLS_01                  = "SKILLS_01".GetHashCode();
    private int tp_SKILLSLOT_00               = "SKILLSLOT_00".GetHashCode();
    private int tp_SKILLSLOT_01               = "SKILLSLOT_01".GetHashCode();
    private int tp_SKILLSLOT_02               = "SKILLSLOT_02".GetHashCode();
    private int tp_OBJECT_00                  = "OBJECT_00".GetHashCode();
    private int tp_OBJECT_01                  = "OBJECT_01".GetHashCode();
    private int tp_OBJECT_02                  = "OBJECT_02".GetHashCode();
    private int tp_OBJECT_03                  = "OBJECT_03".GetHashCode();
    private int tp_LEVEL_00                   = "LEVEL_00".GetHashCode();
    private int tp_NATIONALITY_00             = "NATIONALITY_00".GetHashCode();

    /// <summary>
    /// Routes level loading through OnShowUI, so the base OnLevelLoaded runs inside OnShowUI,
    /// followed by Init and the selection notice.
    /// </summary>
    protected override void OnLevelLoaded() { OnShowUI(); }

    /// <summary>
    /// activeInHierarchy is false when this object or any parent is inactive, so a hidden parent
    /// panel also counts as not shown.
    /// </summary>
    public bool IsShown() { return gameObject.activeInHierarchy; }

    /// <summary>
    /// Order matters: the base setup runs first, Init then corrects an invalid CrewSelected to 0,
    /// and only after that is the coordinator told which member is selected, with clicked set to
    /// false.
    /// </summary>
    public void OnShowUI() {
        base.OnLevelLoaded();
        Init();

        NotifyCrewSelected(false);
    }

    /// <summary>
    /// Selection set from outside the panel; unlike OnMemberClick it resets the trait scroll even
    /// when the index does not change, and it does not notify the coordinator.
    /// </summary>
    public void SelectMember(int index) {
        CrewSelected = index;
		traitScrollIndex = 0;
        SetAllComponentsDirty();
    }

    /// <summary>
    /// Highlight set from outside the panel; it sets memberHoveredThisFrame so the next LateUpdate
    /// keeps crewHighlight instead of clearing it, and redraws the three member-list layers.
    /// </summary>
    public void HighlightMember(int index) {
		crewHighlight = index;
		SetComponentsDirty((int)CrewGUIType.Member);
		SetComponentsDirty((int)CrewGUIType.MemberBack);
		SetComponentsDirty((int)CrewGUIType.MemberOverlay);
		memberHoveredThisFrame = true;
    }

    /// <summary>
    /// Redraws morale, lay and skill only while the panel is active in the hierarchy; when hidden,
    /// the later OnShowUI and Init mark everything dirty anyway.
    /// </summary>
    public void OnSkillUnlocked() {
        if (gameObject.activeInHierarchy) {
            SetComponentsDirty((int)CrewGUIType.Morale);
            SetComponentsDirty((int)CrewGUIType.Lay);
            SetComponentsDirty((int)CrewGUIType.Skill);
        }
    }

    /// <summary>
    /// Tells the coordinator which index is selected; clicked is true from OnMemberClick and false
    /// from OnShowUI.
    /// </summary>
    private void NotifyCrewSelected(bool clicked) {
        NavigationGUICoordinator.Instance.OnCrewMemberSelected(CrewSelected, NavigationGUICoordinator.GUIType.Crew, clicked);
    }

    private void NotifyCrewHighlight() {
        NavigationGUICoordinator.Instance.OnCrewMemberHovered(crewHighlight, NavigationGUICoordinator.GUIType.Crew);
    }

    /// <summary>
    /// Tells whether trait scroll button scrollIndex may move the offset: index 0 asks about offset
    /// - 1 and any other index about offset + 1. The move is allowed when Utils.ClampScrollOffset,
    /// given the trait count and TraitSlots, leaves that candidate unchanged; for example, at
    /// offset 0, if the clamp maps -1 to 0, button 0 is disabled. With no selected member it
    /// returns false.
    /// </summary>
    private bool IsScrollEnabled(int scrollIndex) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);        
        if (member == null) {
            return false;
        }

		int index = scrollIndex == 0 ? this.traitScrollIndex - 1 : this.traitScrollIndex + 1;
        return index == Utils.ClampScrollOffset(index, member.Traits.Count, TraitSlots);
    }

    /// <summary>
    /// Fills the TooltipCrewComponent on a crew list button; without that component or without a
    /// member at the button's index it returns before touching anything. The First calls throw
    /// InvalidOperationException if a nationality, class or compartment has no entry in
    /// CrewGUISingleton, so each value in use needs one.
    /// </summary>
    private void UpdateMemberTooltip(CrewButtonGUIComponent GUIComp) {
        TooltipCrewComponent tooltip = GUIComp.GetComponent<TooltipCrewComponent>();
        if (tooltip == null) {
            return;
        }
        CrewMember member = gameDB.GetHiredMember(GUIComp.UIIndex);  
        if (member == null) {
            return;
        }

        NationalityGUIElements nat = CrewGUISingleton.Instance.NationIcons.First(n => n.Nation == member.Nationality);
        tooltip.Nationality = nat.IconInactive;
        ClassGUIElements classElement = CrewGUISingleton.Instance.ClassIcons.First(n => n.Class == member.Class);
        tooltip.Class = classElement.TooltipImage;

        tooltip.Name = member.Name;
        // This level is used both for the tooltip text and for the compartment bonus text and
        // level labels below.
        int level = DBUtils.Instance.GetCrewMemberLevel(member);
        tooltip.Level = "" + level;

        int hp = Mathf.RoundToInt(member.HP);
        int maxHp = Mathf.RoundToInt(DBUtils.Instance.GetMemberMaxHealth(member));
        // HP and max HP are rounded separately with Mathf.RoundToInt; for example, 17.6 of 30
        // fills the template with 18 and 30.
        tooltip.HP = GetFilledTooltip(tp_MEMBER_02, new string[] { "" + hp, "" + maxHp } );

        int morale = Mathf.RoundToInt(DBUtils.Instance.GetMemberMorale(member));
        tooltip.Morale = GetFilledTooltip(tp_MEMBER_03, new string[] { Utils.GetSignedNumber(morale) } );

        // Five parallel lists built in the same loop, so entry i of each describes
        // classCompartments[i]; the tooltip component receives them as arrays with matching
        // indices.
        List<Sprite> compartments = new List<Sprite>();
        List<Sprite> compartmentMen = new List<Sprite>();
        List<string> compartmentMenLevels = new List<string>();
        List<Sprite> bonusBacks = new List<Sprite>();
        List<string> bonusDescriptions = new List<string>();
        List<ShipsDB.ShipCompartmentType> classCompartments = DBUtils.Instance.GetCompartmentsRelatedToClass(member.Class);
        ShipsDB.ShipCompartmentType memberCompartment = ShipsDB.ShipCompartmentType.NoCompartment;
        // Passed by ref and preset to NoCompartment, so it keeps that value when the member is not
        // placed in any compartment and then matches no compartment in the loop.
        DBUtils.Instance.GetCompartmentTheMemberIsIn(member.ID, ref memberCompartment);
        for (int i = 0; i < classCompartments.Count; i++) {
            bool memberWorksInThisCompartment = memberCompartment == classCompartments[i];
            compartments.Add(ShipGUISingleton.Instance.UnselectedCompartmentSprite[(int)classCompartments[i]]);
            // The bonus text depends on the member's level, so every compartment related to the
            // class shows what this member would give there, not just the one they are in.
            string bonusValue = DBUtils.Instance.GetCompartmentManBonusText(classCompartments[i], level);
            string description = GetFilledTooltip(CrewGUISingleton.Instance.CompartmentElements.First(c => c.Compartment == classCompartments[i]).Tooltip, new string[] { bonusValue });
            if (memberWorksInThisCompartment) {
                compartmentMen.Add(ShipGUISingleton.Instance.MemberInSlotClassSprites[(int)member.Class]);
                // Level 0 gives an empty label rather than "0", matching UpdateMemberLevel.
                if (level > 0) {
                    compartmentMenLevels.Add("" + level);
                } else {
                    compartmentMenLevels.Add(string.Empty);
                }
                bonusBacks.Add(CrewGUISingleton.Instance.TooltipBonusBackActive);
                // Only the compartment the member works in gets the member sprite, the active back
                // and a bolded description; the rest get a null sprite and the inactive back.
                bonusDescriptions.Add(description.ToBold());
            } else {
                compartmentMen.Add(null);
                compartmentMenLevels.Add(string.Empty);
                bonusBacks.Add(CrewGUISingleton.Instance.TooltipBonusBackInactive);
                bonusDescriptions.Add(description);
            }
        }
        tooltip.Compartments = compartments.ToArray();
        tooltip.CompartmentMen = compartmentMen.ToArray();
        tooltip.CompartmentMenLevels = compartmentMenLevels.ToArray();
        tooltip.BonusBacks = bonusBacks.ToArray();
        tooltip.BonusDescriptions = bonusDescriptions.ToArray();
    }

    /// <summary>
    /// Shows the list button only when a member exists at its index. It also decides, for the
    /// selected entry only, whether the detail panel shows the promote button, when a class or
    /// skill branch can be chosen, or the skill slots otherwise.
    /// </summary>
    private void UpdateMember(CrewButtonGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(GUIComp.UIIndex);
        GUIComp.gameObject.SetActive(member != null);

        // With no hired crew both detail widgets are hidden and the tooltip step is skipped for
        // every list entry.
        if (gameDB.HiredCrew.Count == 0) {
            PromoteSkillsButton.SetActive(false);
            SkillSlots.SetActive(false);
            return;
        }

        if (GUIComp.UIIndex == CrewSelected) {
            if (member == null) {
                PromoteSkillsButton.SetActive(false);
                SkillSlots.SetActive(false);            
                return;
            } else {
                if (DBUtils.Instance.CanCrewMemberChooseClass(member) || DBUtils.Instance.CanCrewMemberChooseSkillBranch(member)) {
                    PromoteSkillsButton.SetActive(true);
                    SkillSlots.SetActive(false);
                } else {
                    PromoteSkillsButton.SetActive(false);
                    SkillSlots.SetActive(true);
                }
            }
        }
        // Cleared here and read in LateUpdate, so a HighlightMember call keeps the highlight
        // through the next LateUpdate if that runs before this redraw.
        memberHoveredThisFrame = false;
        UpdateMemberTooltip(GUIComp);
    }

    /// <summary>
    /// Hired entries get the active box when selected or hovered; empty entries are split by the
    /// ship class's MaxCrew. For example, with 3 hired and MaxCrew 5, indices 3 and 4 show an
    /// available slot and index 5 and up show an unavailable slot.
    /// </summary>
    private void UpdateMemberBack(CrewSpriteGUIComponent guiComp) {
        if (guiComp.UIIndex < gameDB.HiredCrew.Count) {
            guiComp.Change((guiComp.UIIndex == CrewSelected || guiComp.UIIndex == crewHighlight) ? CrewGUISingleton.Instance.CrewBoxActive : CrewGUISingleton.Instance.CrewBoxInactive);
        } else {
            ShipClassDB shipClass = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);
            guiComp.Change((guiComp.UIIndex < shipClass.MaxCrew) ? CrewGUISingleton.Instance.CrewBoxSlotAvailable : CrewGUISingleton.Instance.CrewBoxSlotUnavailable);
        }
    }

    /// <summary>
    /// Shows the overlay on the entry whose member ID equals CrewBlinking, except while that entry
    /// is the hovered one; indices past the hired count are hidden before any member lookup.
    /// </summary>
    private void UpdateMemberOverlay(CrewSpriteGUIComponent guiComp) {
        if (guiComp.UIIndex >= gameDB.HiredCrew.Count) {
            guiComp.gameObject.SetActive(false);
            return;
        }

        CrewMember m = gameDB.GetHiredMember(guiComp.UIIndex);
        guiComp.gameObject.SetActive(guiComp.UIIndex != crewHighlight && m.ID == CrewBlinking);
    }

    private void UpdateMemberName(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(GUIComp.UIIndex);
        if (member != null) {
            GUIComp.Change(member.Name);
        } else {
            GUIComp.Change(string.Empty);
        }
    }

    /// <summary>
    /// Level 0 shows no number, so only members with at least one level show a label.
    /// </summary>
    private void UpdateMemberLevel(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(GUIComp.UIIndex);

        if (member == null) {
            GUIComp.Change(string.Empty);
            return;
        }

        int level = DBUtils.Instance.GetCrewMemberLevel(member);
        if (level == 0) {
            GUIComp.Change(string.Empty);
        } else {
            GUIComp.Change(""+level);
        }
    }

    /// <summary>
    /// Without an active skill branch the class icons are used, Icons[0] for the selected entry and
    /// Icons[1] for the others; with a branch, the small branch icons are indexed by the branch's
    /// enum value, selected or unselected.
    /// </summary>
    private void UpdateMemberWorkingSkill(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(GUIComp.UIIndex);

        if (member == null) {
            GUIComp.Change(null);
            return;
        }

        if (member.ActiveBranch == SkillsDB.SkillType.NoSkill) {
            CrewClassDB mClass = gameStaticDB.GetClassFromType(member.Class);
            if (CrewSelected == GUIComp.UIIndex) {
                GUIComp.Change(mClass.Icons[0]);
            } else {
                GUIComp.Change(mClass.Icons[1]);
            }
        }
        else {
            if (CrewSelected == GUIComp.UIIndex) {
                GUIComp.Change(SkillsGUISingleton.Instance.SmallSelectedBranchIcons[(int)member.ActiveBranch]);
            } else {
                GUIComp.Change(SkillsGUISingleton.Instance.SmallUnselectedBranchIcons[(int)member.ActiveBranch]);
            }
        }
    }

    /// <summary>
    /// The bar is given HP as a fraction of max HP, for example 15 of 20 gives 0.75; an empty slot
    /// gets 0.
    /// </summary>
    private void UpdateMemberHealth(CrewHealthBarGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(GUIComp.UIIndex);

        if (member == null) {
            GUIComp.SetHealth(0.0f, 1.0f);
            return;
        }

        float HP = member.HP;
        float maxHP = DBUtils.Instance.GetMemberMaxHealth(member);

        GUIComp.SetHealth(HP / maxHP, 1.0f);
    }

    /// <summary>
    /// Unlike the list updates, this and the following detail updates read CrewSelected rather than
    /// the component's UIIndex, so every detail component follows the one selected member.
    /// </summary>
    private void UpdateClass(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(string.Empty);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        CrewClassDB mClass = gameStaticDB.GetClassFromType(member.Class);
        GUIComp.Change(mClass.ClassName);

        string tooltipText = string.Empty;
        tooltipText += GetFilledTooltip(tp_CLASS_00, new string[] { mClass.ClassName.ToBold() } );
        tooltipText += "\n";
        tooltipText += "----\n";
        tooltipText += GetFilledTooltip(tp_CLASS_01, new string[] { mClass.Description } );

        GUIComp.SetTooltipText(tooltipText);
    }

    /// <summary>
    /// The text shows rounded HP over max HP, and the tooltip lists the sources of max HP one line
    /// each: level base, skill, trait, states, a die-hard bonus and a regeneration note. These
    /// lines are worked out here on their own and are not summed to give the number shown.
    /// </summary>
    private void UpdateHealth(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(string.Empty);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        int HP = Mathf.RoundToInt(member.HP);
        int maxHP = DBUtils.Instance.GetMemberMaxHealth(member);
        GUIComp.Change(HP + "/" + maxHP);
        
        var tooltip = string.Empty;

        // basic value
        int level = DBUtils.Instance.GetCrewMemberLevel(member);
        // The base line is the class table's max HP for the member's level, read by casting the
        // class enum to an index into gameStaticDB.Classes.
        int levelHealthBonus = gameStaticDB.Classes[(int)member.Class].GetHPMaxFromLevel(level);
        tooltip += GetFilledTooltip(tp_HP_00, new string[] { levelHealthBonus.ToString() } );
        tooltip += "\n";

        // clean bill of health
        int cbohBonus = 0; 
        if (DBUtils.Instance.GetMemberHasSkill(member, SkillsDB.SkillLevelType.CleanBillOfHealth)) {
            // Per-level bonus times level; for example, a per-level value of 2 at level 3 gives a
            // line of 6. At level 0 the result is 0 and the line is skipped.
            cbohBonus = gameStaticDB.Skills.CleanBillOfHealthHealthBonus * DBUtils.Instance.GetCrewMemberLevel(member);                
        }
        if (cbohBonus != 0) { 
            tooltip += GetFilledTooltip(tp_HP_01, new string[] { Utils.GetSignedNumber(cbohBonus) });
            tooltip += "\n";
        }
        
        // traits
        int traitBonus = 0;        
        // Healthy is checked before Sickly with else, so a member holding both shows only the
        // Healthy line; each is the trait parameter times level.
        if (member.Traits.Count(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Healthy) > 0) {
            traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Healthy, false) * level;
            if (traitBonus != 0) {
                tooltip += GetFilledTooltip(tp_HP_02, new string[] { Utils.GetSignedNumber(traitBonus) });
                tooltip += "\n";
            }
        } else if (member.Traits.Count(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Sickly) > 0) {
            traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sickly, false) * level;
            if (traitBonus != 0) { 
                tooltip += GetFilledTooltip(tp_HP_03, new string[] { Utils.GetSignedNumber(traitBonus) });
                tooltip += "\n";
            }
        }
        
        // states
        bool hasDieHardSkill = DBUtils.Instance.GetMemberHasSkill(member, SkillsDB.SkillLevelType.DieHard);
        int dieHardBonus = 0;
        foreach (AssignedState s in member.States) {
            bool isPercentage = true;
            List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(s.State);
            // tp stays 0 for states outside this switch, and such states are skipped entirely,
            // including any die-hard effect they carry.
            int tp = 0;
            switch (s.State) {
                case CrewStateSpecsDB.CrewStateType.Dehydration: tp = tp_HP_04; break;
                case CrewStateSpecsDB.CrewStateType.Starvation:  tp = tp_HP_05; break;
                case CrewStateSpecsDB.CrewStateType.Malaria:     tp = tp_HP_06; break;
                case CrewStateSpecsDB.CrewStateType.Dysentery:   tp = tp_HP_07; break;
                case CrewStateSpecsDB.CrewStateType.Syphilis:    tp = tp_HP_08; break;
                case CrewStateSpecsDB.CrewStateType.Scurvy:      tp = tp_HP_09; break;
                case CrewStateSpecsDB.CrewStateType.Typhus:      tp = tp_HP_10; break;
            }
            if (tp == 0) {
                continue;
            }
            // int.MaxValue marks that no max-HP effect was found for this state; if several are
            // found, the last one wins, together with its percentage flag, and a DieHardBonus
            // effect is captured along the way.
            int stateBonus = int.MaxValue;
            foreach (StateEffect effect in effects) {
                switch (effect.Type) {
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerc: stateBonus = (int)effect.Parameters[0]; isPercentage = true; break;
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerDay: stateBonus = (int)effect.Parameters[0]; isPercentage = false; break;
                    case CrewStateSpecsDB.CrewStateEffect.DieHardBonus: dieHardBonus = (int)effect.Parameters[0]; break;
                }
            }
            if (stateBonus != int.MaxValue) { 
                if (isPercentage) {
                    tooltip += GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(stateBonus) + "%" } );
                } else {
                    tooltip += GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(stateBonus) } );
                }
                tooltip += "\n";
            }
        }
        // The die-hard line needs both the skill and a die-hard effect on one of the listed
        // states; with several such states, the value from the last one visited is shown.
        if (hasDieHardSkill && dieHardBonus != 0) {
            tooltip += GetFilledTooltip(tp_HP_11, new string[] { Utils.GetSignedNumber(dieHardBonus) + "%" } );
            tooltip += "\n";
        }

        // regeneration bonus
        bool dayOfHPRestorationPositive = DBUtils.Instance.GetHPRestoredPerDay(member) > 0;
        if (dayOfHPRestorationPositive) {
            tooltip += GetTooltip(tp_HP_13);
            tooltip += "\n";
        }

        // Trim removes the newline after the last line, and the same newline would be left if any
        // line were dropped.
        GUIComp.SetTooltipText(tooltip.Trim());
    }

    private void UpdateWorkingSkillName(CrewTextGUIComponent GUIComp) {
        CrewMember m = gameDB.GetHiredMember(CrewSelected);
        
        if (m == null) {
            GUIComp.Change(string.Empty);
            return;
        }

        // Cabin boys get no working-skill label; UpdateWorkingSkillValue and
        // UpdateWorkingSkillChangeIcon blank their output for the same class.
        CrewClassDB mClass = gameStaticDB.GetClassFromType(m.Class);
        if (mClass.Class == CrewClassDB.ClassType.CabinBoy) {
            GUIComp.Change(string.Empty);
        } else {
            GUIComp.Change(mClass.SkillName + ":");
        }
    }

    /// <summary>
    /// The value shown comes from GetCrewMemberWorkingSkillLevel, while the tooltip lists its
    /// parts: level, traits, states, die hard and class-matched objects.
    /// </summary>
    private void UpdateWorkingSkillValue(CrewTextGUIComponent GUIComp) {
        CrewMember m = gameDB.GetHiredMember(CrewSelected);

        if (m == null) {
            GUIComp.Change(string.Empty);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        int value = DBUtils.Instance.GetCrewMemberWorkingSkillLevel(m);
        CrewClassDB mClass = gameStaticDB.GetClassFromType(m.Class);
        if (mClass.Class == CrewClassDB.ClassType.CabinBoy) {
            GUIComp.Change(string.Empty);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }
        GUIComp.Change("" + value);

        var tooltip = string.Empty;

        // Here the level is read from XP through CrewInfo.GetLevelFromXP, while the other updates
        // call DBUtils GetCrewMemberLevel.
        int level = gameStaticDB.CrewInfo.GetLevelFromXP(m.XP);
        tooltip += GetFilledTooltip(tp_WORKINGSKILL_00, new string[] { level.ToString() } );
        tooltip += "\n";

        // Unlike the HP tooltip, the four traits are checked with separate ifs, so Smart and Dull,
        // or Diligent and Lazy, can both be listed; each shows the flat trait parameter, not
        // scaled by level.
        int traitValue = 0;
        if (m.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart).Count() > 0) {
            traitValue = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Smart, false);
            if (traitValue != 0) {
                tooltip += GetFilledTooltip(tp_WORKINGSKILL_01, new string[] { Utils.GetSignedNumber(traitValue) } );
                tooltip += "\n";
            }
        }
        if (m.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Dull).Count() > 0) {
            traitValue = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Dull, false);
            if (traitValue != 0) {
                tooltip += GetFilledTooltip(tp_WORKINGSKILL_02, new string[] { Utils.GetSignedNumber(traitValue) } );
                tooltip += "\n";
            }
        }
        if (m.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent).Count() > 0) {
            traitValue = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Diligent, false);
            if (traitValue != 0) {
                tooltip += GetFilledTooltip(tp_WORKINGSKILL_03, new string[] { Utils.GetSignedNumber(traitValue) } );
                tooltip += "\n";
            }
        }
        if (m.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Lazy).Count() > 0) {
            traitValue = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Lazy, false);
            if (traitValue != 0) {
                tooltip += GetFilledTooltip(tp_WORKINGSKILL_04, new string[] { Utils.GetSignedNumber(traitValue) } );
                tooltip += "\n";
            }
        }

        // DIE HARD SKILL
        bool hasDieHardSkill = DBUtils.Instance.GetMemberHasSkill(m, SkillsDB.SkillLevelType.DieHard);
        int dieHardBonus = 0;
        
        // Same pattern as the HP states loop, with Maimed added; here a state outside the switch
        // is not skipped and keeps tp at 0.
        foreach (AssignedState s in m.States) {
            List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(s.State);
            int tp = 0;
            switch (s.State) {
                case CrewStateSpecsDB.CrewStateType.Dehydration: tp = tp_WORKINGSKILL_05; break;
                case CrewStateSpecsDB.CrewStateType.Starvation:  tp = tp_WORKINGSKILL_06; break;
                case CrewStateSpecsDB.CrewStateType.Malaria:     tp = tp_WORKINGSKILL_07; break;
                case CrewStateSpecsDB.CrewStateType.Dysentery:   tp = tp_WORKINGSKILL_08; break;
                case CrewStateSpecsDB.CrewStateType.Syphilis:    tp = tp_WORKINGSKILL_09; break;
                case CrewStateSpecsDB.CrewStateType.Scurvy:      tp = tp_WORKINGSKILL_10; break;
                case CrewStateSpecsDB.CrewStateType.Typhus:      tp = tp_WORKINGSKILL_11; break;
                case CrewStateSpecsDB.CrewStateType.Maimed:      tp = tp_WORKINGSKILL_18; break;
            }
            // Both WorkingSkillBonus and WorkingSkillBonusPerDay fill the same line and are shown
            // without a percent sign; the last matching effect of the state wins.
            int stateBonus = int.MaxValue;
            foreach (StateEffect effect in effects) {
                switch (effect.Type) {
                    case CrewStateSpecsDB.CrewStateEffect.WorkingSkillBonus:
                    case CrewStateSpecsDB.CrewStateEffect.WorkingSkillBonusPerDay:
                        stateBonus = (int)effect.Parameters[0]; break;
                    case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
                        dieHardBonus = (int)effect.Parameters[0]; break;
                }
            }
            if (stateBonus != int.MaxValue) { 
                tooltip += GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(stateBonus) } );
                tooltip += "\n";
            }
        }
        if (hasDieHardSkill && dieHardBonus != 0) {
            tooltip += GetFilledTooltip(tp_WORKINGSKILL_12, new string[] { Utils.GetSignedNumber(dieHardBonus) + "%" } );
            tooltip += "\n";
        }

        // Each object bonus applies only to a matching class, for example the cook compass only to
        // a Sailor, and shows a fixed CrewInfo value.
        if (m.Class == CrewClassDB.ClassType.Sailor && m.OwnedObject == ObjectsDB.ObjectType.CookCompass) {
            tooltip += GetFilledTooltip(tp_WORKINGSKILL_13, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.SailingCookCompassBonus)});
            tooltip += "\n";
        }
        if (m.Class == CrewClassDB.ClassType.Scientist && m.OwnedObject == ObjectsDB.ObjectType.BassCompendium) {
            tooltip += GetFilledTooltip(tp_WORKINGSKILL_14, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.ScienceBassCompendiumBonus)});
            tooltip += "\n";
        }
        if (m.Class == CrewClassDB.ClassType.Craftsman && m.OwnedObject == ObjectsDB.ObjectType.RachelBlueprint) {
            tooltip += GetFilledTooltip(tp_WORKINGSKILL_15, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.CraftingRachelBlueprintBonus)});
            tooltip += "\n";
        }
        if (m.Class == CrewClassDB.ClassType.Craftsman && m.OwnedObject == ObjectsDB.ObjectType.RachelCookbook) {
            tooltip += GetFilledTooltip(tp_WORKINGSKILL_16, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.CraftingRachelCookbookBonus)});
            tooltip += "\n";
        }
        if (m.Class == CrewClassDB.ClassType.Sailor && m.OwnedObject == ObjectsDB.ObjectType.GardinerSpyglass) {
            tooltip += GetFilledTooltip(tp_WORKINGSKILL_17, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.SailingGardinerSpyglassBonus)});
            tooltip += "\n";
        }

        GUIComp.SetTooltipText(tooltip.Trim());
    }

    /// <summary>
    /// The number shown is the rounded DBUtils.GetMemberMorale, while the tooltip lines below are
    /// computed here on their own. If only one of the two is changed, the breakdown and the total
    /// can disagree.
    /// </summary>
    private void UpdateMorale(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);
        
        if (member == null) {
            GUIComp.Change(string.Empty);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        int morale = Mathf.RoundToInt(DBUtils.Instance.GetMemberMorale(member));
        GUIComp.Change(morale.ToString());

        var tooltip = string.Empty;
        
        // Oil times a factor, rounded; for example, 12 oil with a factor of 0.5 gives a line of 6,
        // and 0 skips the line.
        int hullAndHarborBonus = Mathf.RoundToInt(gameDB.Ship.Oil * gameStaticDB.CrewInfo.MoraleOilFactor);
        if (hullAndHarborBonus != 0) {
            tooltip += GetFilledTooltip(tp_MORALE_00, new string[] { Utils.GetSignedNumber(hullAndHarborBonus) } );
            tooltip += "\n";
        }

        int hullAndHarborBonus2 = Mathf.RoundToInt(gameDB.Ship.Blubber * gameStaticDB.CrewInfo.MoraleBlubberFactor);
        if (hullAndHarborBonus2 != 0) {
            tooltip += GetFilledTooltip(tp_MORALE_01, new string[] { Utils.GetSignedNumber(hullAndHarborBonus2) } );
            tooltip += "\n";
        }

        // Rationing bonuses are summed here and shown as one line near the end of the tooltip. A
        // supply at exactly 0 instead gets its own line at once, and its rationing flag is not
        // read.
        int supplyBonus = 0;
        if (gameDB.Ship.Water == 0f) {
            int noSupplyBonus = gameStaticDB.CrewInfo.MoraleNoWaterFactor;
            tooltip += GetFilledTooltip(tp_MORALE_02, new string[] { Utils.GetSignedNumber(noSupplyBonus) } );
            tooltip += "\n";
        } else if (gameDB.Ship.WaterRationed) {
            supplyBonus += gameStaticDB.CrewInfo.MoraleWaterRationingBonus;
        }
        if (gameDB.Ship.Food == 0f) {
            int noSupplyBonus = gameStaticDB.CrewInfo.MoraleNoFoodFactor;
            tooltip += GetFilledTooltip(tp_MORALE_03, new string[] { Utils.GetSignedNumber(noSupplyBonus) } );
            tooltip += "\n";
        } else if (gameDB.Ship.FoodRationed) {
            supplyBonus += gameStaticDB.CrewInfo.MoraleFoodRationingBonus;
        }
        if (gameDB.Ship.Grog == 0f) {
            int noSupplyBonus = gameStaticDB.CrewInfo.MoraleNoGrogFactor;
            tooltip += GetFilledTooltip(tp_MORALE_04, new string[] { Utils.GetSignedNumber(noSupplyBonus) } );
            tooltip += "\n";
        } else if (gameDB.Ship.GrogRationed) {
            supplyBonus += gameStaticDB.CrewInfo.MoraleGrogRationingBonus;
        }
        // Prestige and days at sea are always listed, even when the rounded value is 0.
        int prestigeBonus = Mathf.RoundToInt(DBUtils.Instance.GetPrestige() * gameStaticDB.CrewInfo.MoralePrestigeFactor);
        tooltip += GetFilledTooltip(tp_MORALE_05, new string[] { Utils.GetSignedNumber(prestigeBonus) } );
        tooltip += "\n";

        // A list of trait types, despite its name; its count feeds the team line, and the list is
        // checked again for the two gameplay traits further down. For example, 2 common traits
        // with a factor of 1.5 round to 3.
        List<CrewTraitSpecsDB.CrewTraitType> members = DBUtils.Instance.GetCommonTraits(member.ID);
        int teamBonus = Mathf.RoundToInt((float)(members.Count * gameStaticDB.CrewInfo.MoraleSameTraitFactor));
        if (teamBonus != 0) {
            tooltip += GetFilledTooltip(tp_MORALE_06, new string[] { Utils.GetSignedNumber(teamBonus) } );
            tooltip += "\n";
        }

        // Opposite traits times their factor, rounded; for example, 3 opposite traits with a
        // factor of -1 give -3.
        int reductionBonus = Mathf.RoundToInt(((float)DBUtils.Instance.GetOppositeTraits(member.ID).Count * gameStaticDB.CrewInfo.MoraleOppositeTraitFactor));
        if (reductionBonus != 0) {
            tooltip += GetFilledTooltip(tp_MORALE_07, new string[] { Utils.GetSignedNumber(reductionBonus) } );
            tooltip += "\n";
        }

        float elapsedDaysFromStart = DBUtils.Instance.GetDaysAtSea();
        int daysBonus = Mathf.RoundToInt(elapsedDaysFromStart * gameStaticDB.CrewInfo.MoraleDaysAtSeaFactor);
        tooltip += GetFilledTooltip(tp_MORALE_08, new string[] { Utils.GetSignedNumber(daysBonus) } );
        tooltip += "\n";

        int cabooseBonus = 0;
        // The caboose line needs the upgrade built and at least one occupant, or the captain flag
        // from GetMembersInComparment; its value is the upgrade parameter plus the highest working
        // skill in that compartment.
        if (gameDB.Ship.UpgradeLevels[(int)ShipsDB.ShipUpgradeType.Caboose] > 0) {
            bool containsCaptain = false;
            CrewMember[] membersInCaboose = DBUtils.Instance.GetMembersInComparment(ShipsDB.ShipCompartmentType.Caboose, out containsCaptain);
            if (membersInCaboose.Length > 0 || containsCaptain) {
                cabooseBonus += (int)DBUtils.Instance.GetUpgradeParameter(ShipsDB.ShipUpgradeType.Caboose);
                int skillLevel = DBUtils.Instance.GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.Caboose);
                cabooseBonus += skillLevel;

                tooltip += GetFilledTooltip(tp_MORALE_09, new string[] { Utils.GetSignedNumber(cabooseBonus) } );
                tooltip += "\n";
            }
        }

        // Gourmet and SlopEater are crew-wide, shown when anyone has them, and their values carry
        // a percent sign.
        if (DBUtils.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Gourmet).Count > 0) {
            int traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Gourmet, false);
            tooltip += GetFilledTooltip(tp_MORALE_10, new string[] { Utils.GetSignedNumber(traitBonus) + "%" } );
            tooltip += "\n";
        }
        if (DBUtils.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.SlopEater).Count > 0) {
            int traitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.SlopEater, false);
            tooltip += GetFilledTooltip(tp_MORALE_11, new string[] { Utils.GetSignedNumber(traitBonus) + "%" } );
            tooltip += "\n";
        }
        if (DBUtils.Instance.IsSkillActive(SkillsDB.SkillLevelType.ManOfMasses)) {
            tooltip += GetFilledTooltip(tp_MORALE_35, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleManOfMassesBonus) } );
            tooltip += "\n";
        }

        int lastCombatMoraleModifier = member.LastCombatMorale;
        if (lastCombatMoraleModifier != 0) {
            tooltip += GetFilledTooltip(tp_MORALE_12, new string[] { Utils.GetSignedNumber(lastCombatMoraleModifier) } );
            tooltip += "\n";
        }

        int eventMoraleModifier = member.EventsMorale;
        if (eventMoraleModifier != 0) {
            tooltip += GetFilledTooltip(tp_MORALE_13, new string[] { Utils.GetSignedNumber(eventMoraleModifier) } );
            tooltip += "\n";
        }

        if (member.HasKilledLegendary) { 
            int legendaryKilledBonus = gameStaticDB.CrewInfo.MoraleLegendaryKilledFactor;
            tooltip += GetFilledTooltip(tp_MORALE_14, new string[] { Utils.GetSignedNumber(legendaryKilledBonus) } );
            tooltip += "\n";
        }

        int traitBonus2 = 0;
        // IDs of all other hired members plus -1, so the member's own traits do not count, while
        // the -1 entry is checked along with the crew.
        List<int> mWithTrait = gameDB.HiredCrew.Where(m => m != member.ID).ToList();
        mWithTrait.Add(-1);

        List<int> musicians = DBUtils.Instance.GetMembersWithTrait(mWithTrait, CrewTraitSpecsDB.CrewTraitType.Musician);
        // The member is excluded, and the value is the trait parameter times the number of
        // holders; for example, 2 musicians with a parameter of 3 give 6. The same pattern repeats
        // for Rowdy, Funny and Annoying.
        if (musicians.Count > 0 && !musicians.Contains(member.ID)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Musician, false) * musicians.Count;
            tooltip += GetFilledTooltip(tp_MORALE_15, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        List<int> rowdy = DBUtils.Instance.GetMembersWithTrait(mWithTrait, CrewTraitSpecsDB.CrewTraitType.Rowdy);
        if (rowdy.Count > 0 && !rowdy.Contains(member.ID)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Rowdy, false) * rowdy.Count;
            tooltip += GetFilledTooltip(tp_MORALE_16, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        List<int> funny = DBUtils.Instance.GetMembersWithTrait(mWithTrait, CrewTraitSpecsDB.CrewTraitType.Funny);
        if (funny.Count > 0 && !funny.Contains(member.ID)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Funny, false) * funny.Count;
            tooltip += GetFilledTooltip(tp_MORALE_17, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        List<int> annoying = DBUtils.Instance.GetMembersWithTrait(mWithTrait, CrewTraitSpecsDB.CrewTraitType.Annoying);
        if (annoying.Count > 0 && !annoying.Contains(member.ID)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Annoying, false) * annoying.Count;
            tooltip += GetFilledTooltip(tp_MORALE_18, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        // Uses the overload without an ID list; for a Solitary member the value is the parameter
        // times HiredCrew.Count, because crewSize adds 1 and then subtracts 1 again. For example,
        // 4 hired with -1 gives -4.
        List<int> solitary = DBUtils.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Solitary);
        if (solitary.Contains(member.ID)) {
            int crewSize = gameDB.HiredCrew.Count + 1;
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Solitary, false) * (crewSize - 1);
            tooltip += GetFilledTooltip(tp_MORALE_19, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        // If -1 is among the holders, a separate flat line is added using the GetParameter variant
        // with true and no multiplier; Sociable below follows the same two steps.
        if (solitary.Contains(-1)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Solitary, true);
            tooltip += GetFilledTooltip(tp_MORALE_36, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        List<int> sociable = DBUtils.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Sociable);
        if (sociable.Contains(member.ID)) {
            int crewSize = gameDB.HiredCrew.Count + 1;
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sociable, false) * (crewSize - 1);
            tooltip += GetFilledTooltip(tp_MORALE_20, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        if (sociable.Contains(-1)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sociable, true);
            tooltip += GetFilledTooltip(tp_MORALE_37, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        // Every entry in DeadMembers counts; for example, 2 dead with a factor of -3 give -6, and
        // the line is skipped at 0.
        int deadInCombat = gameDB.DeadMembers.Count;
        int deadInCombatModifier = deadInCombat * gameStaticDB.CrewInfo.MoraleDeadInCombatFactor;
        if (deadInCombatModifier != 0) {
            tooltip += GetFilledTooltip(tp_MORALE_21, new string[] { Utils.GetSignedNumber(deadInCombatModifier) } );
            tooltip += "\n";
        }

        // Superstitious is checked before Skeptical with else, so only one of them is listed, as a
        // percentage.
        if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Superstitious)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Superstitious, false);
            tooltip += GetFilledTooltip(tp_MORALE_22, new string[] { Utils.GetSignedNumber(traitBonus2) + "%" } );
            tooltip += "\n";
        } else if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Skeptical)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Skeptical, false);
            tooltip += GetFilledTooltip(tp_MORALE_23, new string[] { Utils.GetSignedNumber(traitBonus2) + "%" } );
            tooltip += "\n";
        }

        // The member shares its own nationality, so it is never counted here; for example, 3 hired
        // members of other nations with a Xenophilous parameter of 2 give 6.
        int xenoCrew = gameDB.GetHiredCrewMembers().Count(m => m.Nationality != member.Nationality);
        if (xenoCrew > 0) {
            if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Xenophilous)) {
                traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophilous, false) * xenoCrew;
                tooltip += GetFilledTooltip(tp_MORALE_28, new string[] { Utils.GetSignedNumber(traitBonus2) } );
                tooltip += "\n";
            } else if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Xenophobic)) {
                traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophobic, false) * xenoCrew;
                tooltip += GetFilledTooltip(tp_MORALE_29, new string[] { Utils.GetSignedNumber(traitBonus2) } );
                tooltip += "\n";
            }
        }
        // The -1 check depends on the member's nationality: the Xenophilous line needs NoNation
        // and the Xenophobic line needs any other nationality, each with the true parameter and no
        // multiplier.
        if (DBUtils.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Xenophilous) && member.Nationality == Utils.Nationality.NoNation) { 
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophilous, true);
            tooltip += GetFilledTooltip(tp_MORALE_38, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        } else if (DBUtils.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Xenophobic) && member.Nationality != Utils.Nationality.NoNation) { 
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophobic, true);
            tooltip += GetFilledTooltip(tp_MORALE_39, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Grateful)) {
            traitBonus2 = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Grateful, false);
            tooltip += GetFilledTooltip(tp_MORALE_30, new string[] { Utils.GetSignedNumber(traitBonus2) } );
            tooltip += "\n";
        }

        // For these two traits the value depends on whether the trait appears in the common-trait
        // list from GetCommonTraits: one CrewInfo bonus if it does, another if it does not.
        if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Sodomite)) {
            if (members.Contains(CrewTraitSpecsDB.CrewTraitType.Sodomite)) {
                tooltip += GetFilledTooltip(tp_MORALE_31, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleCommonGameplayTraitWithCaptainBonus)} );
            } else {
                tooltip += GetFilledTooltip(tp_MORALE_32, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleGameplayTraitNotSharedWithCaptainBonus)} );
            }
            tooltip += "\n";
        }
        if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Cannibal)) {
            if (members.Contains(CrewTraitSpecsDB.CrewTraitType.Cannibal)) {
                tooltip += GetFilledTooltip(tp_MORALE_33, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleCommonGameplayTraitWithCaptainBonus)} );
            } else {
                tooltip += GetFilledTooltip(tp_MORALE_34, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleGameplayTraitNotSharedWithCaptainBonus)} );
            }
            tooltip += "\n";
        }

        // Shows the rationing sum from above, for example two rationed supplies at 2 each giving
        // 4.
        if (supplyBonus != 0) {
            tooltip += GetFilledTooltip(tp_MORALE_24, new string[] { Utils.GetSignedNumber(supplyBonus) } );
            tooltip += "\n";
        }

        if (member.OwnedObject == ObjectsDB.ObjectType.AhabDoubloon) {
            tooltip += GetFilledTooltip(tp_MORALE_25, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleAhabDoubloonBonus)});
            tooltip += "\n";
        }
        if (member.OwnedObject == ObjectsDB.ObjectType.HaidaSculpture) {
            tooltip += GetFilledTooltip(tp_MORALE_26, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleHaidaSculptureCrewBonus)});
            tooltip += "\n";
        }
        // Depends on the captain's object, not the member's, so this line appears on every member
        // while the captain holds the sculpture.
        if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.HaidaSculpture) {
            tooltip += GetFilledTooltip(tp_MORALE_27, new string[] {Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleHaidaSculptureCaptainBonus)});
        }

        GUIComp.SetTooltipText(tooltip.Trim());
    }

    /// <summary>
    /// The text shows the rounded current lay as a percentage; the tooltip has a heading, the
    /// member's CurrentLay and trait adjustments, each formatted with "#0.0" so, for example, 7
    /// becomes "7.0%".
    /// </summary>
    private void UpdateLay(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);
        if (member == null) {
            GUIComp.Change(string.Empty);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        int lay = Mathf.RoundToInt(DBUtils.Instance.GetCurrentMemberLay(member));
        GUIComp.Change(lay.ToString() + "%");

        var tooltip = string.Empty;
        tooltip += GetTooltip(tp_LAY_00);
        tooltip += "\n";
        tooltip += "----\n";

        int memberLevel = DBUtils.Instance.GetCrewMemberLevel(member);
        float defaultLayBonus = member.CurrentLay;
        tooltip += GetFilledTooltip(tp_LAY_01, new string[] { defaultLayBonus.ToString("#0.0")+"%"});
        tooltip += "\n";

        // Greedy is checked before Generous with else; the value is the trait parameter times the
        // member's level, for example 0.5 at level 4 giving "2.0%".
        if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Greedy)) {
            float bonus = 0;
            float parameter = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Greedy, false);
            bonus = parameter * memberLevel;
            tooltip += GetFilledTooltip(tp_LAY_03, new string[] { bonus.ToString("#0.0")+"%"});
            tooltip += "\n";
        } else if (DBUtils.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Generous)) {
            float bonus = 0;
            float parameter = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Generous, false);
            bonus = parameter * memberLevel;
            tooltip += GetFilledTooltip(tp_LAY_04, new string[] { bonus.ToString("#0.0")+"%"});
            tooltip += "\n";
        }

        // The -1 checks use the parameter variant with true, yet still scale by this member's
        // level, so the same -1 trait shows a different amount per member.
        if (DBUtils.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Greedy)) {
            float bonus = 0;
            float parameter = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Greedy, true);
            bonus = parameter * memberLevel;
            tooltip += GetFilledTooltip(tp_LAY_05, new string[] { bonus.ToString("#0.0")+"%"});
            tooltip += "\n";
        } else if (DBUtils.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Generous)) {
            float bonus = 0;
            float parameter = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Generous, true);
            bonus = parameter * memberLevel;
            tooltip += GetFilledTooltip(tp_LAY_06, new string[] { bonus.ToString("#0.0")+"%"});
        }
        GUIComp.SetTooltipText(tooltip.Trim());
    }

    /// <summary>
    /// Slot UIIndex indexes the member's active skills; slots past the end are blanked. A slot
    /// draws its selected icon when it is the clicked or hovered one, and icons are looked up by
    /// casting the skill level enum to an index.
    /// </summary>
    private void UpdateSkill(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(null);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        SkillsDB.SkillLevelType[] skills = DBUtils.Instance.GetActiveSkills(member);
        if (GUIComp.UIIndex >= skills.Length) {
            GUIComp.Change(null);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        var newSprite = (SkillSelected == GUIComp.UIIndex || skillHovered == GUIComp.UIIndex) ?
            SkillsGUISingleton.Instance.SmallSelectedSkillLevelIcons[(int)skills[GUIComp.UIIndex]] :
            SkillsGUISingleton.Instance.SmallUnselectedSkillLevelIcons[(int)skills[GUIComp.UIIndex]];
        GUIComp.Change(newSprite);
        
        SkillLevelInfo skill = gameStaticDB.Skills.GetSkillLevel(skills[GUIComp.UIIndex]);
        // AppendLine ends each line with Environment.NewLine, while the other tooltips here use
        // "\n"; Append on the last line adds no trailing line break.
        var tooltip = new StringBuilder(100);
        tooltip.AppendLine(GetFilledTooltip(tp_SKILLSLOT_00, new string[] { skill.Name.ToBold() }));
        tooltip.AppendLine("----");
        tooltip.AppendLine(GetFilledTooltip(tp_SKILLSLOT_01, new string[] { skill.Description }));
        tooltip.AppendLine("----");
        tooltip.Append(GetTooltip(tp_SKILLSLOT_02));
        GUIComp.SetTooltipText(tooltip.ToString());
    }

    /// <summary>
    /// Draws the slot frame under UpdateSkill's icon using the same selected-or-hovered test, so
    /// icon and frame change together.
    /// </summary>
    private void UpdateSkillSlot(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(null);
            return;
        }

        SkillsDB.SkillLevelType[] skills = DBUtils.Instance.GetActiveSkills(member);
        if (GUIComp.UIIndex >= skills.Length) {
            GUIComp.Change(null);
            return;
        }

        GUIComp.Change((SkillSelected == GUIComp.UIIndex || skillHovered == GUIComp.UIIndex) ? 
            CrewGUISingleton.Instance.ObjectSkillSlotActive :
            CrewGUISingleton.Instance.ObjectSkillSlotInactive);
    }

    /// <summary>
    /// Trait slot i shows Traits[traitScrollIndex + i]; for example, at offset 2, slot 1 shows
    /// Traits[3], and with only 3 traits it is blanked. The First lookups throw if the trait has no
    /// ParamSpecs or Parameters entry.
    /// </summary>
    private void UpdateTrait(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);        
        if (member == null) {
            GUIComp.Change(null);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        int traitIndex = traitScrollIndex + GUIComp.UIIndex;
        if (traitIndex >= member.Traits.Count) {
            GUIComp.Change(null);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        Sprite trait = TraitGUISingleton.Instance.GetIcon(member.Traits[traitIndex].Trait);
        GUIComp.Change(trait);
        
        string tooltip = string.Empty;

        TraitParamSpec paramSpec = gameStaticDB.Traits.ParamSpecs.First(t => t.Type == member.Traits[traitIndex].Trait);
        tooltip += GetFilledTooltip(tp_TRAIT_00, new string[] { paramSpec.Name.ToBold() } );
        tooltip += "\n";
        tooltip += "----\n";

        TraitParam spec = gameStaticDB.Traits.Parameters.Where(t => t.Type == member.Traits[traitIndex].Trait).First();
        tooltip += GetFilledTooltip(tp_TRAIT_01, new string[] { spec.Description } );
        GUIComp.SetTooltipText(tooltip);
    }

    /// <summary>
    /// Uses the same IsScrollEnabled test as the hover and click handlers, so a button that draws
    /// as inactive also ignores hover and clicks.
    /// </summary>
    private void UpdateTraitScrollIcon(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);        
        if (member == null) {
            GUIComp.Change(null);
            return;
        }
        
        if (IsScrollEnabled(GUIComp.UIIndex)) { 
            GUIComp.Change(GUIComp.UIIndex == traitScrollHighlight ? JournalGUISingleton.Instance.ScrollSelectedButton :
                                                                     JournalGUISingleton.Instance.ScrollUnselectedButton);
        } else {
            GUIComp.Change(JournalGUISingleton.Instance.ScrollInactiveButton);
        }
    }

    /// <summary>
    /// State slots are not scrolled: slot UIIndex maps straight to States[UIIndex], and the tooltip
    /// title is the state enum's ToString, not a display name.
    /// </summary>
    private void UpdateState(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);
        
        if (member == null) {
            GUIComp.Change(null);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }
        
        if (GUIComp.UIIndex >= member.States.Count) {
            GUIComp.Change(null);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }

        Sprite state = StateGUISingleton.Instance.GetIcon(member.States[GUIComp.UIIndex].State);
        GUIComp.Change(state);
        
        string tooltip = string.Empty;

        tooltip += GetFilledTooltip(tp_STATE_00, new string[] { member.States[GUIComp.UIIndex].State.ToString().ToBold() } );
        tooltip += "\n";
        tooltip += "----\n";

        State stateSpec = gameStaticDB.States.States.Where(s => s.Type == member.States[GUIComp.UIIndex].State).First();
        tooltip += GetFilledTooltip(tp_STATE_01, new string[] { stateSpec.Description } );
        GUIComp.SetTooltipText(tooltip);
    }

	private void UpdateSwitchUI(CrewSpriteGUIComponent GUIComp) {
		GUIComp.Change(switchUIHighlight ? NavigationGUICoordinator.Instance.ActiveCrewCaptainButton : NavigationGUICoordinator.Instance.InactiveCrewCaptainButton);
	}

    private void UpdatePromoteSkillsButton(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);        
        if (member == null) {
            GUIComp.Change(null);
            return;
        }
        GUIComp.Change(promoteSkillsHighlight ? SkillsGUISingleton.Instance.HighlightedUnlockButton : SkillsGUISingleton.Instance.IdleUnlockButton);
    }

    /// <summary>
    /// Class choice is checked before skill branch choice, the same order as OnPromoteSkillsClick,
    /// so the label always names the action a click will start; the colour follows the hover flag
    /// whether or not a label is shown.
    /// </summary>
    private void UpdatePromoteSkillsText(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);
        
        if (member == null) {
            GUIComp.Change(string.Empty);
            GUIComp.SetTooltipText(string.Empty);
            return;
        }
        
        if (DBUtils.Instance.CanCrewMemberChooseClass(member)) {
            GUIComp.Change("Promote");

            string tooltip = string.Empty;
            tooltip += GetTooltip(tp_PROMOTE_00);
            tooltip += "\n";
            tooltip += "----\n";
            tooltip += GetTooltip(tp_PROMOTE_01);
            GUIComp.SetTooltipText(tooltip);
        } else if (DBUtils.Instance.CanCrewMemberChooseSkillBranch(member)) {
            GUIComp.Change("Skills");

            string tooltip = string.Empty;
            tooltip += GetTooltip(tp_SKILLS_00);
            tooltip += "\n";
            tooltip += "----\n";
            tooltip += GetTooltip(tp_SKILLS_01);
            GUIComp.SetTooltipText(tooltip);
        } else {
            GUIComp.Change(string.Empty);
            GUIComp.SetTooltipText(string.Empty);
        }
        GUIComp.ChangeColor(promoteSkillsHighlight ? CrewGUISingleton.Instance.PromoteTextColorActive : CrewGUISingleton.Instance.PromoteTextColorInactive);
    }

    /// <summary>
    /// One call per dice button: buttons past the member's dice count are deactivated. Otherwise,
    /// every switcher property in AllDiceSwitcherNames is set, true only for the one matching face
    /// 0, so the previous face does not stay on. _isActive marks the hovered dice.
    /// </summary>
    private void UpdateDiceButton(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(null);
            return;
        }

        if (GUIComp.UIIndex >= member.CombatDices.Length) {
            GUIComp.gameObject.SetActive(false);
            return;
        }
        
        GUIComp.gameObject.SetActive(true);

        NewCombatDiceFace side = member.CombatDices[GUIComp.UIIndex].Faces[0];
        DiceSwitcherInfo diceSwitcherInfo = CombatGUISingleton.Instance.DiceSwitchers.First(s => s.Side == side.Face);
        foreach (var paramName in CombatGUISingleton.Instance.AllDiceSwitcherNames) {
            GUIComp.ChangeBoolProperty(paramName, diceSwitcherInfo.SideParamName == paramName);
        }
        GUIComp.ChangeBoolProperty("_isActive", GUIComp.UIIndex == diceHovered);
        
        // The tooltip stays hidden while no dice is hovered or the delay has not passed; after
        // that, only the hovered button's update moves and shows it, and other buttons leave it as
        // it is.
        if (DiceHighlightTime == float.MaxValue ||
            Time.realtimeSinceStartup < DiceHighlightTime + DiceTooltipDelay) {
            DiceTooltip.SetActive(false);
        } else if (member != null && GUIComp.UIIndex == diceHovered) {
            DiceTooltip.transform.position = GUIComp.transform.position;
            DiceTooltip.SetActive(true);
        }
    }

    /// <summary>
    /// Each face component shows one face, indexed by its UIIndex, of the hovered dice, not the
    /// selected one. Ability faces are matched to a special ability by its integer value and are
    /// blanked when none matches; other faces need a DiceElements entry for their face type, since
    /// the FirstOrDefault result is dereferenced.
    /// </summary>
    private void UpdateDiceFace(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(null);
            return;
        }

        if (diceHovered == -1 || diceHovered >= member.CombatDices.Length) {
            GUIComp.gameObject.SetActive(false);
            return;
        }

        GUIComp.gameObject.SetActive(true);
        
        NewCombatDice dice = member.CombatDices[diceHovered];
        NewCombatDiceFace curSide = dice.Faces[GUIComp.UIIndex];
        if (curSide.Face == NewCombatDice.FaceType.Ability) {
            SpecialAbilityGUIElements spec = CombatGUISingleton.Instance.SpecialAbilityElements.FirstOrDefault(e => (int)e.Ability2 == curSide.Value);
            if (spec == null) {
                GUIComp.Change(null);
                return;
            }
            GUIComp.Change(spec.SmallDiceSide);
        } else {
            DiceGUIElements hoveredDice = CombatGUISingleton.Instance.DiceElements.FirstOrDefault(e => e.FaceType2 == curSide.Face);
            GUIComp.Change(hoveredDice.SmallDiceSide);
        }
    }

    /// <summary>
    /// Shows the value of face UIIndex on CombatDice2, blank for an Empty face; the index must be
    /// within that dice's faces.
    /// </summary>
    private void UpdateDiceValue(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(string.Empty);
            return;
        }

        if (member.CombatDice2.Faces[GUIComp.UIIndex].Face == NewCombatDice.FaceType.Empty) {
            GUIComp.Change(string.Empty);
        } else {
            GUIComp.Change(member.CombatDice2.Faces[GUIComp.UIIndex].Value.ToString());
        }
    }

    /// <summary>
    /// Reads CombatDice: Special and Empty faces get no value background, every other face type
    /// gets CombatGUISingleton.DiceValueBackground.
    /// </summary>
    private void UpdateDiceValueBack(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(null);
            return;
        }

        if (member.CombatDice.Faces[GUIComp.UIIndex].Face == CombatAttackDice.FaceType.Special ||
            member.CombatDice.Faces[GUIComp.UIIndex].Face == CombatAttackDice.FaceType.Empty) {
            GUIComp.Change(null);
        } else {
            GUIComp.Change(CombatGUISingleton.Instance.DiceValueBackground);
        }
    }

    /// <summary>
    /// With no member, or a member without an object, the icon is cleared; the "no object" tooltip
    /// is shown only when a member exists. The selected icon is used while the crew inventory is
    /// open or the object is hovered.
    /// </summary>
    private void UpdateObject(CrewSpriteGUIComponent GUIComp) {
        StringBuilder tooltip = new StringBuilder(50);

        CrewMember member = gameDB.GetHiredMember(CrewSelected);
        if (member == null || member.OwnedObject == ObjectsDB.ObjectType.NoObject) {           
            GUIComp.Change(null);
            tooltip.Append(GetTooltip(tp_OBJECT_03));
            GUIComp.SetTooltipText(member != null ? tooltip.ToString() : string.Empty);
            return;
        }

        ObjectIcons objectIcons = InventoryGUISingleton.Instance.ObjectGUIElements.First(o => o.ObjectType == member.OwnedObject);
        GUIComp.Change(NavigationGUICoordinator.Instance.CrewInventoryGUI.IsShown() || objectHovered ? objectIcons.SmallSelected : objectIcons.SmallUnselected);

        ObjectSpec objectSpec = gameStaticDB.Objects.Specs.First(s => s.ObjectType == member.OwnedObject);
        tooltip.Append(GetFilledTooltip(tp_OBJECT_01, new string[] { objectSpec.Name.ToBold() })); 
        tooltip.Append("\n---\n");
        tooltip.Append(GetFilledTooltip(tp_OBJECT_02, new string[] { objectSpec.Description })); 
        tooltip.Append("\n---\n");
        tooltip.Append(GetTooltip(tp_OBJECT_00));
        GUIComp.SetTooltipText(tooltip.ToString());
    }

    /// <summary>
    /// The slot looks active under the same inventory-or-hover condition as the object icon, but
    /// only with a selected member.
    /// </summary>
    private void UpdateObjectSlot(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);
        GUIComp.Change((NavigationGUICoordinator.Instance.CrewInventoryGUI.IsShown() || objectHovered) && member != null ? 
                       CrewGUISingleton.Instance.ObjectSkillSlotActive :
                       CrewGUISingleton.Instance.ObjectSkillSlotInactive);
    }

    /// <summary>
    /// Toggles the child sprite object held in UISpriteObject, not the component's own GameObject.
    /// </summary>
    private void UpdateObjectNotification(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);
		GUIComp.UISpriteObject.gameObject.SetActive(member != null && DBUtils.Instance.IsCrewMemberWithoutObject(member));
    }

	private void UpdateLevel(CrewTextGUIComponent GUIComp) {
		CrewMember member = gameDB.GetHiredMember(CrewSelected);
		if (member == null) {
			GUIComp.Change(string.Empty);
			GUIComp.SetTooltipText(string.Empty);
			return;
		}
		
		int level = DBUtils.Instance.GetCrewMemberLevel(member);
		GUIComp.Change(level.ToString());
		
		string tooltip = GetFilledTooltip(tp_LEVEL_00, new string[] {level.ToString()});
		GUIComp.SetTooltipText(tooltip);
	}

	private void UpdateNationalityIcon(CrewSpriteGUIComponent GUIComp) {
		CrewMember member = gameDB.GetHiredMember(CrewSelected);
		if (member == null) {
			GUIComp.Change(null);
			GUIComp.SetTooltipText(string.Empty);
			return;
		}
		
		// Both First calls throw when the nationality has no entry in NationIcons or in
		// gameStaticDB.Nations.
		NationalityGUIElements nat = CrewGUISingleton.Instance.NationIcons.First(i => i.Nation == member.Nationality);
		GUIComp.Change(nationHovered ? nat.IconActive : nat.IconInactive);

		string nation = gameStaticDB.Nations.First(n => n.Nation == member.Nationality).NationName;
		string tooltip = GetFilledTooltip(tp_NATIONALITY_00, new string[] {nation.ToString()});
		GUIComp.SetTooltipText(tooltip);

	}

	/// <summary>
	/// Compares working skill to level: for example, level 3 with skill 4 shows the up icon, 2
	/// shows down and 3 shows even.
	/// </summary>
	private void UpdateWorkingSkillChangeIcon(CrewSpriteGUIComponent GUIComp) {
		CrewMember member = gameDB.GetHiredMember(CrewSelected);
		if (member == null || member.Class == CrewClassDB.ClassType.CabinBoy) {
			GUIComp.Change(null);
			return;
		}
		
		int level = DBUtils.Instance.GetCrewMemberLevel(member);
		int workingSkillValue = DBUtils.Instance.GetCrewMemberWorkingSkillLevel(member);

		if (workingSkillValue > level) { 
			GUIComp.Change(CrewGUISingleton.Instance.ValueBonusUp);
		} else if (workingSkillValue < level) { 
			GUIComp.Change(CrewGUISingleton.Instance.ValueBonusDown);
		} else {
			GUIComp.Change(CrewGUISingleton.Instance.ValueBonusEven);
		}
	}

	/// <summary>
	/// States that lower max HP take precedence, so the down icon shows even when daily HP
	/// restoring is positive.
	/// </summary>
	private void UpdateHPChangeIcon(CrewSpriteGUIComponent GUIComp) {
		CrewMember member = gameDB.GetHiredMember(CrewSelected);
		if (member == null) {
			GUIComp.Change(null);
			return;
		}
		
		bool statesLoweringMaximium = DBUtils.Instance.AreStatesLoweringMaxHP(member);
		bool dayOfHPRestorationPositive = DBUtils.Instance.GetHPRestoredPerDay(member) > 0;
		
		if (statesLoweringMaximium) { 
			GUIComp.Change(CrewGUISingleton.Instance.ValueBonusDown);
		} else if (dayOfHPRestorationPositive) { 
			GUIComp.Change(CrewGUISingleton.Instance.ValueBonusUp);
		} else {
			GUIComp.Change(CrewGUISingleton.Instance.ValueBonusEven);
		}
    }

    /// <summary>
    /// XPNeededForLevel[i] is the XP that ends level i, and the bar shows progress within the
    /// current level. For example, with thresholds 100, 250, 500 and a member at level 1 with 175
    /// XP, the bar gets (175 - 100) / (250 - 100) = 0.5. A level equal to the table length is full.
    /// </summary>
    private void UpdateMemberXP(CrewHealthBarGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.SetHealth(0.0f, 1.0f);
            return;
        }

        float XP = member.XP;
        int level = DBUtils.Instance.GetCrewMemberLevel(member);
        if (level == gameStaticDB.CrewInfo.XPNeededForLevel.Length) {
            GUIComp.SetHealth(1.0f, 1.0f);
        } else {
            int totalMemberXp = gameStaticDB.CrewInfo.XPNeededForLevel[level];
            float deltaXp = XP - (level == 0 ? 0 : gameStaticDB.CrewInfo.XPNeededForLevel[level - 1]);
            float totalXpPerLevel = totalMemberXp - (level == 0 ? 0 : gameStaticDB.CrewInfo.XPNeededForLevel[level - 1]);
    
            GUIComp.SetHealth(deltaXp / totalXpPerLevel, 1.0f);
        }
    }

    /// <summary>
    /// At the last level only the raw XP is shown. Otherwise XPText is filled with the current XP
    /// and the next threshold; the string[] converts to String.Format's params object[], so it
    /// supplies both placeholders.
    /// </summary>
    private void UpdateMemberXPText(CrewTextGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            GUIComp.Change(string.Empty);
            return;
        }

        int XP = member.XP;
        int level = DBUtils.Instance.GetCrewMemberLevel(member);
        if (level == gameStaticDB.CrewInfo.XPNeededForLevel.Length) {
            GUIComp.Change(XP.ToString());
        } else {
            int totalCrewMemberXP = gameStaticDB.CrewInfo.XPNeededForLevel[level];
            GUIComp.Change(String.Format(CaptainGUISingleton.Instance.XPText, new string[] { XP.ToString(), totalCrewMemberXP.ToString() }));
        }
    }

    /// <summary>
    /// Marks list entries that need attention, a class or branch choice or a missing object; it is
    /// hidden for the selected entry and for empty slots.
    /// </summary>
    private void UpdateCrewNotification(CrewSpriteGUIComponent GUIComp) {
        CrewMember member = gameDB.GetHiredMember(GUIComp.UIIndex);
        if (member == null || GUIComp.UIIndex == CrewSelected) {
            GUIComp.gameObject.SetActive(false);
            return;
        }

        GUIComp.gameObject.SetActive(DBUtils.Instance.CanCrewMemberChooseClass(member) ||
                                     DBUtils.Instance.CanCrewMemberChooseSkillBranch(member) ||
                                     DBUtils.Instance.IsCrewMemberWithoutObject(member));
    }

    /// <summary>
    /// PanelComplete and PanelEmpty use opposite conditions, so exactly one of them is active for
    /// any crew count.
    /// </summary>
    private void UpdateCompletePanel(CrewSpriteGUIComponent GUIComp) {
        GUIComp.gameObject.SetActive(gameDB.HiredCrew.Count > 0);
    }

    private void UpdateEmptyPanel(CrewSpriteGUIComponent GUIComp) {
        GUIComp.gameObject.SetActive(gameDB.HiredCrew.Count == 0);
    }

    /// <summary>
    /// Casts each component to the type its ID expects; a component tagged with an ID but of
    /// another type throws InvalidCastException. Button-only IDs reach the default branch and are
    /// left alone.
    /// </summary>
    protected override void UpdateGUIComponent(TaggedGUIComponent comp) {
        switch (comp.ID) {

            case (int)CrewGUIType.MemberName:
                UpdateMemberName((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.MemberBack:
                UpdateMemberBack((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.MemberOverlay:
                UpdateMemberOverlay((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.MemberLevel:
                UpdateMemberLevel((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.MemberWorkingSkill:
                UpdateMemberWorkingSkill((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.MemberHealth:
                UpdateMemberHealth((CrewHealthBarGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.Member:
                UpdateMember((CrewButtonGUIComponent)comp.component);
                break;

            case (int)CrewGUIType.Class:
                UpdateClass((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.HP:
                UpdateHealth((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.WorkingSkillName:
                UpdateWorkingSkillName((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.WorkingSkillValue:
                UpdateWorkingSkillValue((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.Morale:
                UpdateMorale((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.Lay:
                UpdateLay((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.Skill:
                UpdateSkill((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.SkillSlot:
                UpdateSkillSlot((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.Trait:
                UpdateTrait((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.Modifier:
                UpdateState((CrewSpriteGUIComponent)comp.component);
                break;
			case (int)CrewGUIType.SwitchUISprite:
				UpdateSwitchUI((CrewSpriteGUIComponent)comp.component);
				break;
            case (int)CrewGUIType.PromoteSkillsSprite:
                UpdatePromoteSkillsButton((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.PromoteSkillsText:
                UpdatePromoteSkillsText((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.DiceSprite:
                UpdateDiceButton((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.DiceFace:
                UpdateDiceFace((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.DiceValue:
                UpdateDiceValue((CrewTextGUIComponent)comp.component);
                break;
           case (int)CrewGUIType.DiceValueBack:
                UpdateDiceValueBack((CrewSpriteGUIComponent)comp.component);
                break;
			case (int)CrewGUIType.Object:
				UpdateObject((CrewSpriteGUIComponent)comp.component);
				break;
            case (int)CrewGUIType.ObjectSlot:
                UpdateObjectSlot((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.ObjectNotification:
                UpdateObjectNotification((CrewSpriteGUIComponent)comp.component);
                break;
			case (int)CrewGUIType.Level:
				UpdateLevel((CrewTextGUIComponent)comp.component);
				break;
			case (int)CrewGUIType.NationalityIcon:
				UpdateNationalityIcon((CrewSpriteGUIComponent)comp.component);
				break;
			case (int)CrewGUIType.WorkingSkillChangeIcon:
				UpdateWorkingSkillChangeIcon((CrewSpriteGUIComponent)comp.component);
				break;
			case (int)CrewGUIType.HPChangeIcon:
				UpdateHPChangeIcon((CrewSpriteGUIComponent)comp.component);
				break;
			case (int)CrewGUIType.TraitScrollIcon:
				UpdateTraitScrollIcon((CrewSpriteGUIComponent)comp.component);
				break;
            case (int)CrewGUIType.XPBar:
                UpdateMemberXP((CrewHealthBarGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.XPText:
                UpdateMemberXPText((CrewTextGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.CrewNotification:
                UpdateCrewNotification((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.PanelComplete:
                UpdateCompletePanel((CrewSpriteGUIComponent)comp.component);
                break;
            case (int)CrewGUIType.PanelEmpty:
                UpdateEmptyPanel((CrewSpriteGUIComponent)comp.component);
                break;

            default:
                break;
        }

    }

    protected override void UpdateAllGUIComponents() {        
    }

    /// <summary>
    /// Each hover state is cleared only if set, so just the affected IDs are redrawn; resetting
    /// DiceHighlightTime makes the next dice redraw hide the tooltip and restarts the delay on the
    /// next hover.
    /// </summary>
    protected override void OnHoverNothing() {
        if (DiceHighlightTime != float.MaxValue) {
            DiceHighlightTime = float.MaxValue;
            SetComponentsDirty((int)CrewGUIType.DiceSprite);
            SetComponentsDirty((int)CrewGUIType.DiceFace);
            SetComponentsDirty((int)CrewGUIType.DiceValue);
            SetComponentsDirty((int)CrewGUIType.DiceValueBack);
        }
        if (objectHovered) {
            objectHovered = false;
            SetComponentsDirty((int)CrewGUIType.Object);
            SetComponentsDirty((int)CrewGUIType.ObjectSlot);
        }
        if (nationHovered) {
            nationHovered = false;
            SetComponentsDirty((int)CrewGUIType.NationalityIcon);
        }
        if (diceHovered != -1) {
            diceHovered = -1;
            SetComponentsDirty((int)CrewGUIType.DiceSprite);
        }
        if (traitScrollHighlight != -1) { 
            traitScrollHighlight = -1;
            SetComponentsDirty((int)CrewGUIType.TraitScrollIcon);
        }
    }

    /// <summary>
    /// Returns true when the hovered button is handled here. The highlight flags set here are
    /// cleared in LateUpdate or OnHoverNothing, so they hold only while hover calls keep arriving.
    /// </summary>
    public bool OnHover(CrewButtonGUIComponent guiComp) {
        switch (guiComp.GUIType) {
			case CrewGUIType.SwitchUI:
				switchUIHighlight = true;
				SetComponentsDirty((int)CrewGUIType.SwitchUISprite);
				return true;
            // Unlike HighlightMember this does not set memberHoveredThisFrame, but it does notify
            // the coordinator of the hovered index.
            case CrewGUIType.Member:
                crewHighlight = guiComp.UIIndex;
                NotifyCrewHighlight();
                SetComponentsDirty((int)CrewGUIType.Member);
                SetComponentsDirty((int)CrewGUIType.MemberBack);
                SetComponentsDirty((int)CrewGUIType.MemberOverlay);
                return true;
            case CrewGUIType.PromoteSkillsButton:
                promoteSkillsHighlight = true;
                SetComponentsDirty((int)CrewGUIType.PromoteSkillsSprite);
                SetComponentsDirty((int)CrewGUIType.PromoteSkillsText);
                return true;
            case CrewGUIType.SkillButton:
                skillHovered = guiComp.UIIndex;
                SetComponentsDirty((int)CrewGUIType.Skill);
                SetComponentsDirty((int)CrewGUIType.SkillSlot);
                return true;
            case CrewGUIType.DiceButton:
                // The start time is kept while moving from one dice to another, so the tooltip
                // delay runs from the first dice hovered, not from each new one.
                diceHovered = guiComp.UIIndex;
                if (DiceHighlightTime == float.MaxValue) {
                    DiceHighlightTime = Time.realtimeSinceStartup;
                }
                SetComponentsDirty((int)CrewGUIType.DiceSprite);
                SetComponentsDirty((int)CrewGUIType.DiceFace);
                SetComponentsDirty((int)CrewGUIType.DiceValue);
                SetComponentsDirty((int)CrewGUIType.DiceValueBack);
                return true;
            case CrewGUIType.ObjectButton:
                objectHovered = true;
                SetComponentsDirty((int)CrewGUIType.Object);
                SetComponentsDirty((int)CrewGUIType.ObjectSlot);
				return true;
			case CrewGUIType.NationalityButton:
				nationHovered = true;
                SetComponentsDirty((int)CrewGUIType.NationalityIcon);
				return true;
			case CrewGUIType.TraitScrollButton:
				return OnTraitScrollHover(guiComp);
            default:
                return false;

        }
    }

    /// <summary>
    /// Returns true when the click is handled; buttons without a handler here, such as dice or
    /// nationality, return false.
    /// </summary>
    public bool OnClick(CrewButtonGUIComponent guiComp) {
        switch (guiComp.GUIType) {
            case CrewGUIType.Member:
                return OnMemberClick(guiComp);
            case CrewGUIType.SwitchUI:
				return OnSwitchClick(guiComp);
            case CrewGUIType.SkillButton:
                return OnSkillClick(guiComp);
            case CrewGUIType.PromoteSkillsButton: 
                return OnPromoteSkillsClick(guiComp);
            case CrewGUIType.ObjectButton:
                return OnObjectClick(guiComp);
			case CrewGUIType.TraitScrollButton:
				return OnTraitScrollClick(guiComp);
            default:
                return false;
        }
    }

    /// <summary>
    /// Opens the class choice if possible, else the skill branch choice, and returns true even when
    /// neither applies.
    /// </summary>
    private bool OnPromoteSkillsClick (CrewButtonGUIComponent guiComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);
        if (member == null) {
            return false;
        }
        if (DBUtils.Instance.CanCrewMemberChooseClass(member)) {
            NavigationGUICoordinator.Instance.OnCrewClassChoiceClicked(CrewSelected);
        } else if (DBUtils.Instance.CanCrewMemberChooseSkillBranch(member)) {
            NavigationGUICoordinator.Instance.OnCrewSkillBranchChoiceClicked(CrewSelected);
        }
        return true;
    }

    /// <summary>
    /// Clicks on empty skill slots, past the end of the active skill list, are rejected before
    /// SkillSelected changes.
    /// </summary>
    private bool OnSkillClick(CrewButtonGUIComponent guiComp) {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);

        if (member == null) {
            return false;
        }

        SkillsDB.SkillLevelType[] skills = DBUtils.Instance.GetActiveSkills(member);
        if (guiComp.UIIndex >= skills.Length) {
            return false;
        }

        SkillSelected = guiComp.UIIndex;
        NavigationGUICoordinator.Instance.OnCrewSkillSelected();
        SetComponentsDirty((int)CrewGUIType.Skill);
        SetComponentsDirty((int)CrewGUIType.SkillSlot);
        return true;
    }

    /// <summary>
    /// The trait scroll resets only when a different entry is clicked; all components are redrawn
    /// because nearly every detail view reads CrewSelected.
    /// </summary>
    private bool OnMemberClick (CrewButtonGUIComponent guiComp) {
        if (guiComp.UIIndex != CrewSelected) {
            traitScrollIndex = 0;
        }
        CrewSelected = guiComp.UIIndex;
        NotifyCrewSelected(true);
        SetAllComponentsDirty();
        return true;
    }

    /// <summary>
    /// This panel is deactivated before the captain panel is activated and its OnShowUI runs, so
    /// the captain panel is set up on the same call.
    /// </summary>
    private bool OnSwitchClick (CrewButtonGUIComponent guiComp) {
        gameObject.SetActive(false);
        UICaptain.SetActive(true);
        UICaptain.GetComponent<CaptainGUIManager>().OnShowUI();
        return true;
    }

    /// <summary>
    /// The coordinator handles the object click, and everything is redrawn since the object icon
    /// and slot also read whether the crew inventory is shown.
    /// </summary>
    private bool OnObjectClick(CrewButtonGUIComponent guiComp) {
        NavigationGUICoordinator.Instance.OnCrewObjectClicked();
        SetAllComponentsDirty();
        return true;
    }

	/// <summary>
	/// Only enabled scroll buttons take the highlight; hovering a disabled one returns false and
	/// leaves traitScrollHighlight as it is.
	/// </summary>
	private bool OnTraitScrollHover(CrewButtonGUIComponent guiComp) {		
        if (IsScrollEnabled(guiComp.UIIndex)) {
			traitScrollHighlight = guiComp.UIIndex;
			SetComponentsDirty((int)CrewGUIType.TraitScrollIcon);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Moves the offset by one in the button's direction after the same clamp check as
	/// IsScrollEnabled, then redraws all, since every trait slot and both scroll icons depend on
	/// the offset.
	/// </summary>
	private bool OnTraitScrollClick(CrewButtonGUIComponent guiComp) {
		CrewMember member = gameDB.GetHiredMember(CrewSelected);
		
		if (member == null) {
			return false;
		}
		
		if (IsScrollEnabled(guiComp.UIIndex)) {		
			int newTraitsScrollIndex = guiComp.UIIndex == 0 ? traitScrollIndex - 1 : traitScrollIndex + 1;
			int clampIndex = Utils.ClampScrollOffset(newTraitsScrollIndex, member.Traits.Count, TraitSlots);
			
			if (newTraitsScrollIndex == clampIndex) {
				traitScrollIndex = clampIndex;
				SetAllComponentsDirty();
				return true;
			}
        }

        return false;
    }

    /// <summary>
    /// Resets the fields that must start cleared: selection falls back to index 0 if no member is
    /// at CrewSelected, there is no selected skill, and the dice timer and scroll highlight are
    /// unset.
    /// </summary>
    protected override void Init() {
        CrewMember member = gameDB.GetHiredMember(CrewSelected);
        if (member == null) {
            CrewSelected = 0;
        }
        SkillSelected = -1;
        DiceHighlightTime = float.MaxValue;
        traitScrollHighlight = -1;
        SetAllComponentsDirty();
    }

    /// <summary>
    /// Health, HP, the HP change icon, morale and lay are redrawn every frame because they can
    /// change without any call into this class. The one-frame highlights are cleared here, and
    /// while a dice is hovered the dice group stays dirty so the tooltip delay is checked again
    /// each frame.
    /// </summary>
    void LateUpdate() {
        SetComponentsDirty((int)CrewGUIType.MemberHealth);
        SetComponentsDirty((int)CrewGUIType.HP);
        SetComponentsDirty((int)CrewGUIType.HPChangeIcon);
        SetComponentsDirty((int)CrewGUIType.Morale);
        SetComponentsDirty((int)CrewGUIType.Lay);

		if (switchUIHighlight) {
			switchUIHighlight = false;
			SetComponentsDirty((int)CrewGUIType.SwitchUISprite);
		}
		// The list highlight survives this frame only when HighlightMember set
		// memberHoveredThisFrame; highlights from OnHover are cleared here.
		if (crewHighlight != -1 && !memberHoveredThisFrame) {
			crewHighlight = -1;
			SetComponentsDirty((int)CrewGUIType.Member);
			SetComponentsDirty((int)CrewGUIType.MemberBack);
			SetComponentsDirty((int)CrewGUIType.MemberOverlay);
        }
        if (promoteSkillsHighlight) {
            promoteSkillsHighlight = false;
            SetComponentsDirty((int)CrewGUIType.PromoteSkillsSprite);
            SetComponentsDirty((int)CrewGUIType.PromoteSkillsText);
        }
        if (SkillSelected != -1) {
            SkillSelected = -1;
            SetComponentsDirty((int)CrewGUIType.Skill);
            SetComponentsDirty((int)CrewGUIType.SkillSlot);
        }
        if (skillHovered != -1) {
            skillHovered = -1;
            SetComponentsDirty((int)CrewGUIType.Skill);
            SetComponentsDirty((int)CrewGUIType.SkillSlot);
        }
        if (DiceHighlightTime != float.MaxValue) {
            SetComponentsDirty((int)CrewGUIType.DiceSprite);
            SetComponentsDirty((int)CrewGUIType.DiceFace);
            SetComponentsDirty((int)CrewGUIType.DiceValue);
            SetComponentsDirty((int)CrewGUIType.DiceValueBack);
        }
    }
}
