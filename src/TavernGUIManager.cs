/*
 * Runs the harbor tavern screen. There the player hires, fires and reorders crew by drag and drop
 * or with buttons, while the captain panel, crew details, dice and tooltips are redrawn. Init
 * deep-copies the crew, the captain and the hired list from gameDB into session fields. Every
 * hire, fire or swap edits only those copies until ConfirmChanges writes them back, and cancelling
 * hides the GUI without writing them. Screen slots are tied to crew through CrewUIData entries
 * that hold a member ID or -1, and these are rebound from the session lists after every change.
 * Input callbacks change selection, hover or drag state and mark components dirty;
 * UpdateGUIComponent routes each redraw by its TavernGUIType ID, LateUpdate clears the per-frame
 * hover state, and a non -1 IDOnlyForcedCrew narrows every interaction to one member.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
using Smooth.Slinq;

public class TavernGUIManager : GUIManager {

	/// <summary>
	/// Floating crew box that follows the pointer while a drag is active. The drag start fills it
	/// from the source entry, and ResetDragDrop switches it off again.
	/// </summary>
	public GameObject DraggedCrewObject;
	/// <summary>
	/// Shown only during a drag, and only when the dragged member could be dropped on the fire box.
	/// UpdateCrewUIData switches it on or off when it redraws an empty fired slot.
	/// </summary>
	public GameObject FireBoxHighlightObject;
	/// <summary>
	/// Seconds, measured with Time.realtimeSinceStartup, that a die must stay hovered before its
	/// tooltip turns on. For example, with 0.5, a hover that starts at 10.0 shows the tooltip from
	/// 10.5 onward.
	/// </summary>
	public float DiceTooltipDelay;
	/// <summary>
	/// Disabled switches the sail-away button off and makes its click do nothing. Blinking is
	/// passed to the deactivated button so it blinks while not hovered.
	/// </summary>
	public BuildingHighlightType SailAwayHighlight;
	/// <summary>
	/// Number of trait icons a panel shows at once. It is the window size given to
	/// Utils.ClampScrollOffset for both captain and crew trait scrolling.
	/// </summary>
	public int TraitSlots;

	/// <summary>
	/// When set, UpdateCaptain switches the captain panel's object off. The rest of that method
	/// still fills the panel and its tooltips.
	/// </summary>
	public bool CaptainHidden;
	/// <summary>
	/// Chooses where UpdateCaptain places this manager's transform: at GUIPositionShifted when
	/// true, at the origin when false.
	/// </summary>
	public bool CrewShifted;
	/// <summary>
	/// Makes the Harpooner class tab use its blinking state whenever it is neither selected nor
	/// hovered.
	/// </summary>
	public bool HunterTabBlinking;
	public Vector3 GUIPositionShifted;
	/// <summary>
	/// -1 means no restriction. Any other value is a member ID; then only that member can be
	/// dragged, clicked, hired or highlighted. Swaps and fires are refused, and every other
	/// member's box is drawn with the disabled background.
	/// </summary>
	public int IDOnlyForcedCrew;
	/// <summary>
	/// While set, the OK/Cancel buttons ignore clicks and are drawn with the disabled background
	/// and the inactive text colour.
	/// </summary>
	public bool CantClose;

	/// <summary>
	/// Index of the selected class tab, reset to 0 by Init. BindForHireCrew reads the tab at this
	/// index to decide which class fills the for-hire list.
	/// </summary>
	[NonSerialized]
	public int ClassTabSelected;

	/// <summary>
	/// Number of leading captain traits skipped when the captain trait icons and their tooltips are
	/// drawn.
	/// </summary>
	private int captainTraitScrollIndex;
	/// <summary>
	/// Which captain scroll button is highlighted: 0 for back, 1 for forward, -1 for none.
	/// OnHoverNothing clears it.
	/// </summary>
	private int captainTraitScrollHighlight;
	/// <summary>
	/// Separate trait offsets for the for-hire and the hired detail panels. Each is reset to 0 when
	/// a new member is selected on that side.
	/// </summary>
	private int forHireCrewTraitScrollIndex;
	private int hiredCrewTraitScrollIndex;
	/// <summary>
	/// Highlighted crew scroll button, -1 for none. The bool below records which detail panel it
	/// belongs to, because both panels use the same button indices.
	/// </summary>
	private int crewTraitScrollHighlight;
	private bool crewTraitScrollForHireHighlight;

	//tooltip ids
	private int tp_CAPTAIN_00 = "CAPTAIN_00".GetHashCode();
	/// <summary>
	/// Like the field above, each tp_ field caches the hash of its key string once per instance.
	/// GetTooltip and GetFilledTooltip receive that int to fetch the tooltip text.
	/// </summary>
	private int tp_CAPTAIN_01 = "CAPTAIN_01".GetHashCode();
	private int tp_CAPTAIN_02 = "CAPTAIN_02".GetHashCode();
	private int tp_CAPTAIN_03 = "CAPTAIN_03".GetHashCode();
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
	private int tp_CAPTAINSKILLSLOT_01 = "CAPTAINSKILLSLOT_01".GetHashCode();
	private int tp_CLASS_00 = "CLASS_00".GetHashCode();
	private int tp_CLASS_01 = "CLASS_01".GetHashCode();
	private int tp_LAY_01 = "LAY_01".GetHashCode();
	private int tp_LAY_03 = "LAY_03".GetHashCode();
	private int tp_LAY_04 = "LAY_04".GetHashCode();
	private int tp_LAY_05 = "LAY_05".GetHashCode();
	private int tp_LAY_06 = "LAY_06".GetHashCode();
	private int tp_SKILLSLOT_01 = "SKILLSLOT_01".GetHashCode();
	private int tp_CLASSTAB_00 = "CLASSTAB_00".GetHashCode();
	private int tp_TAVERNLAY_00 = "TAVERNLAY_00".GetHashCode();
	private int tp_TAVERNLAY_01 = "TAVERNLAY_01".GetHashCode();
	private int tp_CONFIRMTAVERN_00 = "CONFIRMTAVERN_00".GetHashCode();
	private int tp_CONFIRMTAVERN_01 = "CONFIRMTAVERN_01".GetHashCode();
	private int tp_CONFIRMTAVERN_02 = "CONFIRMTAVERN_02".GetHashCode();
	private int tp_CALENDAR_03 = "CALENDAR_03".GetHashCode();
	private int tp_CALENDAR_01 = "CALENDAR_01".GetHashCode();
	private int tp_SAILAWAY_00 = "SAILAWAY_00".GetHashCode();
	private int tp_OBJECT_01 = "OBJECT_01".GetHashCode();
	private int tp_OBJECT_02 = "OBJECT_02".GetHashCode();
	private int tp_LEVEL_00 = "LEVEL_00".GetHashCode();
	private int tp_MORALE_00 = "MORALE_00".GetHashCode();
	private int tp_MORALE_01 = "MORALE_01".GetHashCode();
	private int tp_MORALE_02 = "MORALE_02".GetHashCode();
	private int tp_MORALE_03 = "MORALE_03".GetHashCode();
	private int tp_MORALE_04 = "MORALE_04".GetHashCode();
	private int tp_MORALE_05 = "MORALE_05".GetHashCode();
	private int tp_MORALE_06 = "MORALE_06".GetHashCode();
	private int tp_MORALE_07 = "MORALE_07".GetHashCode();
	private int tp_MORALE_08 = "MORALE_08".GetHashCode();
	private int tp_MORALE_09 = "MORALE_09".GetHashCode();
	private int tp_MORALE_10 = "MORALE_10".GetHashCode();
	private int tp_MORALE_11 = "MORALE_11".GetHashCode();
	private int tp_MORALE_12 = "MORALE_12".GetHashCode();
	private int tp_MORALE_13 = "MORALE_13".GetHashCode();
	private int tp_MORALE_14 = "MORALE_14".GetHashCode();
	private int tp_MORALE_15 = "MORALE_15".GetHashCode();
	private int tp_MORALE_16 = "MORALE_16".GetHashCode();
	private int tp_MORALE_17 = "MORALE_17".GetHashCode();
	private int tp_MORALE_18 = "MORALE_18".GetHashCode();
	private int tp_MORALE_19 = "MORALE_19".GetHashCode();
	private int tp_MORALE_20 = "MORALE_20".GetHashCode();
	private int tp_MORALE_21 = "MORALE_21".GetHashCode();
	private int tp_MORALE_22 = "MORALE_22".GetHashCode();
	private int tp_MORALE_23 = "MORALE_23".GetHashCode();
	private int tp_MORALE_24 = "MORALE_24".GetHashCode();
	private int tp_MORALE_25 = "MORALE_25".GetHashCode();
	private int tp_MORALE_26 = "MORALE_26".GetHashCode();
	private int tp_MORALE_27 = "MORALE_27".GetHashCode();
	private int tp_MORALE_28 = "MORALE_28".GetHashCode();
	private int tp_MORALE_29 = "MORALE_29".GetHashCode();
	private int tp_MORALE_30 = "MORALE_30".GetHashCode();
	private int tp_MORALE_31 = "MORALE_31".GetHashCode();
	private int tp_MORALE_32 = "MORALE_32".GetHashCode();
	private int tp_MORALE_33 = "MORALE_33".GetHashCode();
	private int tp_MORALE_34 = "MORALE_34".GetHashCode();
	private int tp_MORALE_35 = "MORALE_35".GetHashCode();
	private int tp_MORALE_36 = "MORALE_36".GetHashCode();
	private int tp_MORALE_37 = "MORALE_37".GetHashCode();
	private int tp_MORALE_38 = "MORALE_38".GetHashCode();
	private int tp_MORALE_39 = "MORALE_39".GetHashCode();
	private int tp_PRESTIGECOST_00 = "PRESTIGECOST_00".GetHashCode();
	private int tp_PRESTIGECOST_01 = "PRESTIGECOST_01".GetHashCode();
	private int tp_PRESTIGEUSED_00 = "PRESTIGEUSED_00".GetHashCode();
	private int tp_PRESTIGEUSED_01 = "PRESTIGEUSED_01".GetHashCode();
	private int tp_CREWEMPTYSLOT_00 = "CREWEMPTYSLOT_00".GetHashCode();
	private int tp_CREWEMPTYSLOT_01 = "CREWEMPTYSLOT_01".GetHashCode();
	private int tp_NATIONALITY_00 = "NATIONALITY_00".GetHashCode();
	private int tp_HIREFIRE_00 = "HIREFIRE_00".GetHashCode();
	private int tp_HIREFIRE_01 = "HIREFIRE_01".GetHashCode();
	private int tp_HIREFIRE_02 = "HIREFIRE_02".GetHashCode();
	private int tp_HIREFIRE_03 = "HIREFIRE_03".GetHashCode();
	private int tp_HIREFIRE_04 = "HIREFIRE_04".GetHashCode();
	private int tp_HIREFIRE_05 = "HIREFIRE_05".GetHashCode();
	private int tp_HIREFIRE_06 = "HIREFIRE_06".GetHashCode();
	private int tp_HIREFIRE_07 = "HIREFIRE_07".GetHashCode();
	private int tp_HIREFIRE_08 = "HIREFIRE_08".GetHashCode();
	private int tp_HIREFIRE_09 = "HIREFIRE_09".GetHashCode();
	private int tp_HELP_00 = "HELP_00".GetHashCode();
	private int tp_HELP_01 = "HELP_01".GetHashCode();
	private int tp_CALENDAR_14 = "CALENDAR_14".GetHashCode();
	private int tp_CALENDAR_15 = "CALENDAR_15".GetHashCode();

	/// <summary>
	/// Root objects of the tavern. Start and HideGUI switch them off, and ShowGUI switches them on.
	/// </summary>
	public GameObject[] GUIObjects;
	public GameObject BlinkCalendar;
	public GameObject[] BlinkLevels;
	public GameObject BlinkSailAway;
	public GameObject BlinkCaptain;
	public GameObject[] BlinksForHire;
	public GameObject BlinkYourCrew;
	public GameObject BlinkFiredCrew;
	public GameObject BlinkClassTabs;

	/// <summary>
	/// Bit flags that callers combine with |. ForcePanelsUpdate tests them to decide which crew
	/// lists to rebind and redraw.
	/// </summary>
	public enum TavernGUIPanel {
		ForHire			= 1 << 0,
		Hired			= 1 << 1,
		Fired			= 1 << 2
	}

	/// <summary>
	/// Each value, cast to int, is the ID that tags a group of GUI components. UpdateGUIComponent,
	/// GetGUIComponentsByID, SetComponentsDirty and GetGuiID comparisons all go by these numbers,
	/// so each member's position in the enum sets its ID.
	/// </summary>
	public enum TavernGUIType {
		ConfirmPopup,
		ConfirmCancelButton,
		ClickShield,
		CrewMemberForHire,
		CrewDetailForHire,
		CrewMemberHired,
		CrewDetailHired,
		CrewSlotHired,
		ClassTab,
		CrewSlotFired,
		CaptainPanel,
		CaptainLevelUp,
		PrestigeUsed,
		Calendar,
		SailAwayButton,
		NoUpdateGUI,
		DiceHired,
		DiceForHire,
		FireHireButton,
		HelpButton,
		CaptainDice,
		TraitScroll,
		MainMenuButton
	}
	
	/// <summary>
	/// Holds the AvailableCrew, HiredCrew and FiredCrew lists of CrewUIData. Each entry pairs one
	/// screen component with a member ID, or -1 for an empty slot. Init builds a new instance each
	/// time the tavern opens.
	/// </summary>
	private UIData SessionData;
	/// <summary>
	/// Current selection of the for-hire detail panel. It can also point at a fired slot, because
	/// clicking a fired member selects it here so the Hire button can bring it back.
	/// </summary>
	private CrewUIData ForHireSelectedComponent;
	/// <summary>
	/// Current selection of the hired detail panel. SelectFirstCrew falls back to the first hired
	/// slot, which may be empty.
	/// </summary>
	private CrewUIData HiredSelectedComponent;
	/// <summary>
	/// Entry the drag started from, or null when no drag is active. Many redraw paths test it to
	/// decide highlights and transparency.
	/// </summary>
	private CrewUIData DragSourceComponent;
	/// <summary>
	/// Component under the dragged member that currently accepts the drop, or null. It can be a
	/// crew box, an empty hired slot or a fired slot.
	/// </summary>
	private GUIComponent DraggedOverComponent;
	/// <summary>
	/// Hover state is set by the OnHover callbacks and cleared by LateUpdate every frame, so it
	/// lasts only while hover events keep arriving.
	/// </summary>
	private CrewUIData ForHireHoveredComponent;
	private CrewUIData HiredHoveredComponent;
	private CrewUIData FiredHoveredComponent;
	/// <summary>
	/// Index of the hovered class tab, -1 when none is hovered. LateUpdate resets it.
	/// </summary>
	private int ClassTabHovered;
	/// <summary>
	/// Working copies made by LoadCrewDB. Hires, fires and swaps change only these, and SaveCrewDB
	/// puts them back into gameDB on confirm.
	/// </summary>
	private CaptainDB SessionCaptain;
	private CrewDB SessionCrew;
	/// <summary>
	/// Hired member IDs in slot order. BindHiredCrew copies entry i into hired slot i, so
	/// reordering this list reorders the hired panel.
	/// </summary>
	private List<int> SessionHiredCrew;
	/// <summary>
	/// Hire limit read from the ship when the tavern opens. Slots at or above this index are drawn
	/// inactive and refuse drops.
	/// </summary>
	private int SessionMaxHiredCrew;
	private HarborEventManager harborEventManager;
	private HarborGameManager harborGameManager;
	private GenericPopupManager popupManager;
	private TutorialPopupManager tutorialPopupManager;
	private MainMenuGUIManager MainMenu;
	private StatsManager stats;

	/// <summary>
	/// Set by a hover over the sail-away button and cleared in LateUpdate, so the button looks
	/// active only in frames that receive a hover.
	/// </summary>
	private bool IsSailAwayActive;

	/// <summary>
	/// Button under the pointer this frame. Button redraws compare their own gameObject with it to
	/// pick the highlighted look, and LateUpdate sets it back to null.
	/// </summary>
	private GameObject HighlightObject;
	/// <summary>
	/// float.MaxValue means no die is hovered. Otherwise it holds the real time when the hover
	/// started, which delays the dice tooltip.
	/// </summary>
	private float DiceHighlightTime;
	private TavernGUIType DiceTypeHovered;
	private int DiceHovered;

	/// <summary>
	/// True while the VIP confirmation popup is open. UpdateConfirmPopup shows the popup exactly
	/// when this is set.
	/// </summary>
	private bool confirmPopupOpened;

    /// <summary>
    /// Keeps the tavern hidden until a RefreshTavern event arrives. It also fills the calendar
    /// once, even while the tavern is hidden.
    /// </summary>
    private void Start() {
		foreach (GameObject g in GUIObjects) {
			g.SetActive(false);
		}
		popupManager = FindObjectOfType<GenericPopupManager>();
		tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
		stats = FindObjectOfType<StatsManager>();
		InitCalendar();
	}

    /// <summary>
    /// The harbor managers are looked up here, and Unity runs OnEnable before Start. The handlers
    /// registered here are removed in OnDisable with the same event types, so each enable adds one
    /// registration. RefreshTavern opens the tavern through ShowGUI, while animation and stats
    /// events only redraw three buttons.
    /// </summary>
    private void OnEnable() {
		harborGameManager = FindObjectOfType<HarborGameManager>();
		harborEventManager = FindObjectOfType<HarborEventManager>();
		MainMenu = FindObjectOfType<MainMenuGUIManager>();
		harborEventManager.RegisterTo(ShowGUI, HarborEventType.RefreshTavern);
		harborEventManager.RegisterTo(RefreshSailAway, HarborEventType.AnimationComplete);
		harborEventManager.RegisterTo(RefreshSailAway, HarborEventType.StatsApplied);
	}

	private void OnDisable() {
		harborEventManager.UnregisterTo(RefreshSailAway, HarborEventType.AnimationComplete);
		harborEventManager.UnregisterTo(RefreshSailAway, HarborEventType.StatsApplied);
		harborEventManager.UnregisterTo(ShowGUI, HarborEventType.RefreshTavern);
	}

	/// <summary>
	/// The sail-away, help and menu buttons read harbor state kept outside this screen (the game
	/// state, the popup manager and the main menu), so they are redrawn when that state changes.
	/// </summary>
	private void RefreshSailAway() {
		SetComponentsDirty(TavernGUIType.HelpButton);
		SetComponentsDirty(TavernGUIType.MainMenuButton);
		SetComponentsDirty(TavernGUIType.SailAwayButton);
	}
		
	/// <summary>
	/// The root objects are activated first, then Init rebuilds the session from gameDB and
	/// redraws, and the base ShowGUI runs last. Opening the tavern therefore drops any earlier
	/// session that was never confirmed.
	/// </summary>
	public override void ShowGUI() {
		foreach (GameObject g in GUIObjects) {
			g.SetActive(true);
		}
		Init();
		base.ShowGUI();
	}

	/// <summary>
	/// Looks the ID up in the session copy, so the result reflects hires and fires that are not yet
	/// confirmed.
	/// </summary>
	public CrewMember GetCrewFromSession(int ID) {
		return SessionCrew.GetCrewMemberFromID(ID);
	}
		
	/// <summary>
	/// Routes a redraw by the component's ID. IDs without a case of their own are treated as crew
	/// boxes or slots. If SessionData has no entry for such a component, nothing is drawn.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp) {
		if (comp.ID == (int)TavernGUIType.CaptainPanel) {
			UpdateCaptain(comp);
		} else if (comp.ID == (int)TavernGUIType.Calendar) {
			UpdateCalendar(comp);
		}else if (comp.ID == (int)TavernGUIType.CrewDetailForHire || comp.ID == (int)TavernGUIType.CrewDetailHired) {
			UpdateCrewDetail(comp);
		} else if (comp.ID == (int)TavernGUIType.ClassTab) {
			UpdateClassTab(comp);			
		} else if (comp.ID == (int)TavernGUIType.PrestigeUsed) {
			UpdatePrestigeUsed(comp);
		} else if (comp.ID == (int)TavernGUIType.SailAwayButton) {
			UpdateSailAway(comp);
		} else if (comp.ID == (int)TavernGUIType.ConfirmCancelButton) {
			UpdateConfirmCancel(comp);
		} else if (comp.ID == (int)TavernGUIType.DiceHired || comp.ID == (int)TavernGUIType.DiceForHire) {
			UpdateDice(comp);
		} else if (comp.ID == (int)TavernGUIType.CaptainDice) {
			UpdateCaptainDice(comp);
		} else if (comp.ID == (int)TavernGUIType.FireHireButton) {
			UpdateFireHire(comp);
		} else if (comp.ID == (int)TavernGUIType.HelpButton) {
			UpdateHelp(comp);	
		} else if (comp.ID == (int)TavernGUIType.MainMenuButton) {
			UpdateMenu(comp);
		} else if (comp.ID == (int)TavernGUIType.ConfirmPopup) {
			UpdateConfirmPopup(comp);
		} else if (comp.ID == (int)TavernGUIType.TraitScroll) {
			UpdateTraitScroll(comp);
		} else {
			CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);
			if (ui != null) {
				UpdateCrewUIData(ui);
			}
		}		
	}

	/// <summary>
	/// Starts dragging a for-hire or hired crew box. With a forced member set, only that member may
	/// be dragged, and only from the for-hire side. The source box is marked dirty so it redraws
	/// half transparent, and the floating box is filled from it at full opacity.
	/// </summary>
	public bool OnDragStart(TavernCrewBoxGUIComponent crewGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(crewGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);

		if (IDOnlyForcedCrew != -1) {
			if (ui.CrewMember != IDOnlyForcedCrew || crewGuiComp.GetGuiID() == (int)TavernGUIType.CrewMemberHired) {
				return false;
			}
		}

		DragSourceComponent = ui;
		crewGuiComp.SetDirty(true);
		DraggedCrewObject.SetActive(true);
		TavernCrewBoxGUIComponent comp2 = DraggedCrewObject.GetComponent<TavernCrewBoxGUIComponent>();
		comp2.SetSpriteTransparency(1.0f);
		comp2.Fill(crewGuiComp);
		SetDraggedObject(DraggedCrewObject);
		return true;

	}

	/// <summary>
	/// A fired slot can be dragged only when it holds a member (empty slots carry -1). While a
	/// member is forced, the slot must also hold that member.
	/// </summary>
	public bool CanDrag(TavernFiredSlotGUIComponent firedSlotGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(firedSlotGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);

		bool isIdOnlyForcedPresent = IDOnlyForcedCrew != -1;
		bool blocked = isIdOnlyForcedPresent && IDOnlyForcedCrew != ui.CrewMember;

		return ui.CrewMember != -1 && !blocked;
	}

	/// <summary>
	/// Fired slots are not crew boxes, so the floating box is filled field by field. It uses class
	/// icon 1, the level, and HP as a fraction of max health; for example, 15 of 20 HP gives 0.75.
	/// </summary>
	public bool OnDragStart(TavernFiredSlotGUIComponent firedSlotGuiComp) {
		if (!CanDrag(firedSlotGuiComp)) {
			return false;
		}
		TaggedGUIComponent comp = GetTaggedGUIComponent(firedSlotGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);
		DragSourceComponent = ui;
		firedSlotGuiComp.SetDirty(true);
		DraggedCrewObject.SetActive(true);

		TavernCrewBoxGUIComponent comp2 = DraggedCrewObject.GetComponent<TavernCrewBoxGUIComponent>();
		comp2.SetSpriteTransparency(1.0f);
		CrewMember member = SessionCrew.GetCrewMemberFromID(ui.CrewMember);
		CrewClassDB cl = gameStaticDB.GetClassFromType(member.Class);
		float x = (float)member.HP / (float)Singleton<DBUtils>.Instance.GetMemberMaxHealth(member);
		float m = 1f;
		Sprite sk = cl.Icons[1];
		int lvl = Singleton<DBUtils>.Instance.GetCrewMemberLevel(member);
		comp2.Fill(member.Name, sk, lvl, x, m, lvl, Singleton<TavernGUISingleton>.Instance.CrewBoxBackHighlight, false, false);
		SetDraggedObject(DraggedCrewObject);
		return true;
	}

	/// <summary>
	/// Accepts another crew box as a target only if DBUtils allows trading the two members under
	/// the session captain's prestige and no member is forced. Once a box has been accepted,
	/// further calls over the same box return true without checking again.
	/// </summary>
	public bool OnDragOver(TavernCrewBoxGUIComponent crewGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(crewGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);

		if (crewGuiComp != DraggedOverComponent) {
			CrewMember draggedOver = SessionCrew.GetCrewMemberFromID(ui.CrewMember);
			CrewMember draggedFrom = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);
			if (Singleton<DBUtils>.Instance.CanTradeMembers(draggedOver, draggedFrom, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members) && IDOnlyForcedCrew == -1) {
				DraggedOverComponent = crewGuiComp;
			} else {
				DraggedOverComponent = null;
				return false;
			}
		}		
		return true;
	}

	/// <summary>
	/// An empty hired slot accepts a drop only when all of these hold: the source is a for-hire box
	/// or a fired slot, the slot index is below the hire limit, and the member can be hired. While
	/// a member is forced, the dragged member must be that one. Unlike the crew-box target, this
	/// test runs on every call.
	/// </summary>
	public bool OnDragOver(TavernCrewSlotGUIComponent crewGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(crewGuiComp);
		CrewMember draggedFrom = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);
		if ((DragSourceComponent.GUIComp.ID == (int)TavernGUIType.CrewMemberForHire || DragSourceComponent.GUIComp.ID == (int)TavernGUIType.CrewSlotFired) && comp.index < SessionMaxHiredCrew && Singleton<DBUtils>.Instance.CanBeHired(draggedFrom, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members)) {
			if (IDOnlyForcedCrew == -1 || draggedFrom.ID == IDOnlyForcedCrew) {
				DraggedOverComponent = crewGuiComp;
			} else {
				DraggedOverComponent = null;
				return false;
			}
		} else {
			DraggedOverComponent = null;
			return false;
		}
		return true;
	}

	/// <summary>
	/// The fire box accepts only members that can be fired, that gameDB listed as hired when the
	/// tavern opened, and only while no member is forced. It returns true even when it rejects,
	/// leaving DraggedOverComponent null.
	/// </summary>
	public bool OnDragOver(TavernFiredSlotGUIComponent firedSlotGuiComp) {
		if (firedSlotGuiComp != DraggedOverComponent) {
			CrewMember member = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);
			CrewMember dbMember = gameDB.Crew.GetCrewMemberFromID(DragSourceComponent.CrewMember);
			if (Singleton<DBUtils>.Instance.CanBeFired(member) && dbMember.Ownership == CrewMember.OwnershipType.Hired && IDOnlyForcedCrew == -1) {
				DraggedOverComponent = firedSlotGuiComp;
			} else {
				DraggedOverComponent = null;
			}
		
		}		
		return true;
	}

	/// <summary>
	/// Leaving every drop target clears the accepted target. Highlights then go back to marking all
	/// valid targets.
	/// </summary>
	protected override void OnDragOverNothing() {
		if (DragSourceComponent != null && DraggedOverComponent != null) {
			DraggedOverComponent = null;
		}		
	}

	/// <summary>
	/// Repeats the trade test at drop time rather than relying on DraggedOverComponent, then swaps
	/// and ends the drag. A refused drop leaves the drag state unchanged.
	/// </summary>
	public bool OnDrop(TavernCrewBoxGUIComponent crewGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(crewGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);
		CrewMember draggedOver = SessionCrew.GetCrewMemberFromID(ui.CrewMember);
		CrewMember draggedFrom = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);

		if (Singleton<DBUtils>.Instance.CanTradeMembers(draggedOver, draggedFrom, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members) && IDOnlyForcedCrew == -1) {
			SwapCrew(DragSourceComponent, ui);
			ResetDragDrop();
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Uses the same conditions as the slot drag-over test. The slot's own index is not passed on:
	/// HireCrew appends the member to the end of SessionHiredCrew.
	/// </summary>
	public bool OnDrop(TavernCrewSlotGUIComponent crewGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(crewGuiComp);
		CrewMember member = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);

		if ((DragSourceComponent.GUIComp.ID == (int)TavernGUIType.CrewMemberForHire || DragSourceComponent.GUIComp.ID == (int)TavernGUIType.CrewSlotFired) && comp.index < SessionMaxHiredCrew && Singleton<DBUtils>.Instance.CanBeHired(member, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members)) {
			if (IDOnlyForcedCrew == -1 || member.ID == IDOnlyForcedCrew) {
				HireCrew(DragSourceComponent);
				ResetDragDrop();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A drop on the fire box fires the dragged member when that member can be fired and was hired
	/// when the tavern opened.
	/// </summary>
	public bool OnDrop(TavernFiredSlotGUIComponent firedSlotGuiComp) {
		CrewMember member = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);

		CrewMember dbMember = gameDB.Crew.GetCrewMemberFromID(DragSourceComponent.CrewMember);

		if (Singleton<DBUtils>.Instance.CanBeFired(member) && dbMember.Ownership == CrewMember.OwnershipType.Hired) {
			FireCrew(DragSourceComponent);
			ResetDragDrop();
			return true;
		}
		return false;
	}

	public void OnDragCancelled(TavernCrewBoxGUIComponent crewGuiComp) {
		ResetDragDrop();
	}

	public void OnDragCancelled(TavernFiredSlotGUIComponent firedSlotGuiComp) {		
		ResetDragDrop();
	}

	/// <summary>
	/// The source is marked dirty before it is cleared, so it redraws at full opacity.
	/// DragSourceComponent must be non-null when this runs.
	/// </summary>
	private void ResetDragDrop() {
		DraggedOverComponent = null;
		DragSourceComponent.GUIComp.component.SetDirty(true);
		DragSourceComponent = null;		
		DraggedCrewObject.SetActive(false);

	}

	/// <summary>
	/// Rebinds and redraws the lists named in the mask, marking entries dirty before rebinding. The
	/// hired case also redraws the captain and prestige panels, whose lay and prestige-used figures
	/// depend on who is hired. Every call then resets the for-hire selection through
	/// SelectFirstCrew and redraws the detail views and the fire/hire button.
	/// </summary>
	private void ForcePanelsUpdate(TavernGUIPanel panelMask) {
		int _mask = (int)panelMask;
		if ((_mask & (int)TavernGUIPanel.Fired) > 0) {
			foreach (CrewUIData ui in SessionData.FiredCrew) {
				ui.GUIComp.component.SetDirty(true);
			}
			BindFiredCrew();
		}		
		if ((_mask & (int)TavernGUIPanel.Hired) > 0) {
			foreach (CrewUIData ui in SessionData.HiredCrew) {
				ui.GUIComp.component.SetDirty(true);
			}
			BindHiredCrew();
			TaggedGUIComponent capComp = GetGUIComponentByIDandIndex((int)TavernGUIType.CaptainPanel);
			capComp.component.SetDirty(true);
			TaggedGUIComponent prestComp = GetGUIComponentByIDandIndex((int)TavernGUIType.PrestigeUsed);
			prestComp.component.SetDirty(true);
		}
		if ((_mask & (int)TavernGUIPanel.ForHire) > 0) {
			foreach (CrewUIData ui in SessionData.AvailableCrew) {
				ui.GUIComp.component.SetDirty(true);
			}
			BindForHireCrew();
		}
		SelectFirstCrew();
		SetDetailComponentsDirty();
		SetComponentsDirty(TavernGUIType.FireHireButton);

	}

	/// <summary>
	/// Marks the session member as hired and appends its ID to SessionHiredCrew, so it fills the
	/// first free hired slot on rebind. If gameDB still lists the member as hired, it was fired
	/// earlier in this session, and the EventsPrestige point FireCrew took away is given back. For
	/// example, firing and then re-hiring an original crewman takes EventsPrestige from 3 to 2 and
	/// back to 3.
	/// </summary>
	private void HireCrew(CrewUIData uicrew) {
		CrewMember member = SessionCrew.GetCrewMemberFromID(uicrew.CrewMember);
		CrewMember dbMember = gameDB.Crew.GetCrewMemberFromID(uicrew.CrewMember);
		stats.AddCrewMemberStat(CrewEventStat.CrewEventType.Hired, member);

		if (dbMember.Ownership == CrewMember.OwnershipType.Hired) {
			SessionCaptain.EventsPrestige++;
		} 
		member.Ownership = CrewMember.OwnershipType.Hired;
		SessionHiredCrew.Add(member.ID);
		ForcePanelsUpdate(TavernGUIPanel.ForHire | TavernGUIPanel.Hired | TavernGUIPanel.Fired);
	}

	/// <summary>
	/// Firing an original crew member costs one EventsPrestige point and moves the member to the
	/// fired list. Firing someone hired only in this session returns them to the for-hire pool as
	/// Available, with no prestige change. In both cases the ID leaves SessionHiredCrew, which
	/// moves later members up one slot.
	/// </summary>
	private void FireCrew(CrewUIData uicrew) {
		CrewMember member = SessionCrew.GetCrewMemberFromID(uicrew.CrewMember);
		CrewMember dbMember = gameDB.Crew.GetCrewMemberFromID(uicrew.CrewMember);
		stats.AddCrewMemberStat(CrewEventStat.CrewEventType.Fired, member);
		
		if (dbMember.Ownership == CrewMember.OwnershipType.Hired) {
			SessionCaptain.EventsPrestige--;
			member.Ownership = CrewMember.OwnershipType.Fired;
		} else {
			member.Ownership = CrewMember.OwnershipType.Available;
		}	
		SessionHiredCrew.Remove(member.ID);
		ForcePanelsUpdate(TavernGUIPanel.ForHire | TavernGUIPanel.Hired | TavernGUIPanel.Fired);
	}

	/// <summary>
	/// Handles a drop of one crew box on another. When both members are for hire, nothing happens.
	/// </summary>
	private void SwapCrew(CrewUIData uicrewsrc, CrewUIData uicrewdest) {

		CrewMember srcMember = SessionCrew.GetCrewMemberFromID(uicrewsrc.CrewMember);
		CrewMember dbSrcMember = gameDB.Crew.GetCrewMemberFromID(uicrewsrc.CrewMember);
		CrewMember dstMember = SessionCrew.GetCrewMemberFromID(uicrewdest.CrewMember);
		TavernGUIPanel panelsToUpdate = TavernGUIPanel.ForHire | TavernGUIPanel.Hired | TavernGUIPanel.Fired;

		if (srcMember.Ownership == CrewMember.OwnershipType.Available && dstMember.Ownership == CrewMember.OwnershipType.Available) {
			return;
		}

		// The pair is normalised so that src is always the hired side. The db copy is fetched
		// again for the new src so the Fired/Available decision below checks the right member. The
		// branch below records the hire and the fire.
		if (srcMember.Ownership == CrewMember.OwnershipType.Available || srcMember.Ownership == CrewMember.OwnershipType.Fired) {
			if (dstMember.Ownership == CrewMember.OwnershipType.Hired) {
				CrewMember temp = srcMember;
				srcMember = dstMember;
				dstMember = temp;
				dbSrcMember = gameDB.Crew.GetCrewMemberFromID(srcMember.ID);
			}
		}

		// One side is hired and the other is not: their ownerships swap, and the newcomer takes
		// the same position in SessionHiredCrew. For example, [4, 7, 9] with 7 replaced by 12
		// becomes [4, 12, 9]. The leaving member becomes Fired if gameDB had them hired, otherwise
		// Available.
		if (srcMember.Ownership == CrewMember.OwnershipType.Hired && (dstMember.Ownership == CrewMember.OwnershipType.Available || dstMember.Ownership == CrewMember.OwnershipType.Fired)) {
			stats.AddCrewMemberStat(CrewEventStat.CrewEventType.Fired, srcMember);
			stats.AddCrewMemberStat(CrewEventStat.CrewEventType.Hired, dstMember);
			if (dbSrcMember.Ownership == CrewMember.OwnershipType.Hired) {
				srcMember.Ownership = CrewMember.OwnershipType.Fired;
			} else {
				srcMember.Ownership = CrewMember.OwnershipType.Available;
			}
			dstMember.Ownership = CrewMember.OwnershipType.Hired;
			for (int i = 0; i < SessionHiredCrew.Count; i++) {
				if (SessionHiredCrew[i] == srcMember.ID) {
					SessionHiredCrew[i] = dstMember.ID;
				}
			}
		}
		else if (srcMember.Ownership == CrewMember.OwnershipType.Hired && dstMember.Ownership == CrewMember.OwnershipType.Hired) {

			// Both members are hired: their positions in SessionHiredCrew swap, so swapping 4 and
			// 9 in [4, 7, 9] gives [9, 7, 4]. The drop target becomes the hired selection, and
			// only the hired panel is rebuilt. Both IDs must be in the list, because a missing one
			// would leave its index at -1.
			int indexOfSrc = -1;
			int indexOfDst = -1;
			for (int i = 0; i < SessionHiredCrew.Count; i++) {
				if (SessionHiredCrew[i] == srcMember.ID) {
					indexOfSrc = i;
				}
				if (SessionHiredCrew[i] == dstMember.ID) {
					indexOfDst = i;
				}
			}

			int temp = SessionHiredCrew[indexOfSrc];
			SessionHiredCrew[indexOfSrc] = SessionHiredCrew[indexOfDst];
			SessionHiredCrew[indexOfDst] = temp;			
			HiredSelectedComponent = uicrewdest;
			panelsToUpdate = TavernGUIPanel.Hired;
		}

		// Pairs not handled above, such as a fired member with a for-hire one, change no ownership
		// but still rebuild all three panels.
		ForcePanelsUpdate(panelsToUpdate);
	}

	/// <summary>
	/// Leaving every hover target ends the dice hover and clears any scroll button highlight. Only
	/// the components whose state was actually set get redrawn.
	/// </summary>
	protected override void OnHoverNothing() {
		if (DiceHighlightTime != float.MaxValue) {
			DiceHovered = -1;
			DiceHighlightTime = float.MaxValue;
			SetComponentsDirty(TavernGUIType.DiceForHire);
			SetComponentsDirty(TavernGUIType.DiceHired);
			SetComponentsDirty(TavernGUIType.CaptainDice);
		}
		if (captainTraitScrollHighlight != -1) {
			captainTraitScrollHighlight = -1;
			SetComponentsDirty(TavernGUIType.TraitScroll);
		}
		if (crewTraitScrollHighlight != -1) {
			crewTraitScrollHighlight = -1;
			SetComponentsDirty(TavernGUIType.TraitScroll);
		}
	}

	/// <summary>
	/// DiceHovered follows the pointer on every call. The start time and the hovered die type are
	/// taken only on the first call after a reset, so moving from die to die keeps timing the delay
	/// from the first hover. Returns true only on that first call.
	/// </summary>
	public bool OnHover(TavernDiceGUIComponent diceGuiComp) {
		DiceHovered = diceGuiComp.UIIndex;
		if (DiceHighlightTime == float.MaxValue) {
			DiceTypeHovered = diceGuiComp.GUIType;
			DiceHighlightTime = Time.realtimeSinceStartup;
			SetComponentsDirty(TavernGUIType.DiceForHire);
			SetComponentsDirty(TavernGUIType.DiceHired);
			SetComponentsDirty(TavernGUIType.CaptainDice);
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// Redraws the previously hovered box of the same list so its highlight disappears, then
	/// records the new one. LateUpdate clears these fields again each frame.
	/// </summary>
	public bool OnHover(TavernCrewBoxGUIComponent crewGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(crewGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);
		if (crewGuiComp.GUIType == TavernGUIType.CrewMemberForHire) {
			if (ForHireHoveredComponent != null) {
				ForHireHoveredComponent.GUIComp.component.SetDirty(true);
			}
			ForHireHoveredComponent = ui;
		} else if (crewGuiComp.GUIType == TavernGUIType.CrewMemberHired) {
			if (HiredHoveredComponent != null) {
				HiredHoveredComponent.GUIComp.component.SetDirty(true);
			}
			HiredHoveredComponent = ui;
		}
		
		crewGuiComp.SetDirty(true);
		SetDetailComponentsDirty();
		
		
		return true;
	}

	/// <summary>
	/// Selecting a member on either side resets that side's trait scroll to the start. While a
	/// member is forced, clicks on any other member are refused.
	/// </summary>
	public bool OnClick(TavernCrewBoxGUIComponent crewGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(crewGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);
		CrewMember member = SessionCrew.GetCrewMemberFromID(ui.CrewMember);

		bool isIdOnlyForcedPresent = IDOnlyForcedCrew != -1;
		bool blocked = isIdOnlyForcedPresent && member.ID != IDOnlyForcedCrew;
		if (blocked) {
			return false;
		}

		if (crewGuiComp.GUIType == TavernGUIType.CrewMemberForHire) {
			if (ForHireSelectedComponent != null) {
				ForHireSelectedComponent.GUIComp.component.SetDirty(true);
			}
			ForHireSelectedComponent = ui;
			forHireCrewTraitScrollIndex = 0;
		} else if (crewGuiComp.GUIType == TavernGUIType.CrewMemberHired) {
			HiredSelectedComponent.GUIComp.component.SetDirty(true);
			HiredSelectedComponent = ui;
			hiredCrewTraitScrollIndex = 0;
		}
		crewGuiComp.SetDirty(true);
		SetDetailComponentsDirty();
		SetComponentsDirty(TavernGUIType.FireHireButton);
		SetComponentsDirty(TavernGUIType.TraitScroll);
		return true;
	}		

	/// <summary>
	/// Hovering the tab that is already selected does nothing and returns false.
	/// </summary>
	public bool OnHover(TavernClassTabGUIComponent classTabGuiComp) {
		if (classTabGuiComp.UIIndex != ClassTabSelected) {
			SetComponentsDirty(TavernGUIType.ClassTab);
			ClassTabHovered = classTabGuiComp.UIIndex;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Switching tabs redraws the old and the new tab and rebinds the for-hire list to the new
	/// class. Through ForcePanelsUpdate, this also moves the for-hire selection to the first listed
	/// member.
	/// </summary>
	public bool OnClick(TavernClassTabGUIComponent classTabGuiComp) {
		if (classTabGuiComp.UIIndex != ClassTabSelected) {
			TaggedGUIComponent close = GetGUIComponentByIDandIndex((int)TavernGUIType.ClassTab,ClassTabSelected);
			close.component.SetDirty(true);
			classTabGuiComp.SetDirty(true);
			ClassTabSelected = classTabGuiComp.UIIndex;
			ForcePanelsUpdate(TavernGUIPanel.ForHire);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Empty fired slots give no hover. A filled slot redraws itself and the detail panels.
	/// </summary>
	public bool OnHover(TavernFiredSlotGUIComponent firedSlotGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(firedSlotGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);
		CrewMember member = SessionCrew.GetCrewMemberFromID(ui.CrewMember);
		if (member == null) {
			return false;
		}		
		FiredHoveredComponent = ui;
		
		firedSlotGuiComp.SetDirty(true);
		SetDetailComponentsDirty();
		return true;
	}

	/// <summary>
	/// A fired member is selected into the for-hire side, so the for-hire detail panel and the Hire
	/// button act on it. This is how a fired member is re-hired by button.
	/// </summary>
	public bool OnClick(TavernFiredSlotGUIComponent firedSlotGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(firedSlotGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);
		CrewMember member = SessionCrew.GetCrewMemberFromID(ui.CrewMember);
		if (member == null) {
			return false;
		}

		if (ForHireSelectedComponent != null) {
			ForHireSelectedComponent.GUIComp.component.SetDirty(true);
		}
		ForHireSelectedComponent = ui;
		forHireCrewTraitScrollIndex = 0;
		firedSlotGuiComp.SetDirty(true);
		SetDetailComponentsDirty();
		SetComponentsDirty(TavernGUIType.FireHireButton);
		SetComponentsDirty(TavernGUIType.TraitScroll);
		return true;
	}


	/// <summary>
	/// Button hovers only record the highlighted object and redraw that button type. The return
	/// value tells the caller whether the button can be used.
	/// </summary>
	public bool OnHover(TavernOKCancelButtonGUIComponent buttonGuiComp) {
		HighlightObject = buttonGuiComp.gameObject;
		SetComponentsDirty(TavernGUIType.ConfirmCancelButton);
		return true;
	}

	/// <summary>
	/// Index 0 is the harbor help, usable when CanOpenTutorialPopup holds. Any other index is the
	/// tavern help, usable outside tutorial mode.
	/// </summary>
	public bool OnHover(TavernHelpGUIComponent buttonGuiComp) {
		HighlightObject = buttonGuiComp.gameObject;		
		SetComponentsDirty(TavernGUIType.HelpButton);
        return (buttonGuiComp.UIIndex == 0) ? CanOpenTutorialPopup() : !gameDB.Tutorial;
    }

	/// <summary>
	/// Usable only while the main menu's first object is inactive.
	/// </summary>
	public bool OnHover(TavernPauseMenuGUIComponent buttonGuiComp) {
		HighlightObject = buttonGuiComp.gameObject;		
		SetComponentsDirty(TavernGUIType.MainMenuButton);
		return !MainMenu.GUIObjects[0].activeInHierarchy;
	}

	/// <summary>
	/// Index 0 steps back one trait and any other index steps forward. The step is enabled only
	/// when Utils.ClampScrollOffset leaves the proposed offset unchanged; for example, at offset 0
	/// the back step proposes -1, which passes only if the clamp also returns -1.
	/// </summary>
	private bool IsCaptainScrollEnabled(int scrollIndex) {
		int newIndex = scrollIndex == 0 ? captainTraitScrollIndex - 1 : captainTraitScrollIndex + 1;
		return newIndex == Utils.ClampScrollOffset(newIndex, SessionCaptain.Traits.Count, TraitSlots);
	}

	/// <summary>
	/// Same test for a crew detail panel, using that panel's offset and its selected member's trait
	/// count. With no selection on the chosen side, the step is disabled.
	/// </summary>
	private bool IsCrewScrollEnabled(int scrollIndex, bool forHire) {
		CrewMember crew = null;
		if (forHire && ForHireSelectedComponent != null) {
			crew = SessionCrew.GetCrewMemberFromID(ForHireSelectedComponent.CrewMember);
		} else if (!forHire) {
			crew = SessionCrew.GetCrewMemberFromID(HiredSelectedComponent.CrewMember);
		}
		if (crew == null) {
			return false;
		}
		int currentScrollIndex = forHire ? forHireCrewTraitScrollIndex : hiredCrewTraitScrollIndex;
		int newIndex = scrollIndex == 0 ? currentScrollIndex - 1 : currentScrollIndex + 1;
		return newIndex == Utils.ClampScrollOffset(newIndex, crew.Traits.Count, TraitSlots);
	}

	/// <summary>
	/// Highlights the hovered captain scroll button only when it can move.
	/// </summary>
	public bool OnCaptainTraitScrollHover(TavernTraitScrollGUIComponent buttonGuiComp) {
		if (IsCaptainScrollEnabled(buttonGuiComp.UIIndex)) {
			captainTraitScrollHighlight = buttonGuiComp.UIIndex;
			SetComponentsDirty(TavernGUIType.TraitScroll);
			return true;
		}
		return false;
	}

	public bool OnCrewTraitScrollHover(TavernTraitScrollGUIComponent buttonGuiComp, bool ForHire) {
		if (IsCrewScrollEnabled(buttonGuiComp.UIIndex, ForHire)) {
			crewTraitScrollHighlight = buttonGuiComp.UIIndex;
			crewTraitScrollForHireHighlight = ForHire;
			SetComponentsDirty(TavernGUIType.TraitScroll);
			return true;
		}
        return false;
	}

	/// <summary>
	/// Moves the captain trait window one step and redraws everything, because both the trait icons
	/// and their tooltips read captainTraitScrollIndex.
	/// </summary>
	public bool OnCaptainTraitScrollClick(TavernTraitScrollGUIComponent buttonGuiComp) {
		if (IsCaptainScrollEnabled(buttonGuiComp.UIIndex)) {
			int newIndex = buttonGuiComp.UIIndex == 0 ? captainTraitScrollIndex - 1 : captainTraitScrollIndex + 1;
			int clamped = Utils.ClampScrollOffset(newIndex, SessionCaptain.Traits.Count, TraitSlots);
			if (newIndex == clamped) {
				captainTraitScrollIndex = clamped;
				UpdateAllGUIComponents();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Resolves the member the same way IsCrewScrollEnabled does, stores the new offset for the
	/// chosen side, and redraws everything.
	/// </summary>
	public bool OnCrewTraitScrollClick(TavernTraitScrollGUIComponent buttonGuiComp, bool ForHire) {
		if (IsCrewScrollEnabled(buttonGuiComp.UIIndex, ForHire)) {
			CrewMember crew = null;
            if (ForHire && ForHireSelectedComponent != null) {
				crew = SessionCrew.GetCrewMemberFromID(ForHireSelectedComponent.CrewMember);
			} else if (!ForHire) {
				crew = SessionCrew.GetCrewMemberFromID(HiredSelectedComponent.CrewMember);
			}
			if (crew == null) {
				return false;
			}
			int currentScrollIndex = ForHire ? forHireCrewTraitScrollIndex : hiredCrewTraitScrollIndex;
			int newIndex = buttonGuiComp.UIIndex == 0 ? currentScrollIndex - 1 : currentScrollIndex + 1;
			int clamped = Utils.ClampScrollOffset(newIndex, crew.Traits.Count, TraitSlots);
			if (newIndex == clamped) {
				if (ForHire) {
					forHireCrewTraitScrollIndex = clamped;
				} else {
					hiredCrewTraitScrollIndex = clamped;
				}
				UpdateAllGUIComponents();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Commits the session. Members still marked Fired are handed to the harbor manager and removed
	/// from the session crew. The session crew, captain and hired list then replace the gameDB
	/// ones, and StatsApplied is fired last so listeners read the new data.
	/// </summary>
	public void ConfirmChanges() {
		harborGameManager.lastFiredMembers = SessionCrew.Members.Where(m => m.Ownership == CrewMember.OwnershipType.Fired).ToList();
		SessionCrew.RemoveFiredCrew();
		SaveCrewDB();
		harborEventManager.Fire(HarborEventType.StatsApplied);
	}

	/// <summary>
	/// Switches the root objects off, then runs the base HideGUI.
	/// </summary>
	public override void HideGUI() {
		foreach (GameObject g in GUIObjects) { 
			g.SetActive(false);
		}
		base.HideGUI();
	}

	/// <summary>
	/// Opens the harbor tutorial for index 0 when that is allowed, or the tavern tutorial for other
	/// indices outside tutorial mode. Returns false when no popup opens.
	/// </summary>
	public bool OnClick(TavernHelpGUIComponent buttonGuiComp) {
		if (buttonGuiComp.UIIndex == 0) {
			if (CanOpenTutorialPopup()) {
				tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Harbor, 0);
				SetComponentsDirty(TavernGUIType.HelpButton);
				return true;
			}
		} else if (!gameDB.Tutorial) {
			tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Tavern, 0);
			SetComponentsDirty(TavernGUIType.HelpButton);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Opens the main menu only when it is not already showing.
	/// </summary>
	public bool OnClick(TavernPauseMenuGUIComponent buttonGuiComp) {
		if (!MainMenu.GUIObjects[0].activeInHierarchy) {
			MainMenu.ShowGUI();
			SetComponentsDirty(TavernGUIType.MainMenuButton);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The main Confirm button (index 0) commits at once unless a VIP is among the fired members;
	/// in that case it opens the confirmation popup instead. The popup's Confirm closes the popup,
	/// removes all trivial quests and commits. Cancel with index 1 and no popup open fires
	/// StatsApplied and hides without committing. Every Cancel also removes today's crew stats and
	/// closes the popup. Any click returns true unless CantClose is set.
	/// </summary>
	public bool OnClick(TavernOKCancelButtonGUIComponent buttonGuiComp) {
		if (CantClose) {
			return false;
		}
		if (buttonGuiComp.buttonType == TavernOKCancelButtonGUIComponent.ButtonType.Confirm) {
			if (buttonGuiComp.UIIndex == 0) {
				if (!confirmPopupOpened) {
					if (GetFiredVip() != null) {
						confirmPopupOpened = true;
						SetComponentsDirty(TavernGUIType.ConfirmPopup);
					} else {
						ConfirmChanges();
						HideGUI();
					}
				}
			} else {
				confirmPopupOpened = false;
				Singleton<DBUtils>.Instance.RemoveAllTrivialQuests();
				ConfirmChanges();				
				HideGUI();
			}

		} else if (buttonGuiComp.buttonType == TavernOKCancelButtonGUIComponent.ButtonType.Cancel) {
			if (buttonGuiComp.UIIndex == 1 && !confirmPopupOpened) {
				harborEventManager.Fire(HarborEventType.StatsApplied);
				HideGUI();
			}
			stats.RemoveAllCrewMemberStatsOfToday();
			confirmPopupOpened = false;
			SetComponentsDirty(TavernGUIType.ConfirmPopup);
		}
		return true;
	}

	/// <summary>
	/// The Fire button acts on the hired selection and refuses while a member is forced. The Hire
	/// button acts on the for-hire selection, needs room below the hire limit, and honours the
	/// forced member. After a change, all crew lists and trait scroll buttons are redrawn.
	/// </summary>
	public bool OnClick(TavernFireHireButtonGUIComponent fireGuiComp) {
		if (fireGuiComp.buttonType == TavernFireHireButtonGUIComponent.ButtonType.Fire) {
			if (HiredSelectedComponent != null) {
				CrewMember member = SessionCrew.GetCrewMemberFromID(HiredSelectedComponent.CrewMember);
				if (Singleton<DBUtils>.Instance.CanBeFired(member) && IDOnlyForcedCrew == -1) {
					FireCrew(HiredSelectedComponent);
                    SetComponentsDirty(TavernGUIType.CrewMemberForHire);
                    SetComponentsDirty(TavernGUIType.CrewMemberHired);
                    SetComponentsDirty(TavernGUIType.CrewSlotFired);
                    SetComponentsDirty(TavernGUIType.TraitScroll);
					return true;
				}			
			}
			
		} else {
			if (ForHireSelectedComponent != null) {
				CrewMember member = SessionCrew.GetCrewMemberFromID(ForHireSelectedComponent.CrewMember);
				if (Singleton<DBUtils>.Instance.CanBeHired(member, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members) && SessionHiredCrew.Count < SessionMaxHiredCrew) {
					if (IDOnlyForcedCrew == -1 || member.ID == IDOnlyForcedCrew) {
						HireCrew(ForHireSelectedComponent);
                        SetComponentsDirty(TavernGUIType.CrewMemberForHire);
                        SetComponentsDirty(TavernGUIType.CrewMemberHired);
                        SetComponentsDirty(TavernGUIType.CrewSlotFired);
                        SetComponentsDirty(TavernGUIType.TraitScroll);
                        return true;
					}
				}			
			}
		}
		return false;
	}

	/// <summary>
	/// Returns whether the button can be used, with the same tests its click and redraw apply, so
	/// hover feedback matches what a click would do.
	/// </summary>
	public bool OnHover(TavernFireHireButtonGUIComponent fireGuiComp) {
		this.HighlightObject = fireGuiComp.gameObject;
		SetComponentsDirty(TavernGUIType.FireHireButton);
		if (fireGuiComp.buttonType == TavernFireHireButtonGUIComponent.ButtonType.Fire) {
			if (HiredSelectedComponent == null) {
				return false;
			}
			CrewMember member = SessionCrew.GetCrewMemberFromID(HiredSelectedComponent.CrewMember);
			if (!Singleton<DBUtils>.Instance.CanBeFired(member) || IDOnlyForcedCrew != -1) {
				return false;
			}			
		} else {
			if (ForHireSelectedComponent == null) {
				return false;
			}
			CrewMember member = SessionCrew.GetCrewMemberFromID(ForHireSelectedComponent.CrewMember);
			if (!Singleton<DBUtils>.Instance.CanBeHired(member, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members) || SessionHiredCrew.Count == SessionMaxHiredCrew || (IDOnlyForcedCrew != -1 && member.ID != IDOnlyForcedCrew)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Raises by one the captain's working skill that matches the clicked class. Any other class
	/// changes nothing, but the panel is still redrawn.
	/// </summary>
	public bool OnClick(TavernCaptainLevelUpGUIComponent firedSlotGuiComp) {
		switch (firedSlotGuiComp.Class) {
		case CrewClassDB.ClassType.Harpooner:
			SessionCaptain.Hunting++;
			break;
		case CrewClassDB.ClassType.Sailor:
			SessionCaptain.Sailing++;
			break;
		case CrewClassDB.ClassType.Scientist:
			SessionCaptain.Science++;
			break;
		case CrewClassDB.ClassType.Craftsman:
			SessionCaptain.Crafting++;
			break;
		}
		TaggedGUIComponent comp = GetGUIComponentByIDandIndex((int)TavernGUIType.CaptainPanel);
		TavernCaptainGUIComponent component = (TavernCaptainGUIComponent)comp.component;
		component.SetDirty(true);
		return true;
	}

	/// <summary>
	/// Marks the button active only while the harbor is not in the GUIOpened state. LateUpdate
	/// clears the mark each frame.
	/// </summary>
	public bool OnHover(HarborSailAwayGUIComponent guiComp) {
		if (harborGameManager.gameState != HarborGameManager.HarborGameState.GUIOpened) {
			IsSailAwayActive = true;
			SetComponentsDirty(TavernGUIType.SailAwayButton);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Leaving port sets the current city to NoCity before switching to the navigation level.
	/// </summary>
	public bool OnClick(HarborSailAwayGUIComponent guiComp) {
		if (harborGameManager.gameState != HarborGameManager.HarborGameState.GUIOpened && SailAwayHighlight != BuildingHighlightType.Disabled) {
			gameDB.CurrentCity = CityDB.CityID.NoCity;
			Singleton<LevelManager>.Instance.SwitchLevel(LevelManager.LevelType.Navigation);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Double-clicking a filled fired slot re-hires that member at once, provided there is room,
	/// hiring is allowed and no member is forced.
	/// </summary>
	public bool OnDoubleClick(TavernFiredSlotGUIComponent firedSlotGuiComp) {
		TaggedGUIComponent comp = GetTaggedGUIComponent(firedSlotGuiComp);
		CrewUIData ui = SessionData.GetCrewUIDataFromGUIComponent(comp);
		if (ui.CrewMember == -1) {
			return false;
		}
		CrewMember member = SessionCrew.GetCrewMemberFromID(ui.CrewMember);
		if (SessionHiredCrew.Count < SessionMaxHiredCrew && Singleton<DBUtils>.Instance.CanBeHired(member, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members) && IDOnlyForcedCrew == -1) { 
			HireCrew(ui);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Decides the selected look of a crew entry. While a member is forced, no other entry counts
	/// as selected. During a drag, every entry the dragged member could trade with is highlighted
	/// until a target is accepted; after that, only the accepted target is.
	/// </summary>
	private bool IsCrewSelected(CrewUIData ui) {
		if (IDOnlyForcedCrew != -1 && ui.CrewMember != IDOnlyForcedCrew) {
			return false;
		}
		if (ForHireSelectedComponent != null && ForHireSelectedComponent.GUIComp.component == ui.GUIComp.component) {
			return true;
		}
		if (HiredSelectedComponent.GUIComp.component == ui.GUIComp.component) {
			return true;
		}
		if (DragSourceComponent != null) {
			CrewMember draggedFrom = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);
			if (DraggedOverComponent == null || DraggedOverComponent == ui.GUIComp.component) {
				CrewMember draggedOver = SessionCrew.GetCrewMemberFromID(ui.CrewMember);
				return Singleton<DBUtils>.Instance.CanTradeMembers(draggedFrom, draggedOver, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members) && IDOnlyForcedCrew == -1;
			}
		}
		return false;
	}

	/// <summary>
	/// Hover highlight for the for-hire and hired lists. Fired slots are not covered here.
	/// </summary>
	private bool IsCrewHighlight(CrewUIData ui) {
		if (IDOnlyForcedCrew != -1 && ui.CrewMember != IDOnlyForcedCrew) {
			return false;
		}
		if (ForHireHoveredComponent != null && ForHireHoveredComponent.GUIComp.component == ui.GUIComp.component) {
			return true;
		}
		if (HiredHoveredComponent != null && HiredHoveredComponent.GUIComp.component == ui.GUIComp.component) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Slots below the hire limit get tooltip key 00, and locked slots get key 01.
	/// </summary>
	private void UpdateCrewSlotTooltip(TavernCrewSlotGUIComponent guiComp, bool active) {
		string tooltip = active ? GetTooltip(tp_CREWEMPTYSLOT_00) : GetTooltip(tp_CREWEMPTYSLOT_01);
		guiComp.UITextCaption.GetComponent<TooltipComponent>().TooltipText = tooltip;
	}

	/// <summary>
	/// Redraws one crew entry. An empty entry shows the hired-slot placeholder at the same index or
	/// clears the fired slot. A filled entry fills its box or fired slot and hides the placeholder.
	/// </summary>
	private void UpdateCrewUIData(CrewUIData ui) {

		CrewMember member = SessionCrew.GetCrewMemberFromID(ui.CrewMember);

		if (member == null) {
			// For an empty hired entry, the placeholder slot is switched on and marked active when
			// its index is below SessionMaxHiredCrew. It is highlighted during a drag when the
			// dragged member could be hired there and no other target has been accepted.
			if (ui.GUIComp.ID == (int)TavernGUIType.CrewMemberHired) {
				TavernCrewSlotGUIComponent crewSlot = (TavernCrewSlotGUIComponent)GetGUIComponentByIDandIndex((int)TavernGUIType.CrewSlotHired, ui.GUIComp.index).component;
				crewSlot.gameObject.SetActive(true);
				bool isHighlight = false;
				if (DragSourceComponent != null) {
					CrewMember draggedFrom = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);
					if ((DraggedOverComponent == null || DraggedOverComponent == crewSlot) && Singleton<DBUtils>.Instance.CanBeHired(draggedFrom, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members) && (IDOnlyForcedCrew == -1 || draggedFrom.ID == IDOnlyForcedCrew)) {
						isHighlight = true;
					}
				}
				crewSlot.SetSlotActive(ui.GUIComp.index < SessionMaxHiredCrew, isHighlight);
				UpdateCrewSlotTooltip(crewSlot, ui.GUIComp.index < SessionMaxHiredCrew);
			}
			// Empty fired slots drive the shared fire-box highlight. During a drag it shows when
			// the accepted target is none or a fired slot, and the dragged member can be fired and
			// was hired when the tavern opened.
			if (ui.GUIComp.ID == (int)TavernGUIType.CrewSlotFired) {
				TavernFiredSlotGUIComponent cui = (TavernFiredSlotGUIComponent)ui.GUIComp.component;
				if (DragSourceComponent != null) {
					CrewMember member2 = SessionCrew.GetCrewMemberFromID(DragSourceComponent.CrewMember);
					CrewMember dbMember = gameDB.Crew.GetCrewMemberFromID(DragSourceComponent.CrewMember);
					FireBoxHighlightObject.SetActive((DraggedOverComponent == null || DraggedOverComponent.GetGuiID() == (int)TavernGUIType.CrewSlotFired) && Singleton<DBUtils>.Instance.CanBeFired(member2) && dbMember.Ownership == CrewMember.OwnershipType.Hired);
				} else {
					FireBoxHighlightObject.SetActive(false);
				}
				cui.Clear();
			} else {
				// Any other empty entry, including a hired box whose placeholder was just shown,
				// has its box hidden.
				ui.GUIComp.component.gameObject.SetActive(false);
			}

		} else {
			CrewClassDB c = gameStaticDB.GetClassFromType(member.Class);
			// HP bar fraction; for example, 15 HP of 20 max gives 0.75. The float cast on the
			// divisor keeps this a fractional division.
			float x = member.HP/(float)Singleton<DBUtils>.Instance.GetMemberMaxHealth(member);
			float m = 1.0f;
			Sprite sh, bg;
			// The drag source never looks highlighted, whatever its selection or hover state.
			bool isHighlight = ui != DragSourceComponent && (IsCrewSelected(ui) || IsCrewHighlight(ui));
			// isAds marks the forced member's for-hire box when it is not already highlighted.
			// blocked covers every other member while one is forced, and it selects the disabled
			// background.
			bool isAds = IDOnlyForcedCrew != -1 && member.ID == IDOnlyForcedCrew && ui.GUIComp.ID == (int)TavernGUIType.CrewMemberForHire && !isHighlight;
			bool blocked = IDOnlyForcedCrew != -1 && IDOnlyForcedCrew != member.ID;

			if (blocked) {
				bg = Singleton<TavernGUISingleton>.Instance.CrewBoxBackDisabled;
			} else {
				bg = isHighlight ? Singleton<TavernGUISingleton>.Instance.CrewBoxBackHighlight : Singleton<TavernGUISingleton>.Instance.CrewBoxBackIdle;
			}

			// Members without an active branch show their class icon (index 0 when highlighted, 1
			// otherwise). Others show their branch icon from the selected or unselected set.
			if (member.ActiveBranch == SkillsDB.SkillType.NoSkill) {
				sh = isHighlight ? c.Icons[0] : c.Icons[1];
			} else {
				sh = isHighlight ? Singleton<SkillsGUISingleton>.Instance.SmallSelectedBranchIcons[(int)member.ActiveBranch] : Singleton<SkillsGUISingleton>.Instance.SmallUnselectedBranchIcons[(int)member.ActiveBranch];
			}	
			
			if (ui.GUIComp.ID == (int)TavernGUIType.CrewSlotFired) {
				// A hovered fired slot that is neither selected nor being dragged keeps the plain
				// icon.
				if (FiredHoveredComponent == ui && !IsCrewSelected(ui) && ui != DragSourceComponent) {
					sh = member.ActiveBranch == SkillsDB.SkillType.NoSkill ? c.Icons[1] : Singleton<SkillsGUISingleton>.Instance.SmallUnselectedBranchIcons[(int)member.ActiveBranch];
				}
				TavernFiredSlotGUIComponent comp = (TavernFiredSlotGUIComponent)ui.GUIComp.component;
				comp.Fill(sh, Singleton<DBUtils>.Instance.GetCrewMemberLevel(member));
				// int.MaxValue takes the place of the morale argument here, as it does for every
				// box outside the hired list.
				comp.ChangeTooltip(member.Name, member.Class, member.Nationality, Singleton<DBUtils>.Instance.GetCrewMemberLevel(member), Mathf.RoundToInt(member.HP), Singleton<DBUtils>.Instance.GetMemberMaxHealth(member), int.MaxValue);
			} else {
				TavernCrewBoxGUIComponent comp = (TavernCrewBoxGUIComponent)ui.GUIComp.component;
				// The drag source is drawn half transparent while its copy follows the pointer.
				if (ui == DragSourceComponent) {
					comp.SetSpriteTransparency(0.5f);
				} else {
					comp.SetSpriteTransparency(1.0f);
				}
				int lvl = Singleton<DBUtils>.Instance.GetCrewMemberLevel(member);
				comp.Fill(member.Name, sh, lvl, x, m, lvl, bg, blocked, isAds);
				int morale = ui.GUIComp.ID == (int)TavernGUIType.CrewMemberHired ? Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetMemberMorale(member)) : int.MaxValue;
				comp.ChangeTooltip(member.Name, member.Class, member.Nationality, Singleton<DBUtils>.Instance.GetCrewMemberLevel(member), Mathf.RoundToInt(member.HP), Singleton<DBUtils>.Instance.GetMemberMaxHealth(member), morale);
				if (!ui.GUIComp.component.gameObject.activeInHierarchy) {
					ui.GUIComp.component.gameObject.SetActive(true);
				}
				// A filled hired box hides the empty-slot placeholder that shares its index.
				if (ui.GUIComp.ID == (int)TavernGUIType.CrewMemberHired) {
					TavernCrewSlotGUIComponent crewSlot = (TavernCrewSlotGUIComponent)GetGUIComponentByIDandIndex((int)TavernGUIType.CrewSlotHired, ui.GUIComp.index).component;
					crewSlot.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Portrait tooltip lines: name, age, level, and rounded current/max HP.
	/// </summary>
	private void UpdateCaptainPortraitTooltip(TavernCaptainGUIComponent guiComp) {
		string tooltip = string.Empty;
		tooltip += GetFilledTooltip(tp_CAPTAIN_00, new string[] { SessionCaptain.Name });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_CAPTAIN_01, new string[] { Singleton<DBUtils>.Instance.GetCaptainAge().ToString() });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_CAPTAIN_02, new string[] { Singleton<DBUtils>.Instance.GetCaptainLevel(SessionCaptain).ToString() });
		tooltip += "\n";
		int curHp = Mathf.RoundToInt(SessionCaptain.HP);
		int maxHp = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetCaptainMaxHealth(SessionCaptain));
		tooltip += GetFilledTooltip(tp_CAPTAIN_03, new string[] { curHp.ToString(), maxHp.ToString() });
		guiComp.UISpritePortrait.GetComponent<TooltipComponent>().TooltipText = tooltip;
	}

	/// <summary>
	/// Builds the captain's HP breakdown: current/max HP, a separator, base HP for the level, then
	/// each bonus that applies. Healthy and Sickly are exclusive here, with Healthy checked first,
	/// and both are scaled by level; for example, a parameter of 3 at level 4 shows +12.
	/// </summary>
	private void UpdateCaptainHPTooltip(TavernCaptainGUIComponent guiComp) {
		int lvl = Singleton<DBUtils>.Instance.GetCaptainLevel(SessionCaptain);
		int baseHp = gameStaticDB.CaptainInfo.GetHPMaxFromLevel(lvl);
		
		string tooltip = string.Empty;
		
		int curHp = Mathf.RoundToInt(SessionCaptain.HP);
		int maxHp = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetCaptainMaxHealth(SessionCaptain));
		tooltip += GetFilledTooltip(tp_HP_12, new string[] { curHp.ToString(), maxHp.ToString() });
		tooltip += "\n";
		tooltip += "----\n";
		tooltip += GetFilledTooltip(tp_HP_00, new string[] { baseHp.ToString() });
		tooltip += "\n";
		
		// The Clean Bill of Health bonus scales with level; for example, a bonus of 2 at level 5
		// shows +10.
		if (SessionCaptain.ActiveSkills.Count(s => s.Skill == SkillsDB.SkillLevelType.CleanBillOfHealth) > 0) {
			int cleanBillOfHealthHealthBonus = gameStaticDB.Skills.CleanBillOfHealthHealthBonus * Singleton<DBUtils>.Instance.GetCaptainLevel(SessionCaptain);
			tooltip += GetFilledTooltip(tp_HP_01, new string[] { Utils.GetSignedNumber(cleanBillOfHealthHealthBonus) });
			tooltip += "\n";
		}
		if (SessionCaptain.Traits.Count(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Healthy) > 0) {
			int healthBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Healthy, true) * lvl;
			tooltip += GetFilledTooltip(tp_HP_02, new string[] { Utils.GetSignedNumber(healthBonus) });
			tooltip += "\n";
		} else if (SessionCaptain.Traits.Count(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Sickly) > 0) {
			int healthAdjust = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sickly, true) * lvl;
			tooltip += GetFilledTooltip(tp_HP_03, new string[] { Utils.GetSignedNumber(healthAdjust) });
			tooltip += "\n";
		}
		
		bool hasDieHard = SessionCaptain.ActiveSkills.Count(s => s.Skill == SkillsDB.SkillLevelType.DieHard) > 0;
		int dieHardBonus = 0;
		// Each state that has an HP tooltip key adds one line, and states without one are skipped.
		// Within a state, the last MaxHP effect wins and decides whether a % sign is added. A
		// DieHardBonus from any state is kept, with later values replacing earlier ones.
		foreach (var state in SessionCaptain.States) {
			bool percentage = true;
			var stateEffects = gameStaticDB.States.GetEffectsFromState(state.State);
			int tp = 0;
			switch (state.State) {
			case CrewStateSpecsDB.CrewStateType.Dehydration:
				tp = tp_HP_04;
				break;
			case CrewStateSpecsDB.CrewStateType.Starvation:
				tp = tp_HP_05;
				break;
			case CrewStateSpecsDB.CrewStateType.Malaria:
				tp = tp_HP_06;
				break;
			case CrewStateSpecsDB.CrewStateType.Dysentery:
				tp = tp_HP_07;
				break;
			case CrewStateSpecsDB.CrewStateType.Syphilis:
				tp = tp_HP_08;
				break;
			case CrewStateSpecsDB.CrewStateType.Scurvy:
				tp = tp_HP_09;
				break;
			case CrewStateSpecsDB.CrewStateType.Typhus:
				tp = tp_HP_10;
				break;
			}

			if (tp == 0)
				continue;

			int hpBonus = int.MaxValue;
			foreach (var effect in stateEffects) {
				switch (effect.Type) {
				case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerc:
					hpBonus = (int)effect.Parameters[0];
					percentage = true;
					break;
				case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerDay:
					hpBonus = (int)effect.Parameters[0];
					percentage = false;
					break;
				case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
					dieHardBonus = (int)effect.Parameters[0];
					break;
				}
			}
			
			if (hpBonus != int.MaxValue) {
				if (percentage) {
					tooltip += GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(hpBonus) + "%" });
				} else {
					tooltip += GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(hpBonus) });
				}
				tooltip += "\n";
			}
		}
		
		// The Die Hard line appears only when the skill is active and some state supplied a
		// non-zero bonus.
		if (hasDieHard && dieHardBonus != 0) {
			tooltip += GetFilledTooltip(tp_HP_11, new string[] { Utils.GetSignedNumber(dieHardBonus) + "%" });
		}
		
		// Trim drops the trailing newline left by the last appended line.
		guiComp.UICompHealthBar.GetComponent<TooltipComponent>().TooltipText = tooltip.Trim();
	}

	/// <summary>
	/// Prestige breakdown: the level line, then the signed hunting, legendary, events and quests
	/// parts.
	/// </summary>
	private void UpdateCaptainPrestigeTooltip(TavernCaptainGUIComponent guiComp) {
		string tooltip = string.Empty;
		tooltip += GetFilledTooltip(tp_PRESTIGE_00, new string[] { Singleton<DBUtils>.Instance.GetCaptainLevel(SessionCaptain).ToString() });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_PRESTIGE_01, new string[] { Utils.GetSignedNumber(SessionCaptain.HuntingPrestige) });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_PRESTIGE_02, new string[] { Utils.GetSignedNumber(SessionCaptain.LegendaryKilledPrestige) });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_PRESTIGE_03, new string[] { Utils.GetSignedNumber(SessionCaptain.EventsPrestige) });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_PRESTIGE_04, new string[] { Utils.GetSignedNumber(SessionCaptain.QuestsPrestige) });
		guiComp.UITextPrestige.GetComponent<TooltipComponent>().TooltipText = tooltip.Trim();
	}

	/// <summary>
	/// Both lines come from the same figure; for example, crewLay 37.6 shows 38% and 62%.
	/// </summary>
	private void UpdateCaptainLayTooltip(TavernCaptainGUIComponent guiComp, float crewLay) {
		string tooltip = string.Empty;
		tooltip += GetFilledTooltip(tp_CAPTAINLAY_00, new string[] { Mathf.RoundToInt(crewLay).ToString() + "%"});
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_CAPTAINLAY_01, new string[] { Mathf.RoundToInt(100f - crewLay).ToString() + "%" });
		guiComp.UITextLay.GetComponent<TooltipComponent>().TooltipText = tooltip.Trim();
	}

	/// <summary>
	/// Panels without an object sprite are skipped. With no owned object, the tooltip is set empty.
	/// </summary>
	private void UpdateCaptainObjectTooltip(TavernCaptainGUIComponent guiComp) {
		if (guiComp.UISpriteObject == null) {
			return;
		}
		StringBuilder tooltip = new StringBuilder(50);
		if (gameDB.Captain.OwnedObject != ObjectsDB.ObjectType.NoObject) {
			ObjectSpec obj = gameStaticDB.Objects.Specs.First(s => s.ObjectType == SessionCaptain.OwnedObject);
			tooltip.Append(GetFilledTooltip(tp_OBJECT_01, new string[] { obj.Name.ToBold() }));
			tooltip.Append("\n---\n");
			tooltip.Append(GetFilledTooltip(tp_OBJECT_02, new string[] { obj.Description }));
		}
		guiComp.UISpriteObject.GetComponent<TooltipComponent>().TooltipText = tooltip.TrimEnd().ToString();
	}

	/// <summary>
	/// Writes a tooltip to the sprite of each captain state in turn, looking up each state's
	/// description in the static state table. The sprite list must be at least as long as the state
	/// list.
	/// </summary>
	private void UpdateCaptainStateTooltip(TavernCaptainGUIComponent guiComp) {
		string tooltip = string.Empty;
		for (int i = 0; i < SessionCaptain.States.Count; i++) {
			tooltip += GetFilledTooltip(tp_STATE_00, new string[] { SessionCaptain.States[i].State.ToString().ToBold() });
			tooltip += "\n";
			tooltip += "----\n";
			State s = gameStaticDB.States.States.Where(s1 => s1.Type == SessionCaptain.States[i].State).First();			
			tooltip += GetFilledTooltip(tp_STATE_01, new string[] { s.Description });
			guiComp.UISpritesState[i].GetComponent<TooltipComponent>().TooltipText = tooltip;
		}

	}

	/// <summary>
	/// Tooltips follow the scrolled trait window: sprite i describes the trait at
	/// captainTraitScrollIndex + i, and sprites past the last trait are cleared.
	/// </summary>
	private void UpdateCaptainTraitTooltip(TavernCaptainGUIComponent guiComp) {
		var traits = SessionCaptain.Traits.Where(t => SessionCaptain.Traits.IndexOf(t) >= captainTraitScrollIndex).ToList();
		for (int i = 0; i < guiComp.UISpritesTrait.Count; i++) {
			if (i < traits.Count) {
				StringBuilder tooltip = new StringBuilder(50);
				// The trait name comes from ParamSpecs and the description from ParametersCaptain;
				// the crew version reads Parameters instead.
				TraitParamSpec trait = gameStaticDB.Traits.ParamSpecs.First(t => t.Type == traits[i].Trait);
				tooltip.Append(GetFilledTooltip(tp_TRAIT_00, new string[] { trait.Name.ToBold() }));
				tooltip.Append("\n----\n");
				TraitParam traitDesc = gameStaticDB.Traits.ParametersCaptain.Where(t => t.Type == traits[i].Trait).First();
				tooltip.Append(GetFilledTooltip(tp_TRAIT_01, new string[] { traitDesc.Description }));
				guiComp.UISpritesTrait[i].GetComponent<TooltipComponent>().TooltipText = tooltip.ToString();
			} else {
				guiComp.UISpritesTrait[i].GetComponent<TooltipComponent>().TooltipText = string.Empty;
			}
		}
	}

	/// <summary>
	/// Builds the breakdown for one captain working skill. Smart, Dull, Diligent and Lazy count
	/// only when the trait's first parameter equals this skill's enum value, so each of these
	/// traits affects one chosen skill.
	/// </summary>
	private string GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType workingSkill) {
		int skV = SessionCaptain.GetWorkingSkill(workingSkill);
		StringBuilder tooltip = new StringBuilder(200);
		tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_00, new string[] { skV.ToString() }));
		
		int aj = 0;
		
		AssignedTrait trait1 = SessionCaptain.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart);
		if (trait1 != null && trait1.Parameters.Count > 0 && trait1.Parameters[0] == (int)workingSkill) {
			int adj = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Smart, true);
			aj += adj;
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_01, new string[] { Utils.GetSignedNumber(adj) }));
		}
		AssignedTrait trait2 = SessionCaptain.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Dull);
		if (trait2 != null && trait2.Parameters.Count > 0 && trait2.Parameters[0] == (int)workingSkill) {
			int adj = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Dull, true);
			aj += adj;
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_02, new string[] { Utils.GetSignedNumber(adj) }));
		}
		AssignedTrait trait3 = SessionCaptain.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent);
		if (trait3 != null && trait3.Parameters.Count > 0 && trait3.Parameters[0] == (int)workingSkill) {
			int adj = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Diligent, true);
			aj += adj;
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_03, new string[] { Utils.GetSignedNumber(adj) }));
		}
		AssignedTrait trait4 = SessionCaptain.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Lazy);
		if (trait4 != null && trait4.Parameters.Count > 0 && trait4.Parameters[0] == (int)workingSkill) {
			int adj = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Lazy, true);
			aj += adj;
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_04, new string[] { Utils.GetSignedNumber(adj) }));
		}
		
		bool hasDieHard = SessionCaptain.ActiveSkills.Where(s => s.Skill == SkillsDB.SkillLevelType.DieHard).Count() > 0;
		int dieHardBonus = 0;
		// State effects: an all-skills bonus applies to every skill, while the random ones apply
		// only when the state lists this skill in SkillsInvolved. As with HP, the last matching
		// effect of a state wins, and DieHardBonus keeps the last value seen.
		foreach (var state in SessionCaptain.States) {
			var stateEffects = gameStaticDB.States.GetEffectsFromState(state.State);
			int tp = 0;
			switch (state.State) {
			case CrewStateSpecsDB.CrewStateType.Dehydration:
				tp = tp_WORKINGSKILL_05;
				break;
			case CrewStateSpecsDB.CrewStateType.Starvation:
				tp = tp_WORKINGSKILL_06;
				break;
			case CrewStateSpecsDB.CrewStateType.Malaria:
				tp = tp_WORKINGSKILL_07;
				break;
			case CrewStateSpecsDB.CrewStateType.Dysentery:
				tp = tp_WORKINGSKILL_08;
				break;
			case CrewStateSpecsDB.CrewStateType.Syphilis:
				tp = tp_WORKINGSKILL_09;
				break;
			case CrewStateSpecsDB.CrewStateType.Scurvy:
				tp = tp_WORKINGSKILL_10;
				break;
			case CrewStateSpecsDB.CrewStateType.Typhus:
				tp = tp_WORKINGSKILL_11;
				break;
			case CrewStateSpecsDB.CrewStateType.Maimed:
				tp = tp_WORKINGSKILL_18;
				break;
			}
			
			
			int wsk = int.MaxValue;
			foreach (var effect in stateEffects) {
				switch (effect.Type) {
				case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
					dieHardBonus = (int)effect.Parameters[0];
					break;
				case CrewStateSpecsDB.CrewStateEffect.RandomWorkingSkillBonus:
					if (state.SkillsInvolved.Contains(workingSkill)) {
						wsk = (int)effect.Parameters[0];
					}
					break;
				case CrewStateSpecsDB.CrewStateEffect.RandomWorkingSkillBonusPerDay:
					int c = state.SkillsInvolved.Where(sk => sk == workingSkill).Count();
					if (c != 0) {
						wsk = (int)effect.Parameters[0];
					}
					break;
				case CrewStateSpecsDB.CrewStateEffect.AllWorkingSkillsBonus:
					wsk = (int)effect.Parameters[0];
					break;
				}
				
				
			}
			if (wsk != int.MaxValue) {
				tooltip.AppendLine(GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(wsk) }));
			}
		}
		
		if (hasDieHard && dieHardBonus != 0) {
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_12, new string[] { Utils.GetSignedNumber(dieHardBonus) + "%" }));
		}
		// Each owned-object check adds a fixed bonus line for one particular skill. Only the
		// object the captain holds can match.
		if (SessionCaptain.OwnedObject == ObjectsDB.ObjectType.CookCompass && workingSkill == CrewClassDB.WorkingSkillType.Sailing) {
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_13, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.SailingCookCompassBonus) }));
		}
		if (SessionCaptain.OwnedObject == ObjectsDB.ObjectType.BassCompendium && workingSkill == CrewClassDB.WorkingSkillType.Science) {
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_14, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.ScienceBassCompendiumBonus) }));
		}
		if (SessionCaptain.OwnedObject == ObjectsDB.ObjectType.RachelBlueprint && workingSkill == CrewClassDB.WorkingSkillType.Crafting) {
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_15, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.CraftingRachelBlueprintBonus) }));
		}
		if (SessionCaptain.OwnedObject == ObjectsDB.ObjectType.RachelCookbook && workingSkill == CrewClassDB.WorkingSkillType.Crafting) {
			tooltip.AppendLine(GetFilledTooltip(tp_WORKINGSKILL_16, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.CraftingRachelCookbookBonus) }));
		}
		if (SessionCaptain.OwnedObject == ObjectsDB.ObjectType.GardinerSpyglass && workingSkill == CrewClassDB.WorkingSkillType.Sailing) {
			tooltip.Append(GetFilledTooltip(tp_WORKINGSKILL_17, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.SailingGardinerSpyglassBonus) }));
		}
		
		// TrimEnd removes the newline that AppendLine left after the last line.
		return tooltip.TrimEnd().ToString();
	}

	/// <summary>
	/// Each working skill text gets its own breakdown from GetWorkingSkillTooltip.
	/// </summary>
	private void UpdateCaptainWorkingSkillTooltip(TavernCaptainGUIComponent guiComp) {
		guiComp.UITextHunting.GetComponent<TooltipComponent>().TooltipText = 
			GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType.Hunting);
		
		guiComp.UITextSailing.GetComponent<TooltipComponent>().TooltipText = 
			GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType.Sailing);
		
		guiComp.UITextScience.GetComponent<TooltipComponent>().TooltipText = 
			GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType.Science);
		
		guiComp.UITextCrafting.GetComponent<TooltipComponent>().TooltipText = 
			GetWorkingSkillTooltip(CrewClassDB.WorkingSkillType.Crafting);
	}

	/// <summary>
	/// Skill tooltips are written in ActiveSkills order, and the remaining skill sprites are
	/// cleared.
	/// </summary>
	private void UpdateCaptainSkillTooltip(TavernCaptainGUIComponent guiComp) {
		for (int i = 0; i < SessionCaptain.ActiveSkills.Count; i++) {
			AssignedSkill s = SessionCaptain.ActiveSkills[i];
			SkillLevelInfo skl = gameStaticDB.Skills.GetSkillLevel(s.Skill);
			string tooltip = string.Empty;
			tooltip += GetFilledTooltip(tp_CAPTAINSKILLSLOT_01, new string[] { skl.Name.ToBold() });
			tooltip += "\n";
			tooltip += "----\n";
			tooltip += GetFilledTooltip(tp_CAPTAINSKILLSLOT_01, new string[] { skl.Description });
			guiComp.UISpritesSkill[i].GetComponent<TooltipComponent>().TooltipText = tooltip;
		}
		for (int i = SessionCaptain.ActiveSkills.Count; i < guiComp.UISpritesSkill.Count; i++) {
			guiComp.UISpritesSkill[i].GetComponent<TooltipComponent>().TooltipText = string.Empty;
		}
	}

	/// <summary>
	/// Lists 100 minus crewLay first and crewLay second; for example, crewLay 37.6 gives 62% then
	/// 38%.
	/// </summary>
	private void UpdateCaptainWhaleLay(TavernCaptainGUIComponent guiComp, float crewLay) {
		string tooltip = string.Empty;
		tooltip += GetFilledTooltip(tp_TAVERNLAY_00, new string[] { Mathf.RoundToInt(100f - crewLay) + "%" });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_TAVERNLAY_01, new string[] { Mathf.RoundToInt(crewLay) + "%" });
		guiComp.UICompWhaleLay.GetComponent<TooltipComponent>().TooltipText = tooltip;
	}

	/// <summary>
	/// Class name and description, separated by a dashed line.
	/// </summary>
	private void UpdateCrewDetailClassTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember crew) {
		CrewClassDB cl = gameStaticDB.GetClassFromType(crew.Class);
		string tooltip = string.Empty;
		tooltip += GetFilledTooltip(tp_CLASS_00, new string[] { cl.ClassName.ToBold() });
		tooltip += "\n";
		tooltip += "----\n";
		tooltip += GetFilledTooltip(tp_CLASS_01, new string[] { cl.Description.ToBold() });
		guiComp.UITextClassName.GetComponent<TooltipComponent>().TooltipText = tooltip;
	}

	/// <summary>
	/// Nation name from the static nation table. A nationality missing from that table makes First
	/// throw.
	/// </summary>
	private void UpdateCrewDetailNationalityTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember crew) {
		string natName = gameStaticDB.Nations.First(n => n.Nation == crew.Nationality).NationName;
		string tooltip = GetFilledTooltip(tp_NATIONALITY_00, new string[] { natName.ToString() });

		guiComp.UISpriteNationality.GetComponent<TooltipComponent>().TooltipText = tooltip;
	}

	/// <summary>
	/// Empty tooltip when there is no member; otherwise the member's level.
	/// </summary>
	private void UpdateCrewDetailLevelTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember crew) {
		if (crew == null) {
			guiComp.UITextLevel.GetComponent<TooltipComponent>().TooltipText = string.Empty;
		} else {
			int lvl = Singleton<DBUtils>.Instance.GetCrewMemberLevel(crew);
			string tooltip = GetFilledTooltip(tp_LEVEL_00, new string[] { lvl.ToString() });
			guiComp.UITextLevel.GetComponent<TooltipComponent>().TooltipText = tooltip;
		}
	}

	/// <summary>
	/// Both lines are filled with the member's level.
	/// </summary>
	private void UpdateCrewDetailPrestigeCostTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember crew) {
		if (crew == null) {
			guiComp.UITextPrestigeUsed.GetComponent<TooltipComponent>().TooltipText = string.Empty;
			return;
		}
		int lvl = Singleton<DBUtils>.Instance.GetCrewMemberLevel(crew);
		StringBuilder tooltip = new StringBuilder(50);
		tooltip.Append(GetFilledTooltip(tp_PRESTIGECOST_00, new string[] { lvl.ToString() }));
		tooltip.Append("\n----\n");
		tooltip.Append(GetFilledTooltip(tp_PRESTIGECOST_01, new string[] { lvl.ToString() }));
		guiComp.UITextPrestigeUsed.GetComponent<TooltipComponent>().TooltipText = tooltip.ToString();
	}

	/// <summary>
	/// Crew HP breakdown, built like the captain's but with the class HP table, the member's own
	/// skills and the crew-side trait parameters (false). Adjustments of zero are left out.
	/// </summary>
	private void UpdateCrewDetailHpTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember crew) {
		string tooltip = string.Empty;

		int lvl = Singleton<DBUtils>.Instance.GetCrewMemberLevel(crew);
		int baseHp = gameStaticDB.Classes[(int)crew.Class].GetHPMaxFromLevel(lvl);
	
		tooltip += GetFilledTooltip(tp_HP_00, new string[] { baseHp.ToString() });
		tooltip += "\n";

		int cleanBillOfHealth = 0;
		if (Singleton<DBUtils>.Instance.GetMemberHasSkill(crew, SkillsDB.SkillLevelType.CleanBillOfHealth)) {
			cleanBillOfHealth = gameStaticDB.Skills.CleanBillOfHealthHealthBonus * Singleton<DBUtils>.Instance.GetCrewMemberLevel(crew);
		}
		if (cleanBillOfHealth != 0) {
			tooltip += GetFilledTooltip(tp_HP_01, new string[] { Utils.GetSignedNumber(cleanBillOfHealth) });
			tooltip += "\n";
		}

		int healthAdjust = 0;
		if (crew.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Healthy).Count() > 0) {
			healthAdjust = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Healthy, false) * lvl;
			if (healthAdjust != 0) {
				tooltip += GetFilledTooltip(tp_HP_02, new string[] { Utils.GetSignedNumber(healthAdjust) });
				tooltip += "\n";
			}
		} else if (crew.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Sickly).Count() > 0) {
			healthAdjust = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sickly, false) * lvl;
			if (healthAdjust != 0) {
				tooltip += GetFilledTooltip(tp_HP_03, new string[] { Utils.GetSignedNumber(healthAdjust) });
				tooltip += "\n";
			}
		}
		bool hasDieHard = Singleton<DBUtils>.Instance.GetMemberHasSkill(crew, SkillsDB.SkillLevelType.DieHard);
		int dieHardBonus = 0;
		foreach (var state in crew.States) {
			bool percentage = true;
			var stateEffects = gameStaticDB.States.GetEffectsFromState(state.State);
			int tp = 0;
			switch(state.State) {
			case CrewStateSpecsDB.CrewStateType.Dehydration:
				tp = tp_HP_04;
				break;
			case CrewStateSpecsDB.CrewStateType.Starvation:
				tp = tp_HP_05;
				break;
			case CrewStateSpecsDB.CrewStateType.Malaria:
				tp = tp_HP_06;
				break;
			case CrewStateSpecsDB.CrewStateType.Dysentery:
				tp = tp_HP_07;
				break;
			case CrewStateSpecsDB.CrewStateType.Syphilis:
				tp = tp_HP_08;
				break;
			case CrewStateSpecsDB.CrewStateType.Scurvy:
				tp = tp_HP_09;
				break;
			case CrewStateSpecsDB.CrewStateType.Typhus:
				tp = tp_HP_10;
				break;
			}

			if (tp == 0)
				continue;

			int hpBonus = int.MaxValue;
			foreach (var effect in stateEffects) {
				switch (effect.Type) {
				case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerc:
					hpBonus = (int)effect.Parameters[0];
					percentage = true;
					break;
				case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerDay:
					hpBonus = (int)effect.Parameters[0];
					percentage = false;
					break;
				case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
					dieHardBonus = (int)effect.Parameters[0];
					break;
				}
			}
			
			if (hpBonus != int.MaxValue) {
				if (percentage) {
					tooltip += GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(hpBonus) + "%" });
				} else {
					tooltip += GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(hpBonus) });
				}
				tooltip += "\n";
			}
		}
		
		if (hasDieHard && dieHardBonus != 0) {
			tooltip += GetFilledTooltip(tp_HP_11, new string[] { Utils.GetSignedNumber(dieHardBonus) + "%" });
		}

		guiComp.UITextHP.GetComponent<TooltipComponent>().TooltipText = tooltip.Trim();
	}

	/// <summary>
	/// Crew working skill breakdown. The first line shows the level derived from XP. Trait lines
	/// are not tied to a particular skill, and state effects come from WorkingSkillBonus and its
	/// per-day form.
	/// </summary>
	private void UpdateCrewDetailWorkingSkillTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember member) {
		int lvl = gameStaticDB.CrewInfo.GetLevelFromXP(member.XP);

		string tooltip = GetFilledTooltip(tp_WORKINGSKILL_00, new string[] { lvl.ToString() });
		tooltip += "\n";
		
		int adjust = 0;
		if (member.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart).Count() > 0) {
			adjust = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Smart, false);
			if (adjust != 0) {
				tooltip += GetFilledTooltip(tp_WORKINGSKILL_01, new string[] { Utils.GetSignedNumber(adjust) });
				tooltip += "\n";
			}
		}
		if (member.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Dull).Count() > 0) {
			adjust = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Dull, false);
			if (adjust != 0) {
				tooltip += GetFilledTooltip(tp_WORKINGSKILL_02, new string[] { Utils.GetSignedNumber(adjust) });
				tooltip += "\n";
			}
		}
		if (member.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent).Count() > 0) {
			adjust = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Diligent, false);
			if (adjust != 0) {
				tooltip += GetFilledTooltip(tp_WORKINGSKILL_03, new string[] { Utils.GetSignedNumber(adjust) });
				tooltip += "\n";
			}
		}
		if (member.Traits.Where(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Lazy).Count() > 0) {
			adjust = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Lazy, false);
			if (adjust != 0) {
				tooltip += GetFilledTooltip(tp_WORKINGSKILL_04, new string[] { Utils.GetSignedNumber(adjust) });
				tooltip += "\n";
			}
		}
		bool hasDieHard = Singleton<DBUtils>.Instance.GetMemberHasSkill(member, SkillsDB.SkillLevelType.DieHard);
		int dieHardBonus = 0;
		foreach (var state in member.States) {
			var stateEffects = gameStaticDB.States.GetEffectsFromState(state.State);
			int tp = 0;
			switch(state.State) {
			case CrewStateSpecsDB.CrewStateType.Dehydration:
				tp = tp_WORKINGSKILL_05;
				break;
			case CrewStateSpecsDB.CrewStateType.Starvation:
				tp = tp_WORKINGSKILL_06;
				break;
			case CrewStateSpecsDB.CrewStateType.Malaria:
				tp = tp_WORKINGSKILL_07;
				break;
			case CrewStateSpecsDB.CrewStateType.Dysentery:
				tp = tp_WORKINGSKILL_08;
				break;
			case CrewStateSpecsDB.CrewStateType.Syphilis:
				tp = tp_WORKINGSKILL_09;
				break;
			case CrewStateSpecsDB.CrewStateType.Scurvy:
				tp = tp_WORKINGSKILL_10;
				break;
			case CrewStateSpecsDB.CrewStateType.Typhus:
				tp = tp_WORKINGSKILL_11;
				break;
			case CrewStateSpecsDB.CrewStateType.Maimed:
				tp = tp_WORKINGSKILL_18;
				break;
			}
			
			int wsk = int.MaxValue;
			foreach (var effect in stateEffects) {
				switch (effect.Type) {
				case CrewStateSpecsDB.CrewStateEffect.WorkingSkillBonus:
				case CrewStateSpecsDB.CrewStateEffect.WorkingSkillBonusPerDay:
					wsk = (int)effect.Parameters[0];
					break;
				case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
					dieHardBonus = (int)effect.Parameters[0];
					break;
				}
			}
			
			if (wsk != int.MaxValue) {
				tooltip += GetFilledTooltip(tp, new string[] { Utils.GetSignedNumber(wsk) });
				tooltip += "\n";
			}
		}
		
		if (hasDieHard && dieHardBonus != 0) {
			tooltip += GetFilledTooltip(tp_WORKINGSKILL_12, new string[] { Utils.GetSignedNumber(dieHardBonus) + "%" });
		}
		
		guiComp.UITextWorkingSkill.GetComponent<TooltipComponent>().TooltipText = tooltip.Trim();
	}

	/// <summary>
	/// Lay breakdown: the rounded base lay, then the member's own Greedy or Generous adjustment
	/// scaled by level. Next comes the Greedy or Generous adjustment looked up with ID -1 and the
	/// true parameter set, also scaled by this member's level; for example, 0.5 at level 4 shows
	/// 2.0%.
	/// </summary>
	private void UpdateCrewDetailLayTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember member) {
		StringBuilder tooltip = new StringBuilder(50);
		int lvl = Singleton<DBUtils>.Instance.GetCrewMemberLevel(member);
		int baseLay = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetBaseMemberLay(member));
		tooltip.Append(GetFilledTooltip(tp_LAY_01, new string[] { (baseLay).ToString() + "%" }));
		tooltip.Append("\n");
		if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Greedy)) {
			float greedyLayBonus = 0.0f;
			float greedyLay = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Greedy, false);
			greedyLayBonus = greedyLay * lvl;
			tooltip.AppendLine(GetFilledTooltip(tp_LAY_03, new string[] { greedyLayBonus.ToStringSignedDec() + "%" }));
		} else if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Generous)) {
			float generousLayBonus = 0.0f;
			float generousLay = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Generous, false);
			generousLayBonus = generousLay * lvl;
			tooltip.AppendLine(GetFilledTooltip(tp_LAY_04, new string[] { generousLayBonus.ToStringSignedDec() + "%" }));
		}
		
		if (Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Greedy)) {
			float layBonus = 0.0f;
			float lay = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Greedy, true);
			layBonus = lay * lvl;
			tooltip.AppendLine(GetFilledTooltip(tp_LAY_05, new string[] { layBonus.ToString("#0.0") + "%" }));
		} else if (Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Generous)) {
			float layBonus = 0.0f;
			float lay = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Generous, true);
			layBonus = lay * lvl;
			tooltip.AppendLine(GetFilledTooltip(tp_LAY_06, new string[] { layBonus.ToString("#0.0") + "%" }));
		}

		guiComp.UITextLay.GetComponent<TooltipComponent>().TooltipText = tooltip.TrimEnd().ToString();
	}

	/// <summary>
	/// Uses the scroll offset of the panel being drawn.
	/// </summary>
	private void UpdateCrewDetailTraitsTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember member) {
		int crewTraitScrollIndex = guiComp.GUIType == TavernGUIType.CrewDetailForHire ? forHireCrewTraitScrollIndex : hiredCrewTraitScrollIndex;
		var traits = member.Traits.Where(t => member.Traits.IndexOf(t) >= crewTraitScrollIndex).ToList();
		for (int i = 0; i < guiComp.UISpritesTrait.Count; i++) {
			if (i < traits.Count) {
				StringBuilder tooltip = new StringBuilder(50);
				TraitParamSpec trait = gameStaticDB.Traits.ParamSpecs.First(t => t.Type == traits[i].Trait);
				tooltip.Append(GetFilledTooltip(tp_TRAIT_00, new string[] { trait.Name.ToBold() }));
				tooltip.Append("\n----\n");
				TraitParam traitDesc = gameStaticDB.Traits.Parameters.First(t => t.Type == traits[i].Trait);
				tooltip.Append(GetFilledTooltip(tp_TRAIT_01, new string[] { traitDesc.Description }));
				guiComp.UISpritesTrait[i].GetComponent<TooltipComponent>().TooltipText = tooltip.ToString();
			} else {
				guiComp.UISpritesTrait[i].GetComponent<TooltipComponent>().TooltipText = string.Empty;
			}
		}
	}

	/// <summary>
	/// Each state sprite gets its own tooltip with the state's name and description.
	/// </summary>
	private void UpdateCrewDetailStatesTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember member) {
		for (int i = 0; i < member.States.Count; i++) {
			string tooltip = string.Empty;
			tooltip += GetFilledTooltip(tp_STATE_00, new string[] { member.States[i].State.ToString().ToBold() });
			tooltip += "\n";
			tooltip += "----\n";
			State s = gameStaticDB.States.States.First(s1 =>s1.Type == member.States[i].State);			
			tooltip += GetFilledTooltip(tp_STATE_01, new string[] { s.Description });
			guiComp.UISpritesState[i].GetComponent<TooltipComponent>().TooltipText = tooltip;
		}
	}
	
	
	/// <summary>
	/// Skill tooltips follow the order GetActiveSkills returns; sprites past the last skill are
	/// cleared.
	/// </summary>
	private void UpdateCrewDetailSkillsTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember member) {
		SkillsDB.SkillLevelType[] skill = Singleton<DBUtils>.Instance.GetActiveSkills(member);
		for (int i = 0; i < skill.Length; i++) {
			SkillLevelInfo s = gameStaticDB.Skills.GetSkillLevel(skill[i]);
			string tooltip = string.Empty;
			tooltip += GetFilledTooltip(tp_SKILLSLOT_01, new string[] { s.Name.ToBold() });
			tooltip += "\n";
			tooltip += "----\n";
			tooltip += GetFilledTooltip(tp_SKILLSLOT_01, new string[] { s.Description });
			guiComp.UISpritesSkill[i].GetComponent<TooltipComponent>().TooltipText = tooltip;
		}
		for (int i = skill.Length; i < guiComp.UISpritesSkill.Count; i++) {
			guiComp.UISpritesSkill[i].GetComponent<TooltipComponent>().TooltipText = string.Empty;
		}
	}

	/// <summary>
	/// Panels without an object sprite are skipped. With no owned object, the tooltip is set empty.
	/// </summary>
	private void UpdateCrewDetailObjectTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember member) {
		if (guiComp.UISpriteObject == null) {
			return;
		}
		StringBuilder tooltip = new StringBuilder(50);
		if (member.OwnedObject != ObjectsDB.ObjectType.NoObject) {
			ObjectSpec obj = gameStaticDB.Objects.Specs.First(s => s.ObjectType == member.OwnedObject);
			tooltip.Append(GetFilledTooltip(tp_OBJECT_01, new string[] { obj.Name.ToBold() }));
			tooltip.Append("\n----\n");
			tooltip.Append(GetFilledTooltip(tp_OBJECT_02, new string[] { obj.Description }));
		}
		guiComp.UISpriteObject.GetComponent<TooltipComponent>().TooltipText = tooltip.TrimEnd().ToString();
	}

	/// <summary>
	/// Morale breakdown. Most figures are read from gameDB and DBUtils rather than the session
	/// copies, and prestige uses the argument-free GetPrestige. Ship stores, prestige, traits
	/// shared or opposed with ID -1, days at sea, the caboose, crew traits, combat, events, deaths,
	/// nationality and owned objects each add a line when they apply.
	/// </summary>
	private void UpdateCrewDetailMoraleTooltip(TavernCrewDetailGUIComponent guiComp, CrewMember member) {
		if (guiComp.UITextMorale == null) {
			return;
		}
		StringBuilder tooltip = new StringBuilder(100);

		int oilBonus = Mathf.RoundToInt(gameDB.Ship.Oil * gameStaticDB.CrewInfo.MoraleOilFactor);
		if (oilBonus != 0) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_00, new string[] { Utils.GetSignedNumber(oilBonus) }));
			tooltip.Append("\n");
		}

		int blubberBonus = Mathf.RoundToInt(gameDB.Ship.Blubber * gameStaticDB.CrewInfo.MoraleBlubberFactor);
		if (blubberBonus != 0) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_01, new string[] { Utils.GetSignedNumber(blubberBonus) }));
			tooltip.Append("\n");
		}
		
		// Rationing gets no line of its own: each rationed resource that is not empty adds to
		// generalBonus, shown as one combined line near the end. For example, rationing bonuses of
		// -2 and -3 give one -5 line. An empty resource shows its own line instead.
		int generalBonus = 0;
		if (gameDB.Ship.Water == 0) {
			int bonus = gameStaticDB.CrewInfo.MoraleNoWaterFactor;
			tooltip.Append(GetFilledTooltip(tp_MORALE_02, new string[] { Utils.GetSignedNumber(bonus) }));
			tooltip.Append("\n");
		} else if (gameDB.Ship.WaterRationed) {
			generalBonus += gameStaticDB.CrewInfo.MoraleWaterRationingBonus;
		}
		
		if (gameDB.Ship.Food == 0) {
			int bonus = gameStaticDB.CrewInfo.MoraleNoFoodFactor;
			tooltip.Append(GetFilledTooltip(tp_MORALE_03, new string[] { Utils.GetSignedNumber(bonus) }));
			tooltip.Append("\n");
		} else if (gameDB.Ship.FoodRationed) {
			generalBonus += gameStaticDB.CrewInfo.MoraleFoodRationingBonus;
		}
		
		if (gameDB.Ship.Grog == 0) {
			int bonus = gameStaticDB.CrewInfo.MoraleNoGrogFactor;
			tooltip.Append(GetFilledTooltip(tp_MORALE_04, new string[] { Utils.GetSignedNumber(bonus) }));
			tooltip.Append("\n");
		} else if (gameDB.Ship.GrogRationed) {
			generalBonus += gameStaticDB.CrewInfo.MoraleGrogRationingBonus;
		}

		int prestigeBonus = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetPrestige() * gameStaticDB.CrewInfo.MoralePrestigeFactor);
		tooltip.Append(GetFilledTooltip(tp_MORALE_05, new string[] { Utils.GetSignedNumber(prestigeBonus) }));
		tooltip.Append("\n");

		var commonTraits = Singleton<DBUtils>.Instance.GetCommonTraits(member.ID, -1);
		int sameTraitBonus = Mathf.RoundToInt(commonTraits.Count * gameStaticDB.CrewInfo.MoraleSameTraitFactor);
		if (sameTraitBonus != 0) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_06, new string[] { Utils.GetSignedNumber(sameTraitBonus) }));
			tooltip.Append("\n");
		}
		
		int oppTraitBonus = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetOppositeTraits(member.ID, -1).Count * gameStaticDB.CrewInfo.MoraleOppositeTraitFactor);
		if (oppTraitBonus != 0) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_07, new string[] { Utils.GetSignedNumber(oppTraitBonus) }));
			tooltip.Append("\n");
		}
		
		int daysAtSeaBonus = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetDaysAtSea() * gameStaticDB.CrewInfo.MoraleDaysAtSeaFactor);
		tooltip.Append(GetFilledTooltip(tp_MORALE_08, new string[] { Utils.GetSignedNumber(daysAtSeaBonus) }));
		tooltip.Append("\n");
		
		// Counts only when the caboose is upgraded and someone, crew or captain, is in that
		// compartment. The bonus is the upgrade parameter plus the best working skill level there.
		int cabooseBonus = 0;
		if (gameDB.Ship.UpgradeLevels[(int)ShipsDB.ShipUpgradeType.Caboose] > 0) {
			bool captainPresent;
			CrewMember[] members = Singleton<DBUtils>.Instance.GetMembersInComparment(ShipsDB.ShipCompartmentType.Caboose, out captainPresent);
			if (members.Length > 0 || captainPresent) {
				cabooseBonus += (int)Singleton<DBUtils>.Instance.GetUpgradeParameter(ShipsDB.ShipUpgradeType.Caboose);
				int workingSkill = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.Caboose);
				cabooseBonus += workingSkill;
				tooltip.Append(GetFilledTooltip(tp_MORALE_09, new string[] { Utils.GetSignedNumber(cabooseBonus) }));
				tooltip.Append("\n");
			}
		}


		if (Singleton<DBUtils>.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Gourmet).Count > 0) {
			int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Gourmet, false);
			tooltip.Append(GetFilledTooltip(tp_MORALE_10, new string[] { Utils.GetSignedNumber(bonus) + "%" }));
			tooltip.Append("\n");
		}

		if (Singleton<DBUtils>.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.SlopEater).Count > 0) {
			int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.SlopEater, false);
			tooltip.Append(GetFilledTooltip(tp_MORALE_11, new string[] { Utils.GetSignedNumber(bonus) + "%" }));
			tooltip.Append("\n");
		}

		if (Singleton<DBUtils>.Instance.IsSkillActive(SkillsDB.SkillLevelType.ManOfMasses)) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_35, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleManOfMassesBonus) }));
			tooltip.Append("\n");
		}


		int lastCombatMorale = member.LastCombatMorale;
		if (lastCombatMorale != 0) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_12, new string[] { Utils.GetSignedNumber(lastCombatMorale) }));
			tooltip.Append("\n");
		}
		int eventsMoraleBonus = member.EventsMorale;
		if (eventsMoraleBonus != 0) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_13, new string[] { Utils.GetSignedNumber(eventsMoraleBonus) }));
			tooltip.Append("\n");
		}
		
		if (member.HasKilledLegendary) {
			int killLegendaryMoraleBonus = gameStaticDB.CrewInfo.MoraleLegendaryKilledFactor;
			tooltip.Append(GetFilledTooltip(tp_MORALE_14, new string[] { Utils.GetSignedNumber(killLegendaryMoraleBonus) }));
			tooltip.Append("\n");
		}

		// The other hired members plus -1 form the group whose Musician, Rowdy, Funny and Annoying
		// traits affect this member. Each adds its trait parameter times the number of such
		// members; for example, two musicians with parameter 3 give +6.
		var hiredCrew = gameDB.HiredCrew.Slinq().Where(m => m != member.ID).ToList();
		hiredCrew.Add(-1);
		var musicians = Singleton<DBUtils>.Instance.GetMembersWithTrait(hiredCrew, CrewTraitSpecsDB.CrewTraitType.Musician);
		if (musicians.Count > 0 && !musicians.Contains(member.ID)) {
			int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Musician, false) * musicians.Count;
			tooltip.Append(GetFilledTooltip(tp_MORALE_15, new string[] { Utils.GetSignedNumber(bonus) }));
			tooltip.Append("\n");
		}
		
		var rowdy = Singleton<DBUtils>.Instance.GetMembersWithTrait(hiredCrew, CrewTraitSpecsDB.CrewTraitType.Rowdy);
		if (rowdy.Count > 0 && !rowdy.Contains(member.ID)) {
			int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Rowdy, false) * rowdy.Count;
			tooltip.Append(GetFilledTooltip(tp_MORALE_16, new string[] { Utils.GetSignedNumber(val) }));
			tooltip.Append("\n");
		}
		
		var funny = Singleton<DBUtils>.Instance.GetMembersWithTrait(hiredCrew, CrewTraitSpecsDB.CrewTraitType.Funny);
		if (funny.Count > 0 && !funny.Contains(member.ID)) {
			int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Funny, false) * funny.Count;
			tooltip.Append(GetFilledTooltip(tp_MORALE_17, new string[] { Utils.GetSignedNumber(val) }));
			tooltip.Append("\n");
		}
		
		var annoying = Singleton<DBUtils>.Instance.GetMembersWithTrait(hiredCrew, CrewTraitSpecsDB.CrewTraitType.Annoying);
		if (annoying.Count > 0 && !annoying.Contains(member.ID)) {
			int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Annoying, false) * annoying.Count;
			tooltip.Append(GetFilledTooltip(tp_MORALE_18, new string[] { Utils.GetSignedNumber(val) }));
			tooltip.Append("\n");
		}
		
		// Solitary and Sociable members scale with hired crew: crewCount minus one equals
		// gameDB.HiredCrew.Count, so 4 hired with parameter -1 shows -4. When ID -1 has the trait,
		// the true-side parameter is added as its own line.
		var solitary = Singleton<DBUtils>.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Solitary);
		if (solitary.Contains(member.ID)) {
			int crewCount = gameDB.HiredCrew.Count + 1;
			int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Solitary, false) * (crewCount - 1);
			tooltip.Append(GetFilledTooltip(tp_MORALE_19, new string[] { Utils.GetSignedNumber(val) }));
			tooltip.Append("\n");
		}
		if (solitary.Contains(-1)) {
			int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Solitary, true);
			tooltip.AppendLine(GetFilledTooltip(tp_MORALE_36, new string[] { Utils.GetSignedNumber(bonus) }));
		}
		
		var sociable = Singleton<DBUtils>.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Sociable);
		if (sociable.Contains(member.ID)) {
			int crewCount = gameDB.HiredCrew.Count + 1;
			int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sociable, false) * (crewCount - 1);
			tooltip.Append(GetFilledTooltip(tp_MORALE_20, new string[] { Utils.GetSignedNumber(val) }));
			tooltip.Append("\n");
		}
		if (sociable.Contains(-1)) {
			int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sociable, true);
			tooltip.AppendLine(GetFilledTooltip(tp_MORALE_37, new string[] { Utils.GetSignedNumber(bonus) }));
		}
		
		int deadInCombat = gameDB.DeadMembers.Count;
		int deadInCombatBonus = deadInCombat * gameStaticDB.CrewInfo.MoraleDeadInCombatFactor;
		if (deadInCombatBonus != 0) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_21, new string[] { Utils.GetSignedNumber(deadInCombatBonus) }));
			tooltip.Append("\n");
		}
		
		if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Superstitious)) {
			int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Superstitious, false);
			tooltip.Append(GetFilledTooltip(tp_MORALE_22, new string[] { Utils.GetSignedNumber(val) + "%" }));
			tooltip.Append("\n");
		} else if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Skeptical)) {
			int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Skeptical, false);
			tooltip.Append(GetFilledTooltip(tp_MORALE_23, new string[] { Utils.GetSignedNumber(val) + "%" }));
			tooltip.Append("\n");
		}
		
		// Counts hired members of other nations. Only when there are some do the member's
		// Xenophilous or Xenophobic traits add the parameter times that count.
		int crewFromOtherNations = gameDB.GetHiredCrewMembers().Count(m => m.Nationality != member.Nationality);
		if (crewFromOtherNations > 0) {
			if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Xenophilous)) {
				int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophilous, false) * crewFromOtherNations;
				tooltip.Append(GetFilledTooltip(tp_MORALE_28, new string[] { Utils.GetSignedNumber(bonus) }));
				tooltip.Append("\n");
			} else if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Xenophobic)) {
				int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophobic, false) * crewFromOtherNations;
				tooltip.Append(GetFilledTooltip(tp_MORALE_29, new string[] { Utils.GetSignedNumber(bonus) }));
				tooltip.Append("\n");
			}
		}
		
		// ID -1's nationality traits use the true-side parameter. The Xenophilous line appears
		// only for a member with NoNation.
		if (Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Xenophilous) && member.Nationality == Utils.Nationality.NoNation) {
			int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophilous, true);
			tooltip.AppendLine(GetFilledTooltip(tp_MORALE_38, new string[] { Utils.GetSignedNumber(bonus) }));
		} else if (Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Xenophobic)) {
			int bonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophobic, true);
			tooltip.AppendLine(GetFilledTooltip(tp_MORALE_39, new string[] { Utils.GetSignedNumber(bonus) }));
		}
		
		if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Grateful)) {
			int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Grateful, false);
			tooltip.Append(GetFilledTooltip(tp_MORALE_30, new string[] { Utils.GetSignedNumber(val) }));
			tooltip.Append("\n");
		}

		// For these two traits, the line depends on whether the trait is in the common-trait list
		// computed earlier with ID -1.
		if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Sodomite)) {
			if (commonTraits.Contains(CrewTraitSpecsDB.CrewTraitType.Sodomite)) {
				tooltip.Append(GetFilledTooltip(tp_MORALE_31, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleCommonGameplayTraitWithCaptainBonus) }));
			} else {
				tooltip.Append(GetFilledTooltip(tp_MORALE_32, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleGameplayTraitNotSharedWithCaptainBonus) }));
			}
			tooltip.Append("\n");
		}
		if (Singleton<DBUtils>.Instance.HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Cannibal)) {
			if (commonTraits.Contains(CrewTraitSpecsDB.CrewTraitType.Cannibal)) {
				tooltip.Append(GetFilledTooltip(tp_MORALE_33, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleCommonGameplayTraitWithCaptainBonus) }));
			} else {
				tooltip.Append(GetFilledTooltip(tp_MORALE_34, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleGameplayTraitNotSharedWithCaptainBonus) }));
			}
			tooltip.Append("\n");
		}
		
		if (generalBonus != 0) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_24, new string[] { Utils.GetSignedNumber(generalBonus) }));
			tooltip.Append("\n");
		}

		if (member.OwnedObject == ObjectsDB.ObjectType.AhabDoubloon) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_25, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleAhabDoubloonBonus) }));
			tooltip.Append("\n");
		}
		if (member.OwnedObject == ObjectsDB.ObjectType.HaidaSculpture) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_26, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleHaidaSculptureCrewBonus) }));
			tooltip.Append("\n");
		}
		if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.HaidaSculpture) {
			tooltip.Append(GetFilledTooltip(tp_MORALE_27, new string[] { Utils.GetSignedNumber(gameStaticDB.CrewInfo.MoraleHaidaSculptureCaptainBonus) }));
		}
		guiComp.UITextMorale.GetComponent<TooltipComponent>().TooltipText = tooltip.TrimEnd().ToString();
	}

	/// <summary>
	/// Draws one captain die; slots beyond the captain's dice are drawn unselected. The hovered die
	/// shows the small sprite of each face, with null where no sprite matches, and ability faces
	/// are matched by their Value against the ability enum. The die's label comes from the switcher
	/// entry for its first face.
	/// </summary>
	private void UpdateCaptainDice(TaggedGUIComponent comp) {
		TavernDiceGUIComponent diceGUIComp = (TavernDiceGUIComponent)comp.component;

		if (diceGUIComp.UIIndex >= SessionCaptain.CombatDices.Count) {
			diceGUIComp.FillUnselected();
			return;
		}

		bool isDiceHovered = diceGUIComp.GUIType == DiceTypeHovered;
		bool isThisDiceHovered = isDiceHovered && DiceHovered == diceGUIComp.UIIndex;

		NewCombatDice curDice = SessionCaptain.CombatDices[diceGUIComp.UIIndex];

		List<Sprite> smallDiceSides = new List<Sprite>();
		if (isThisDiceHovered) {
			for (int i = 0; i < curDice.Faces.Length; i++) {
				if (curDice.Faces[i].Face != NewCombatDice.FaceType.Ability) {
					var elem = Singleton<CombatGUISingleton>.Instance.DiceElements.FirstOrDefault(e => e.FaceType2 == curDice.Faces[i].Face);
					if (elem == null) {
						smallDiceSides.Add(null);
					} else {
						smallDiceSides.Add(elem.SmallDiceSide);
					}						
				} else {
					var elem = Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements.FirstOrDefault(e => (int)e.Ability2 == curDice.Faces[i].Value);
					if (elem == null) {
						smallDiceSides.Add(null);
					} else {
						smallDiceSides.Add(elem.SmallDiceSide);
					}
				}
			}
		}

		NewCombatDiceFace firstSide = SessionCaptain.CombatDices[diceGUIComp.UIIndex].Faces[0];
		DiceSwitcherInfo sideParam = Singleton<CombatGUISingleton>.Instance.DiceSwitchers.First(s => s.Side == firstSide.Face);
		diceGUIComp.Fill(sideParam.SideParamName, smallDiceSides, isThisDiceHovered);

		// The tooltip stays off until the die has been hovered for DiceTooltipDelay seconds.
		// LateUpdate keeps redrawing the dice while a hover is being timed, so the tooltip turns
		// on without further input.
		if (DiceHighlightTime == float.MaxValue || Time.realtimeSinceStartup < DiceHighlightTime + DiceTooltipDelay) {
			diceGUIComp.SetTooltipActive(false);
		} else if (isThisDiceHovered) {
			diceGUIComp.SetTooltipActive(true);
		}
		
	}

	/// <summary>
	/// Same drawing for crew dice. For-hire dice use the for-hire selection when there is one; all
	/// other cases use the hired selection.
	/// </summary>
	private void UpdateDice(TaggedGUIComponent comp) {
		CrewMember member = null;
		TavernDiceGUIComponent diceGUIComp = (TavernDiceGUIComponent)comp.component;

		if (comp.ID == (int)TavernGUIType.DiceForHire && ForHireSelectedComponent != null) {
			member = SessionCrew.GetCrewMemberFromID(ForHireSelectedComponent.CrewMember);
		} else {
			member = SessionCrew.GetCrewMemberFromID(HiredSelectedComponent.CrewMember);
		}

		// The tooltip is switched off before the early return, so an emptied slot does not keep a
		// visible tooltip.
		if (DiceHighlightTime == float.MaxValue || Time.realtimeSinceStartup < DiceHighlightTime + DiceTooltipDelay) {
			diceGUIComp.SetTooltipActive(false);
		}

		if (member == null || diceGUIComp.UIIndex >= member.CombatDices.Length) {
			diceGUIComp.FillUnselected();
			return;
		}
		
		bool isDiceHovered = diceGUIComp.GUIType == DiceTypeHovered;
		bool isThisDiceHovered = isDiceHovered && DiceHovered == diceGUIComp.UIIndex;

		NewCombatDice curDice = member.CombatDices[diceGUIComp.UIIndex];
		List<Sprite> smallDiceSides = new List<Sprite>();

		if (isThisDiceHovered) {
			for (int i = 0; i < curDice.Faces.Length; i++) {
				if (curDice.Faces[i].Face != NewCombatDice.FaceType.Ability) {
					var elem = Singleton<CombatGUISingleton>.Instance.DiceElements.FirstOrDefault(e => e.FaceType2 == curDice.Faces[i].Face);
					if (elem == null) {
						smallDiceSides.Add(null);
					} else {
						smallDiceSides.Add(elem.SmallDiceSide);
					}						
				} else {
					var elem = Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements.FirstOrDefault(e => (int)e.Ability2 == curDice.Faces[i].Value);
					if (elem == null) {
						smallDiceSides.Add(null);
					} else {
						smallDiceSides.Add(elem.SmallDiceSide);
					}
				}
			}
		}
		NewCombatDiceFace firstSide = member.CombatDices[diceGUIComp.UIIndex].Faces[0];
		DiceSwitcherInfo sideParam = Singleton<CombatGUISingleton>.Instance.DiceSwitchers.First(s => s.Side == firstSide.Face);
		diceGUIComp.Fill(sideParam.SideParamName, smallDiceSides, isThisDiceHovered);

		if (isThisDiceHovered && DiceHighlightTime != float.MaxValue && Time.realtimeSinceStartup >= DiceHighlightTime + DiceTooltipDelay) {
			diceGUIComp.SetTooltipActive(true);
		}

	}

	/// <summary>
	/// Fills a detail panel from the selected member on its side, or draws it unselected when there
	/// is no selection or another member is forced. It builds the skill, scrolled trait, state and
	/// object icons, then refreshes every tooltip of the panel.
	/// </summary>
	private void UpdateCrewDetail(TaggedGUIComponent comp) {
		CrewMember crew = null;
		TavernCrewDetailGUIComponent guiComp = (TavernCrewDetailGUIComponent)comp.component;
		
		if (comp.ID == (int)TavernGUIType.CrewDetailForHire && ForHireSelectedComponent != null) {
			crew = SessionCrew.GetCrewMemberFromID(ForHireSelectedComponent.CrewMember);
		} else if (comp.ID == (int)TavernGUIType.CrewDetailHired || comp.ID == (int)TavernGUIType.CrewSlotFired) {
			crew = SessionCrew.GetCrewMemberFromID(HiredSelectedComponent.CrewMember);
		}
		
		if (crew == null) {
			guiComp.FillUnselected();
			return;
		}

		bool isIdOnlyForcedPresent = IDOnlyForcedCrew != -1;
		bool blocked = isIdOnlyForcedPresent && crew.ID != IDOnlyForcedCrew;

		if (blocked) {
			guiComp.FillUnselected();
			return;
		}

		CrewClassDB c = gameStaticDB.GetClassFromType(crew.Class);
		SkillsDB.SkillLevelType[] skill = Singleton<DBUtils>.Instance.GetActiveSkills(crew);
		
		List<Sprite> skills = new List<Sprite>();
		for (int i = 0; i < skill.Length; i++) {
			Sprite s = Singleton<SkillsGUISingleton>.Instance.SmallUnselectedSkillLevelIcons[(int)skill[i]];
			skills.Add(s);
		}
		
		List<Sprite> traits = new List<Sprite>();
		if (comp.ID == (int)TavernGUIType.CrewDetailForHire) {
			crew.Traits.Where(t => crew.Traits.IndexOf(t) >= forHireCrewTraitScrollIndex).ToList().ForEach(t => traits.Add(Singleton<TraitGUISingleton>.Instance.GetIcon(t.Trait)));
		} else {
			crew.Traits.Where(t => crew.Traits.IndexOf(t) >= hiredCrewTraitScrollIndex).ToList().ForEach(t => traits.Add(Singleton<TraitGUISingleton>.Instance.GetIcon(t.Trait)));
		}
		
		List<Sprite> states = new List<Sprite>();
		crew.States.ForEach((s => states.Add(Singleton<StateGUISingleton>.Instance.GetIcon(s.State))));
		
		Sprite obj = null;
		if (crew.OwnedObject != ObjectsDB.ObjectType.NoObject) {
			var objectIcon = Singleton<InventoryGUISingleton>.Instance.ObjectGUIElements.First(o => o.ObjectType == crew.OwnedObject);
			obj = objectIcon.SmallUnselected;
		}
		
		NationalityGUIElements nat = Singleton<CrewGUISingleton>.Instance.NationIcons.First(n => n.Nation == crew.Nationality);
		// The nationality icon uses its active sprite when it is the highlighted object.
		Sprite nationIcon = guiComp.UISpriteNationality == HighlightObject ? nat.IconActive : nat.IconInactive;
		int lvl = Singleton<DBUtils>.Instance.GetCrewMemberLevel(crew);

		ClassGUIElements classIcon = Singleton<CrewGUISingleton>.Instance.ClassIcons.Slinq().First(i => i.Class == crew.Class);

		// Morale is shown only for members the session marks as hired; int.MaxValue is passed
		// otherwise.
		guiComp.Fill(c.ClassName, nationIcon, Mathf.RoundToInt(crew.HP), Singleton<DBUtils>.Instance.GetMemberMaxHealth(crew), c.SkillName, lvl, lvl, Singleton<DBUtils>.Instance.GetCrewMemberWorkingSkillLevel(crew), crew.Ownership == CrewMember.OwnershipType.Hired ? Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetMemberMorale(crew)) : int.MaxValue,
		             Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetMemberLay(crew)), skills, traits, states, obj, crew.Name, classIcon.BigImage);
		UpdateCrewDetailClassTooltip(guiComp, crew);
		UpdateCrewDetailNationalityTooltip(guiComp, crew);
		UpdateCrewDetailHpTooltip(guiComp, crew);
		UpdateCrewDetailLevelTooltip(guiComp, crew);
		UpdateCrewDetailPrestigeCostTooltip(guiComp, crew);
		UpdateCrewDetailLayTooltip(guiComp, crew);
		UpdateCrewDetailSkillsTooltip(guiComp, crew);
		UpdateCrewDetailStatesTooltip(guiComp, crew);
		UpdateCrewDetailTraitsTooltip(guiComp, crew);
		UpdateCrewDetailWorkingSkillTooltip(guiComp, crew);
		UpdateCrewDetailMoraleTooltip(guiComp, crew);
		UpdateCrewDetailObjectTooltip(guiComp, crew);
	}	

	/// <summary>
	/// Tabs are shown only in cities whose tavern level is above 1, except the CabinBoy tab, which
	/// is always shown. State priority is selected, then hovered, then the blinking harpooner tab,
	/// then plain. The current city must be in the static city table, or First throws.
	/// </summary>
	private void UpdateClassTab(TaggedGUIComponent comp) {
		TavernClassTabGUIComponent guiComp = (TavernClassTabGUIComponent)comp.component;
		bool cityWithTavern = gameStaticDB.Cities.First(c => gameDB.CurrentCity == c.City).TavernLevel > 1 || guiComp.Class == CrewClassDB.ClassType.CabinBoy;
		if (!cityWithTavern) {
			guiComp.gameObject.SetActive(false);
		} else {
			TavernClassTabGUIComponent.TabGUIState state;
			if (comp.index == ClassTabSelected) {
				state = TavernClassTabGUIComponent.TabGUIState.Selected;
			} else if (comp.index == ClassTabHovered) {
				state = TavernClassTabGUIComponent.TabGUIState.Highlight;
			} else if (guiComp.Class == CrewClassDB.ClassType.Harpooner && HunterTabBlinking) {
				state = TavernClassTabGUIComponent.TabGUIState.Blinking;
			} else {
				state = TavernClassTabGUIComponent.TabGUIState.Unselected;
			}			
			guiComp.SetTabState(state);

			string tooltip = string.Empty;
			CrewClassDB cl = gameStaticDB.GetClassFromType(guiComp.Class);
			tooltip += GetFilledTooltip(tp_CLASSTAB_00, new string[] { cl.ClassNamePlural });
			guiComp.SetTooltipText(tooltip);
		}
		
	}

    /// <summary>
    /// Captain buttons use the captain highlight. Crew buttons light up only when both the index
    /// and the panel match the recorded highlight. Buttons that cannot move get the inactive
    /// sprite.
    /// </summary>
    private void UpdateTraitScroll(TaggedGUIComponent comp) {
        TavernTraitScrollGUIComponent guiComp = (TavernTraitScrollGUIComponent)comp.component;

        if (guiComp.IsCaptain) {
            if (IsCaptainScrollEnabled(guiComp.UIIndex)) {
				var sprite = guiComp.UIIndex == captainTraitScrollHighlight ? 
					Singleton<JournalGUISingleton>.Instance.ScrollSelectedButton :
					Singleton<JournalGUISingleton>.Instance.ScrollUnselectedButton;
                guiComp.Fill(sprite);				
            } else {
                guiComp.Fill(Singleton<JournalGUISingleton>.Instance.ScrollInactiveButton);
            }
        } else if (IsCrewScrollEnabled(guiComp.UIIndex, guiComp.ForHire)) {
			var sprite = guiComp.UIIndex == crewTraitScrollHighlight && guiComp.ForHire == crewTraitScrollForHireHighlight ? 
					Singleton<JournalGUISingleton>.Instance.ScrollSelectedButton :
					Singleton<JournalGUISingleton>.Instance.ScrollUnselectedButton;
            guiComp.Fill(sprite);
        } else {
			guiComp.Fill(Singleton<JournalGUISingleton>.Instance.ScrollInactiveButton);
		}
    }

	/// <summary>
	/// Redraws the captain panel from the session captain. crewLay is computed from the members
	/// hired in the session and passed to Fill truncated, while the lay tooltips round it; so 37.6
	/// shows 37 on the panel and 38% in the tooltips.
	/// </summary>
	private void UpdateCaptain(TaggedGUIComponent comp) {
		TavernCaptainGUIComponent guiComp = (TavernCaptainGUIComponent)comp.component;
		if (CaptainHidden) {
			comp.component.gameObject.SetActive(false);
		}
		transform.position = CrewShifted ? GUIPositionShifted : Vector3.zero;
		int lvl = Singleton<DBUtils>.Instance.GetCaptainLevel(SessionCaptain);
		float crewLay = Singleton<DBUtils>.Instance.GetCrewLay(SessionCrew.Members.Slinq().Where(m => m.Ownership == CrewMember.OwnershipType.Hired).ToList(), false);
		float sessionCaptainMaxHealth = Singleton<DBUtils>.Instance.GetCaptainMaxHealth(SessionCaptain);
		
		List<Sprite> skills = new List<Sprite>();
		// Skills are placed by their Slot in a list sized to the captain's skill slots. Unfilled
		// slots stay null, and skills whose Slot is past the end are left out.
		skills.Resize(Singleton<DBUtils>.Instance.GetCaptainSkillSlots(), null);
		for (int i = 0; i < SessionCaptain.ActiveSkills.Count; i++) {
			AssignedSkill s = SessionCaptain.ActiveSkills[i];
			if (s.Slot < skills.Count) {
				Sprite sk = Singleton<SkillsGUISingleton>.Instance.SmallUnselectedSkillLevelIcons[(int)s.Skill];
				skills[s.Slot] = sk;
			}
		}
		
		List<Sprite> traits = new List<Sprite>();
		SessionCaptain.Traits.Where(t => SessionCaptain.Traits.IndexOf(t) >= captainTraitScrollIndex).ToList().ForEach(t => traits.Add(Singleton<TraitGUISingleton>.Instance.GetIcon(t.Trait)));
		
		List<Sprite> states = new List<Sprite>();
		SessionCaptain.States.ForEach((s => states.Add(Singleton<StateGUISingleton>.Instance.GetIcon(s.State))));
		
		Sprite obj = null;
		if (SessionCaptain.OwnedObject != ObjectsDB.ObjectType.NoObject) {
			var objectIcon = Singleton<InventoryGUISingleton>.Instance.ObjectGUIElements.First(o => o.ObjectType == SessionCaptain.OwnedObject);
			obj = objectIcon.SmallUnselected;
		}
		int maxLvl = gameStaticDB.CaptainInfo.MaxLevel;
		// -1 marks the maximum level. Otherwise the XP figure is read from XPNeededForLevel at the
		// current level's index.
		int levelUpXp = lvl == maxLvl ? -1 : gameStaticDB.CaptainInfo.XPNeededForLevel[lvl];
		guiComp.Fill(SessionCaptain.Name, lvl, SessionCaptain.XP, levelUpXp, Singleton<DBUtils>.Instance.GetHarborCaptainPortrait(), Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCaptain.Cash, Mathf.RoundToInt(SessionCaptain.HP), Mathf.RoundToInt(sessionCaptainMaxHealth), 
			             Singleton<DBUtils>.Instance.GetCaptainWorkingSkillLevel(SessionCaptain, CrewClassDB.WorkingSkillType.Hunting), Singleton<DBUtils>.Instance.GetCaptainWorkingSkillLevel(SessionCaptain, CrewClassDB.WorkingSkillType.Sailing),
			             Singleton<DBUtils>.Instance.GetCaptainWorkingSkillLevel(SessionCaptain, CrewClassDB.WorkingSkillType.Science), Singleton<DBUtils>.Instance.GetCaptainWorkingSkillLevel(SessionCaptain, CrewClassDB.WorkingSkillType.Crafting),
			             (int)crewLay, skills, traits, states, obj);
		UpdateCaptainPortraitTooltip(guiComp);
		UpdateCaptainHPTooltip(guiComp);
		UpdateCaptainPrestigeTooltip(guiComp);
		UpdateCaptainLayTooltip(guiComp, crewLay);
		UpdateCaptainObjectTooltip(guiComp);
		UpdateCaptainStateTooltip(guiComp);
		UpdateCaptainTraitTooltip(guiComp);
		UpdateCaptainWorkingSkillTooltip(guiComp);
		UpdateCaptainSkillTooltip(guiComp);
		UpdateCaptainWhaleLay(guiComp, crewLay);

	}

	private void UpdatePrestigeUsedTooltip(TavernPrestigeUsedGUIComponent guiComp) {
		StringBuilder tooltip = new StringBuilder(50);
		tooltip.Append(GetFilledTooltip(tp_PRESTIGEUSED_00, new string[] { Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain).ToString() }));
		tooltip.Append("\n----\n");
		tooltip.Append(GetFilledTooltip(tp_PRESTIGEUSED_01, new string[] { Singleton<DBUtils>.Instance.GetPrestigeUsed(SessionCrew.Members).ToString() }));
		guiComp.UITextPrestige.GetComponent<TooltipComponent>().TooltipText = tooltip.ToString();
	}

	/// <summary>
	/// Shows prestige used by the session crew against the session captain's prestige.
	/// </summary>
	private void UpdatePrestigeUsed(TaggedGUIComponent comp) {
		TavernPrestigeUsedGUIComponent guiComp = (TavernPrestigeUsedGUIComponent)comp.component;
		int prestigeUsed = Singleton<DBUtils>.Instance.GetPrestigeUsed(SessionCrew.Members);
		int sessioncaptainPrestige = Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain);
		guiComp.Fill(prestigeUsed, sessioncaptainPrestige);
		UpdatePrestigeUsedTooltip(guiComp);
	}

	/// <summary>
	/// The date reads as day with its suffix, month name and year. The fixed name is used when the
	/// current city has no record.
	/// </summary>
	private void UpdateCalendar(TaggedGUIComponent comp) {
		string date = gameDB.CurrentTime.Day.ToString() + gameStaticDB.CalendarInfo.DaySuffixes[gameDB.CurrentTime.Day] + "  · " + gameStaticDB.CalendarInfo.MonthNames[gameDB.CurrentTime.Month] + "  · " + gameDB.CurrentTime.Year.ToString();
		CityDB city = gameStaticDB.GetCityRecord(gameDB.CurrentCity);
		string cityName = city != null ? city.Name : "Nantucket";
		HarborCalendarGUIComponent guiComp = (HarborCalendarGUIComponent)comp.component;
		guiComp.Fill(date, cityName);
		guiComp.FillTooltips(GetTooltip(tp_CALENDAR_01), GetTooltip(tp_CALENDAR_03));
	}

	/// <summary>
	/// Disabled while a harbor GUI is open or the highlight is Disabled. Otherwise it is active in
	/// frames with a hover, and deactivated in other frames, passing whether SailAwayHighlight is
	/// Blinking.
	/// </summary>
	private void UpdateSailAway(TaggedGUIComponent comp) {
		HarborSailAwayGUIComponent guiComp = (HarborSailAwayGUIComponent)comp.component;
		if (harborGameManager.gameState == HarborGameManager.HarborGameState.GUIOpened || SailAwayHighlight == BuildingHighlightType.Disabled) {
			guiComp.Disable();
			guiComp.SetTooltipText(string.Empty);
		} else {
			guiComp.SetTooltipText(GetTooltip(tp_SAILAWAY_00));
			if (IsSailAwayActive) {
				guiComp.Activate();
			} else {
				guiComp.Deactivate(SailAwayHighlight == BuildingHighlightType.Blinking);
			}
		}
	}

	/// <summary>
	/// Confirm buttons share one tooltip; Cancel index 1 and the other Cancel buttons each have
	/// their own.
	/// </summary>
	private void UpdateConfirmCancel(TaggedGUIComponent comp) {
		TavernOKCancelButtonGUIComponent guiComp = (TavernOKCancelButtonGUIComponent)comp.component;
		if(CantClose) {
			guiComp.ChangeBack(Singleton<TavernGUISingleton>.Instance.DisabledConfirmCancelButtonBackground);
			guiComp.ChangeTextColor(Singleton<TavernGUISingleton>.Instance.InactiveTextColor);
		}
		else {
			guiComp.ChangeBack(HighlightObject == guiComp.gameObject && !CantClose ? Singleton<TavernGUISingleton>.Instance.ActiveConfirmCancelButtonBackground : Singleton<TavernGUISingleton>.Instance.InactiveConfirmCancelButtonBackground);
			guiComp.ChangeTextColor(HighlightObject == guiComp.gameObject && !CantClose ? Singleton<TavernGUISingleton>.Instance.SelectedTextColor : Singleton<TavernGUISingleton>.Instance.UnselectedTextColor);
		}
		
		string tooltip = string.Empty;
		if (guiComp.buttonType == TavernOKCancelButtonGUIComponent.ButtonType.Confirm) {
			tooltip += GetTooltip(tp_CONFIRMTAVERN_00);
		} else if (guiComp.UIIndex == 1) {
			tooltip += GetTooltip(tp_CONFIRMTAVERN_01);
		} else {
			tooltip += GetTooltip(tp_CONFIRMTAVERN_02);
		}
		guiComp.SetTooltipText(tooltip);
	}

	/// <summary>
	/// Harbor help needs tutorial mode off, a popup manager that allows pausing, and the harbor
	/// background as the active item.
	/// </summary>
	private bool CanOpenTutorialPopup() {
		return !gameDB.Tutorial
			&& popupManager.CanPause()
			&& harborGameManager.activeItem == HarborBackgroundController.HarborItem.Background;
	}

	/// <summary>
	/// Index 0 follows CanOpenTutorialPopup; other indices depend only on tutorial mode.
	/// </summary>
	private void UpdateHelp(TaggedGUIComponent comp) {
		TavernHelpGUIComponent guiComp = (TavernHelpGUIComponent)comp.component;

		if (guiComp.UIIndex == 0) {
			if (!CanOpenTutorialPopup()) {
				guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
				guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
			} else {
				guiComp.Change(HighlightObject == guiComp.gameObject ? 
					Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : 
					Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
				guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
			}
		} else {
			if (gameDB.Tutorial) {
				guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
				guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
			} else {
				guiComp.Change(HighlightObject == guiComp.gameObject ? 
					Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : 
					Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
				guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
			}
		}
	}

	/// <summary>
	/// Drawn disabled while the main menu is showing.
	/// </summary>
	private void UpdateMenu(TaggedGUIComponent comp) {
		TavernPauseMenuGUIComponent guiComp = (TavernPauseMenuGUIComponent)comp.component;
		if(MainMenu.GUIObjects.First().activeInHierarchy) {
			guiComp.ChangeSprite(Singleton<TavernGUISingleton>.Instance.MenuBackDisabled);
			guiComp.ChangeTextColor(Singleton<TavernGUISingleton>.Instance.MenuTextColorDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_CALENDAR_15));
		}
		else {
			guiComp.ChangeSprite(HighlightObject == guiComp.gameObject ? Singleton<TavernGUISingleton>.Instance.MenuBackSelected : Singleton<TavernGUISingleton>.Instance.MenuBackUnselected);
			guiComp.ChangeTextColor(HighlightObject == guiComp.gameObject ? Singleton<TavernGUISingleton>.Instance.MenuTextColorSelected : Singleton<TavernGUISingleton>.Instance.MenuTextColorUnselected);
			guiComp.SetTooltipText(GetTooltip(tp_CALENDAR_14));
		}
	}

	/// <summary>
	/// First VIP among the filled fired slots of the session, or null if there is none.
	/// </summary>
	private CrewMember GetFiredVip() {
		var selectedCrews = SessionData.FiredCrew
			.Where(c => c.CrewMember != -1)
			.Select(c => SessionCrew.GetCrewMemberFromID(c.CrewMember));
		return selectedCrews.FirstOrDefault(m => m.VipStatus == CrewMember.VipType.Vip);
	}

	/// <summary>
	/// The popup object's active state mirrors confirmPopupOpened, and its title is formatted with
	/// the VIP's name.
	/// </summary>
	private void UpdateConfirmPopup(TaggedGUIComponent comp) {
		TavernConfirmPopupGUIComponent guiComp = (TavernConfirmPopupGUIComponent)comp.component;
		comp.component.gameObject.SetActive(confirmPopupOpened);
		if (confirmPopupOpened) {
			var vip = GetFiredVip();
			if (vip != null) {
				guiComp.ChangeText(string.Format(Singleton<TavernGUISingleton>.Instance.ConfirmPopupTitle, vip.Name));
			}
		}
	}

	/// <summary>
	/// Picks the fire/hire tooltip. For Hire the cases are no selection, a full crew, a member who
	/// cannot be hired, a re-hire of someone gameDB lists as hired, or a plain hire. For Fire the
	/// cases are no selection, letting go someone hired this session, or firing a member, with an
	/// extra line when gameDB lists them as hired.
	/// </summary>
	private void UpdateFireHireTooltip(TavernFireHireButtonGUIComponent guiComp, CrewMember member, CrewMember dbMember, bool hire, bool alreadyMoved) {
		StringBuilder tooltip = new StringBuilder(50);
		if (hire) {
			if (ForHireSelectedComponent == null || ForHireSelectedComponent.CrewMember == -1) {
				tooltip.Append(GetTooltip(tp_HIREFIRE_04));
			} else if (SessionHiredCrew.Count == SessionMaxHiredCrew) {
				tooltip.Append(GetTooltip(tp_HIREFIRE_01));
				tooltip.Append("\n----\n");
				tooltip.Append(GetTooltip(tp_HIREFIRE_03));
			} else if (!Singleton<DBUtils>.Instance.CanBeHired(member, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members)) {
				tooltip.Append(GetTooltip(tp_HIREFIRE_01));
				tooltip.Append("\n----\n");
				tooltip.Append(GetTooltip(tp_HIREFIRE_02));
			} else if (alreadyMoved) {
				tooltip.Append(GetTooltip(tp_HIREFIRE_07));
				if (dbMember != null && dbMember.Ownership == CrewMember.OwnershipType.Hired) {
					tooltip.AppendLine();
					tooltip.Append(GetTooltip(tp_HIREFIRE_09));
				}
			} else {
				tooltip.Append(GetTooltip(tp_HIREFIRE_00));
			}
		} else {
			if (HiredSelectedComponent == null || HiredSelectedComponent.CrewMember == -1) {
				tooltip.Append(GetTooltip(tp_HIREFIRE_04));
			} else if (alreadyMoved) {
				tooltip.Append(GetTooltip(tp_HIREFIRE_06));
			} else {
				tooltip.Append(GetTooltip(tp_HIREFIRE_05));
				if (dbMember != null && dbMember.Ownership == CrewMember.OwnershipType.Hired) {
					tooltip.AppendLine();
					tooltip.Append(GetTooltip(tp_HIREFIRE_08));
				}
			}
		}
		guiComp.SetTooltipText(tooltip.ToString());
	}

	/// <summary>
	/// Shows the inactive look and no prestige bonus when the action is impossible. Otherwise the
	/// text follows gameDB ownership: let go with no prestige shown, fire with the prestige bonus,
	/// or re-hire with its bonus, matching the EventsPrestige changes in FireCrew and HireCrew. The
	/// active look is set last, highlighted when hovered.
	/// </summary>
	private void UpdateFireHire(TaggedGUIComponent comp) {
		TavernFireHireButtonGUIComponent guiComp = (TavernFireHireButtonGUIComponent)comp.component;
		bool isHighlight = this.HighlightObject == guiComp.gameObject;
		if (guiComp.buttonType == TavernFireHireButtonGUIComponent.ButtonType.Fire) {
			if (HiredSelectedComponent == null) {
				guiComp.ChangeBack(Singleton<TavernGUISingleton>.Instance.FireHireInactive);
				guiComp.ChangeTextColor(Singleton<TavernGUISingleton>.Instance.InactiveTextColor);
				guiComp.ChangeText(Singleton<TavernGUISingleton>.Instance.FireButtonText);
				UpdateFireHireTooltip(guiComp, null, null, false, false);
				guiComp.RemovePrestigeBonus();
				return;
			}
			CrewMember member = SessionCrew.GetCrewMemberFromID(HiredSelectedComponent.CrewMember);
			CrewMember dbMember = gameDB.Crew.GetCrewMemberFromID(HiredSelectedComponent.CrewMember);
			if (!Singleton<DBUtils>.Instance.CanBeFired(member) || IDOnlyForcedCrew != -1) {
				guiComp.ChangeBack(Singleton<TavernGUISingleton>.Instance.FireHireInactive);
				guiComp.ChangeTextColor(Singleton<TavernGUISingleton>.Instance.InactiveTextColor);
				guiComp.ChangeText(Singleton<TavernGUISingleton>.Instance.FireButtonText);
				UpdateFireHireTooltip(guiComp, null, null, false, false);
				guiComp.RemovePrestigeBonus();
				return;
			}
			if (dbMember.Ownership == CrewMember.OwnershipType.Available) {
				guiComp.ChangeText(Singleton<TavernGUISingleton>.Instance.LetGoButtonText);
				guiComp.RemovePrestigeBonus();
			} else {
				guiComp.ChangeText(Singleton<TavernGUISingleton>.Instance.FireButtonText);
				guiComp.ChangePrestigeBonus(Singleton<TavernGUISingleton>.Instance.FirePrestigeBonusText, isHighlight ? Singleton<TavernGUISingleton>.Instance.ActivePrestigeBonusTextColor : Singleton<TavernGUISingleton>.Instance.InactivePrestigeBonusTextColor, isHighlight ? Singleton<TavernGUISingleton>.Instance.ActivePrestigeBonusIcon : Singleton<TavernGUISingleton>.Instance.InactivePrestigeBonusIcon);
			}
			bool alreadyMoved = dbMember.Ownership == CrewMember.OwnershipType.Available ? true : false;
			UpdateFireHireTooltip(guiComp, member, dbMember, false, alreadyMoved);
		} else {
			if (ForHireSelectedComponent == null) {
				guiComp.ChangeBack(Singleton<TavernGUISingleton>.Instance.FireHireInactive);
				guiComp.ChangeTextColor(Singleton<TavernGUISingleton>.Instance.InactiveTextColor);
				guiComp.ChangeText(Singleton<TavernGUISingleton>.Instance.HireButtonText);
				UpdateFireHireTooltip(guiComp, null, null, true, false);
				guiComp.RemovePrestigeBonus();
				return;
			}
			CrewMember member = SessionCrew.GetCrewMemberFromID(ForHireSelectedComponent.CrewMember);
			CrewMember dbMember = gameDB.Crew.GetCrewMemberFromID(ForHireSelectedComponent.CrewMember);
			if (!Singleton<DBUtils>.Instance.CanBeHired(member, Singleton<DBUtils>.Instance.GetPrestige(SessionCaptain), SessionCrew.Members) || SessionHiredCrew.Count == SessionMaxHiredCrew || (IDOnlyForcedCrew != -1 && member.ID != IDOnlyForcedCrew)) {
				guiComp.ChangeBack(Singleton<TavernGUISingleton>.Instance.FireHireInactive);
				guiComp.ChangeTextColor(Singleton<TavernGUISingleton>.Instance.InactiveTextColor);
				guiComp.ChangeText(Singleton<TavernGUISingleton>.Instance.HireButtonText);
				UpdateFireHireTooltip(guiComp, null, null, true, false);
				guiComp.RemovePrestigeBonus();
				return;
			}
			if (dbMember.Ownership == CrewMember.OwnershipType.Hired) {
				guiComp.ChangeText(Singleton<TavernGUISingleton>.Instance.ReHireButtonText);
				guiComp.ChangePrestigeBonus(Singleton<TavernGUISingleton>.Instance.RehirePrestigeBonusText, isHighlight ? Singleton<TavernGUISingleton>.Instance.ActivePrestigeBonusTextColor : Singleton<TavernGUISingleton>.Instance.InactivePrestigeBonusTextColor, isHighlight ? Singleton<TavernGUISingleton>.Instance.ActivePrestigeBonusIcon : Singleton<TavernGUISingleton>.Instance.InactivePrestigeBonusIcon);
			} else {
				guiComp.ChangeText(Singleton<TavernGUISingleton>.Instance.HireButtonText);
				guiComp.RemovePrestigeBonus();
			}
			bool alreadyMoved = dbMember.Ownership == CrewMember.OwnershipType.Hired ? true : false;
			UpdateFireHireTooltip(guiComp, member, dbMember, true, alreadyMoved);
		}
		guiComp.ChangeBack(isHighlight ? Singleton<TavernGUISingleton>.Instance.FireHireSelected : Singleton<TavernGUISingleton>.Instance.FireHireUnselected);
		guiComp.ChangeTextColor(isHighlight ? Singleton<TavernGUISingleton>.Instance.SelectedTextColor : Singleton<TavernGUISingleton>.Instance.UnselectedTextColor);
	}		

	/// <summary>
	/// Both detail panels depend on the two selections, as do the dice and the trait scroll
	/// buttons.
	/// </summary>
	private void SetDetailComponentsDirty() {
		TaggedGUIComponent cdForHire = GetGUIComponentByIDandIndex((int)TavernGUIType.CrewDetailForHire);
		cdForHire.component.SetDirty(true);
		TaggedGUIComponent cdHired = GetGUIComponentByIDandIndex((int)TavernGUIType.CrewDetailHired);
		cdHired.component.SetDirty(true);
		SetComponentsDirty(TavernGUIType.DiceForHire);
		SetComponentsDirty(TavernGUIType.DiceHired);
		SetComponentsDirty(TavernGUIType.TraitScroll);
	}

	/// <summary>
	/// Redraws the crew entries and most panels directly instead of waiting for dirty flags. The
	/// fire/hire button is only marked dirty.
	/// </summary>
	protected override void UpdateAllGUIComponents() {		
		foreach (CrewUIData ui in SessionData.AvailableCrew) {
			UpdateCrewUIData(ui);
		}
		foreach (CrewUIData ui in SessionData.HiredCrew) {
			UpdateCrewUIData(ui);
		}
		foreach (CrewUIData ui in SessionData.FiredCrew) {
			UpdateCrewUIData(ui);
		}
		List<TaggedGUIComponent> diceForHire = GetGUIComponentsByID((int)TavernGUIType.DiceForHire);
		diceForHire.ForEach(c => UpdateGUIComponent(c));
		List<TaggedGUIComponent> diceHired = GetGUIComponentsByID((int)TavernGUIType.DiceHired);
		diceHired.ForEach(c => UpdateGUIComponent(c));
		List<TaggedGUIComponent> diceCaptain = GetGUIComponentsByID((int)TavernGUIType.CaptainDice);
		diceCaptain.ForEach(c => UpdateGUIComponent(c));
		List<TaggedGUIComponent> captain = GetGUIComponentsByID((int)TavernGUIType.CaptainPanel);
		captain.ForEach(c => UpdateGUIComponent(c));
		List<TaggedGUIComponent> confirm = GetGUIComponentsByID((int)TavernGUIType.ConfirmPopup);
		confirm.ForEach(c => UpdateGUIComponent(c));
		TaggedGUIComponent calComp = GetGUIComponentByIDandIndex((int)TavernGUIType.Calendar);
		UpdateGUIComponent(calComp);
		TaggedGUIComponent cdForHire = GetGUIComponentByIDandIndex((int)TavernGUIType.CrewDetailForHire);
		UpdateGUIComponent(cdForHire);
		TaggedGUIComponent cdHired = GetGUIComponentByIDandIndex((int)TavernGUIType.CrewDetailHired);
		UpdateGUIComponent(cdHired);
		List<TaggedGUIComponent> traitScroll = GetGUIComponentsByID((int)TavernGUIType.TraitScroll);
		traitScroll.ForEach(t => UpdateGUIComponent(t));
		List<TaggedGUIComponent> mainMenu = GetGUIComponentsByID((int)TavernGUIType.MainMenuButton);
		mainMenu.ForEach(c => UpdateGUIComponent(c));
		List<TaggedGUIComponent> classTabs = GetGUIComponentsByID((int)TavernGUIType.ClassTab);
		foreach (TaggedGUIComponent comp in classTabs) {
			UpdateGUIComponent(comp);
		}
		SetComponentsDirty(TavernGUIType.FireHireButton);
	}

	/// <summary>
	/// Creates one entry per hired crew box component, then binds IDs from SessionHiredCrew.
	/// </summary>
	private void InitHiredCrew() {
		SessionData.HiredCrew.Clear();
		List<TaggedGUIComponent> crewComps = GetGUIComponentsByID((int)TavernGUIType.CrewMemberHired, true);
		foreach (TaggedGUIComponent comp in crewComps) {
			SessionData.HiredCrew.Add(new CrewUIData(comp, -1));
		}
		BindHiredCrew();
	}

	/// <summary>
	/// Slot i gets SessionHiredCrew[i], and slots past the end of the list get -1. IDs beyond the
	/// slot count have no box.
	/// </summary>
	private void BindHiredCrew() {
		for (int i = 0; i < SessionData.HiredCrew.Count; i++) {
			if (i < SessionHiredCrew.Count) {
				SessionData.HiredCrew[i].CrewMember = SessionHiredCrew[i];
			} else {
				SessionData.HiredCrew[i].CrewMember = -1;
			}
			
		}
	}

	private void InitFiredCrew() {
		SessionData.FiredCrew.Clear();
		List<TaggedGUIComponent> crewComps = GetGUIComponentsByID((int)TavernGUIType.CrewSlotFired, true);
		foreach (TaggedGUIComponent comp in crewComps) {
			SessionData.FiredCrew.Add(new CrewUIData(comp, -1));
		}
		BindFiredCrew();
	}

	/// <summary>
	/// Fills the fired slots in crew order with members marked Fired and empties the rest. There
	/// must be at least as many fired slots as fired members, or the index runs past the list.
	/// </summary>
	private void BindFiredCrew() {
		int pos = 0;
		foreach (var c in SessionCrew.Members) {
			if (c.Ownership == CrewMember.OwnershipType.Fired) {
				SessionData.FiredCrew[pos++].CrewMember = c.ID;
			}
		}
		for (; pos < SessionData.FiredCrew.Count; pos++) {
			SessionData.FiredCrew[pos].CrewMember = -1;
		}
	}

	private void InitForHireCrew() {
		SessionData.AvailableCrew.Clear();
		List<TaggedGUIComponent> crewComps = GetGUIComponentsByID((int)TavernGUIType.CrewMemberForHire, true);
		foreach (TaggedGUIComponent comp in crewComps) {
			SessionData.AvailableCrew.Add(new CrewUIData(comp, -1));
		}
		BindForHireCrew();
	}

	/// <summary>
	/// For-hire slots show the Available members of the selected tab's class in the current city,
	/// in the order SessionCrew returns them. Members beyond the slot count are not shown, and
	/// remaining slots get -1.
	/// </summary>
	private void BindForHireCrew() {
		TaggedGUIComponent comp = GetGUIComponentByIDandIndex((int)TavernGUIType.ClassTab, ClassTabSelected);
		TavernClassTabGUIComponent classTab = (TavernClassTabGUIComponent)comp.component;
		CrewClassDB.ClassType classType = classTab.Class;
		CrewMember[] crews = SessionCrew.GetCrewMembersByClassAndOwnershipSortedByXP(classType, CrewMember.OwnershipType.Available, gameDB.CurrentCity);

		for (int i = 0; i < SessionData.AvailableCrew.Count; i++) {
			if (i < crews.Length) {
				SessionData.AvailableCrew[i].CrewMember = crews[i].ID;
			} else {
				SessionData.AvailableCrew[i].CrewMember = -1;
			}
		}
	}

	private void InitCaptain() {		
		TaggedGUIComponent comp = GetGUIComponentByIDandIndex((int)TavernGUIType.CaptainPanel);
		UpdateCaptain(comp);
	}

	private void InitPrestige() {
		TaggedGUIComponent comp = GetGUIComponentByIDandIndex((int)TavernGUIType.PrestigeUsed);
		UpdatePrestigeUsed(comp);
	}

	/// <summary>
	/// The for-hire selection always restarts at the first slot, or at none when that slot is empty
	/// or a member is forced. The hired selection is kept unless it is missing or its slot became
	/// empty; then it falls back to the first hired slot, even if that slot is empty too.
	/// </summary>
	private void SelectFirstCrew() {
		if (SessionData.AvailableCrew[0].CrewMember != -1 && IDOnlyForcedCrew == -1) {
			ForHireSelectedComponent = SessionData.AvailableCrew[0];
		} else {
			ForHireSelectedComponent = null;
		}
		if (HiredSelectedComponent == null || HiredSelectedComponent.CrewMember == -1) {
			HiredSelectedComponent = SessionData.HiredCrew[0];
		}		
	}

	/// <summary>
	/// The crew and captain are deep-copied and the hired list is copied into a new List, so edits
	/// do not touch gameDB until SaveCrewDB runs.
	/// </summary>
	private void LoadCrewDB() {
		SessionCrew = Utils.DeepCopy(gameDB.Crew);
		SessionCaptain = Utils.DeepCopy(gameDB.Captain);
		SessionHiredCrew = new List<int>(gameDB.HiredCrew);
		SessionMaxHiredCrew = Singleton<DBUtils>.Instance.GetShipMaxCrew();
	}

	/// <summary>
	/// Replaces the gameDB references with the session objects themselves.
	/// </summary>
	private void SaveCrewDB() {
		gameDB.Crew = SessionCrew;
		gameDB.Captain = SessionCaptain;
		gameDB.HiredCrew = SessionHiredCrew;
	}

	private void InitCalendar() {
		TaggedGUIComponent comp = GetGUIComponentByIDandIndex((int)TavernGUIType.Calendar);
		UpdateGUIComponent(comp);

	}

	/// <summary>
	/// Order matters here. The session must be loaded before any binding, ClassTabSelected must be
	/// set before BindForHireCrew reads it, and the hired entries must exist before SelectFirstCrew
	/// indexes them. Selections are nulled so SelectFirstCrew picks fresh ones, and the hover and
	/// dice sentinels are reset before the full redraw.
	/// </summary>
	protected override void Init() {
		LoadCrewDB();
		SessionData = new UIData();
		ClassTabSelected = 0;
		InitHiredCrew();
		InitForHireCrew();
		InitFiredCrew();
		InitCaptain();
		InitPrestige();
		ForHireSelectedComponent = null;
		HiredSelectedComponent = null;
		SelectFirstCrew();
		DiceHighlightTime = float.MaxValue;
		DiceHovered = -1;
		captainTraitScrollHighlight = -1;
		crewTraitScrollHighlight = -1;
		UpdateAllGUIComponents();
	}

	/// <summary>
	/// Runs after the frame's input callbacks. It redraws and clears every per-frame hover state,
	/// so highlights vanish in the first frame without hover events. During a drag or a timed dice
	/// hover, it redraws each frame without clearing that state.
	/// </summary>
	private void LateUpdate() {
		if (IsSailAwayActive) {
			SetComponentsDirty(TavernGUIType.SailAwayButton);
		}
		IsSailAwayActive = false;
		if (HighlightObject != null) {
			HighlightObject = null;
			SetComponentsDirty(TavernGUIType.ConfirmCancelButton);
			SetComponentsDirty(TavernGUIType.FireHireButton);
			SetComponentsDirty(TavernGUIType.MainMenuButton);
			SetComponentsDirty(TavernGUIType.HelpButton);
		}
		if (ForHireHoveredComponent != null) {
			ForHireHoveredComponent = null;
			SetComponentsDirty(TavernGUIType.CrewMemberForHire);
		}
		if (HiredHoveredComponent != null) {
			HiredHoveredComponent = null;
			SetComponentsDirty(TavernGUIType.CrewMemberHired);
		}
		if (FiredHoveredComponent != null) {
			FiredHoveredComponent = null;
			SetComponentsDirty(TavernGUIType.CrewSlotFired);
		}
		if (DragSourceComponent != null) {
			SetComponentsDirty(TavernGUIType.CrewMemberForHire);
			SetComponentsDirty(TavernGUIType.CrewMemberHired);
			SetComponentsDirty(TavernGUIType.CrewSlotFired);
		}
		if (ClassTabHovered != -1) {
			ClassTabHovered = -1;
			SetComponentsDirty(TavernGUIType.ClassTab);
		}
		if (DiceHighlightTime != float.MaxValue) {
			SetComponentsDirty(TavernGUIType.DiceForHire);
			SetComponentsDirty(TavernGUIType.DiceHired);
			SetComponentsDirty(TavernGUIType.CaptainDice);
		}		
	}
}
