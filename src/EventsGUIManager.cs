/*
 * Drives a two-stage event dialog. ShowPopup1 picks the title layout whose option count matches
 * the event and resets the per-option enabled flags. The ShowOptionPopup1 overloads then fill each
 * option with an icon and numbers, and ShowPopup2 with the ShowEffect methods fills the result
 * panel. Hover and click handlers only record a selection, a close request or a highlight flag and
 * mark components dirty. LateUpdate then passes the selection or the close to Events2Manager and
 * clears the one-frame highlights. Components are addressed by numeric GUI IDs equal to the
 * EventsGUIType values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class EventsGUIManager : GUIManager
{
	public enum EventGUIState
	{
		Hidden = 0,
		Popup1 = 1,
		Popup2 = 2
	}

	/// <summary>
	/// The numeric values are the GUI IDs passed below to GetGUIComponentsByID,
	/// GetGUIComponentByIDandIndex and SetComponentsDirty, for example 1 for option buttons and 3
	/// for the popup-2 close button.
	/// </summary>
	public enum EventsGUIType
	{
		EventTitle = 0,
		EventOption = 1,
		EventPopup2 = 2,
		EventPopup2CloseButton = 3,
		EventEffect2 = 4,
		Help = 5
	}

	/// <summary>
	/// Read only in this class; it makes options blink, and the close button blinks too while it is
	/// not highlighted.
	/// </summary>
	public bool BlinkOptions;

	public List<GameObject> BlinkFirstPopups;

	public List<GameObject> BlinkSecondPopups;

	/// <summary>
	/// Not serialized, so it starts at Hidden (0). ShowPopup1 sets Popup1, the event overload of
	/// ShowPopup2 sets Popup2, and closing popup 2 in LateUpdate sets it back to Hidden.
	/// </summary>
	[NonSerialized]
	public EventGUIState EventState;

	private EventTitleGUIComponent activePopup;

	/// <summary>
	/// The option button under the mouse, compared by GameObject in UpdateOption; null when no
	/// option is hovered.
	/// </summary>
	private GameObject highlightedOption;

	/// <summary>
	/// One flag per option slot, indexed by UIIndex. ShowPopup1 rebuilds it all false, so an option
	/// stays unclickable until a ShowOptionPopup1 call enables it.
	/// </summary>
	private List<bool> enabledOptions;

	private Events2Manager events2Manager;

	private EventsData eventsDB;

	/// <summary>
	/// Set by a click and consumed in LateUpdate, so the close reaches Events2Manager after the
	/// frame's input handling.
	/// </summary>
	private bool closePopup2;

	/// <summary>
	/// Highlight flags last one frame: LateUpdate clears them, so they stay on only while hover
	/// keeps setting them again.
	/// </summary>
	private bool closePopup2Highlight;

	private bool helpHighlight;

	private SimulationEventManager simEventManager;

	private TutorialPopupManager tutorialPopupManager;

	/// <summary>
	/// -1 means no selection is pending; OnClick stores the clicked index and LateUpdate forwards
	/// it and resets it to -1.
	/// </summary>
	private int selectedOption = -1;

	/// <summary>
	/// Tooltip keys are hashed once and looked up through GetTooltip in UpdateHelp.
	/// </summary>
	private int tp_HELP_00 = "HELP_00".GetHashCode();

	private int tp_HELP_01 = "HELP_01".GetHashCode();

	/// <summary>
	/// Looks up the scene managers once, then Init hides every popup so the dialog starts closed.
	/// </summary>
	private void Start()
	{
		events2Manager = UnityEngine.Object.FindObjectOfType<Events2Manager>();
		eventsDB = UnityEngine.Object.FindObjectOfType<EventsData>();
		simEventManager = UnityEngine.Object.FindObjectOfType<SimulationEventManager>();
		tutorialPopupManager = UnityEngine.Object.FindObjectOfType<TutorialPopupManager>();
		Init();
	}

	/// <summary>
	/// ev.Options.Length chooses the layout; a three-option event uses the title component whose
	/// NumberOptions is 3. optionNumber sizes enabledOptions, so this must run before any
	/// ShowOptionPopup1 call for the event.
	/// </summary>
	public void ShowPopup1(EventInfo2 ev, int optionNumber)
	{
		activePopup = null;
		List<TaggedGUIComponent> gUIComponentsByID = GetGUIComponentsByID(0, sortByIndex: false);
		foreach (TaggedGUIComponent item in gUIComponentsByID)
		{
			EventTitleGUIComponent eventTitleGUIComponent = (EventTitleGUIComponent)item.component;
			if (eventTitleGUIComponent.NumberOptions == ev.Options.Length)
			{
				activePopup = eventTitleGUIComponent;
				break;
			}
		}
		activePopup.gameObject.SetActive(true);
		EventSubCategory eventSubCategory = eventsDB.GetEventSubCategory(ev.SubCategory);
		activePopup.Fill(ev.Description, eventSubCategory.Image);
		enabledOptions = new List<bool>();
		// new bool[optionNumber] appends optionNumber false entries, so every option starts
		// disabled.
		enabledOptions.AddRange(new bool[optionNumber]);
		SetComponentsDirty(1);
		EventState = EventGUIState.Popup1;
		ShowGUI();
	}

	/// <summary>
	/// All public overloads end here. The chance is passed as the right number, and the icon and
	/// left number carry the overload's own value; -1 is passed where an overload has no count.
	/// </summary>
	private void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, Sprite iconLeft, int numLeft, int numRight)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(1, index);
		EventOptionGUIComponent eventOptionGUIComponent = (EventOptionGUIComponent)gUIComponentByIDandIndex.component;
		eventOptionGUIComponent.Fill(option.Description, numRight, numLeft, iconLeft);
		eventOptionGUIComponent.SetTooltip(tooltip);
		// index must be below the optionNumber given to ShowPopup1, or the list assignment throws.
		enabledOptions[index] = active;
	}

	/// <summary>
	/// Shows no icon; chance defaults to -1 when the caller gives none.
	/// </summary>
	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, int chance = -1)
	{
		ShowOptionPopup1(option, index, tooltip, active, null, -1, chance);
	}

	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, CrewClassDB.ClassType Class, int chance)
	{
		CrewClassDB classFromType = gameStaticDB.GetClassFromType(Class);
		ShowOptionPopup1(option, index, tooltip, active, classFromType.Icons[0], -1, chance);
	}

	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, CrewClassDB.WorkingSkillType WorkingSkill, int classLevel, int chance)
	{
		// The working skill's integer value is cast to a class type to pick that class's first
		// icon, and classLevel goes in the left number.
		int num = (int)WorkingSkill;
		CrewClassDB classFromType = gameStaticDB.GetClassFromType((CrewClassDB.ClassType)num);
		ShowOptionPopup1(option, index, tooltip, active, classFromType.Icons[0], classLevel, chance);
	}

	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, SkillsDB.SkillLevelType Skill, int chance)
	{
		// The skill's integer value indexes the small skill-level icon array.
		ShowOptionPopup1(option, index, tooltip, active, Singleton<SkillsGUISingleton>.Instance.SmallSelectedSkillLevelIcons[(int)Skill], -1, chance);
	}

	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, CrewTraitSpecsDB.CrewTraitType Trait, int chance)
	{
		ShowOptionPopup1(option, index, tooltip, active, Singleton<TraitGUISingleton>.Instance.GetIcon(Trait), -1, chance);
	}

	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, CrewStateSpecsDB.CrewStateType State, int chance)
	{
		ShowOptionPopup1(option, index, tooltip, active, Singleton<StateGUISingleton>.Instance.GetIcon(State), -1, chance);
	}

	/// <summary>
	/// cash appears as the left number beside the cash icon.
	/// </summary>
	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, int cash, int chance)
	{
		ShowOptionPopup1(option, index, tooltip, active, Singleton<ResourcesGUISingleton>.Instance.CashIcon, cash, chance);
	}

	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, ShipDB.ResourceType resource, int barrels, int chance)
	{
		ShowOptionPopup1(option, index, tooltip, active, Singleton<ResourcesGUISingleton>.Instance.GetIcon(resource, false), barrels, chance);
	}

	public void ShowOptionPopup1(EventOption2 option, int index, string tooltip, bool active, ShipsDB.ShipUpgradeType upgrade, int level, int chance)
	{
		ShipUpgradeGUIElements gUIElements = Singleton<ShipUpgradesGUISingleton>.Instance.GetGUIElements(upgrade);
		ShowOptionPopup1(option, index, tooltip, active, gUIElements.InShipSelected, level, chance);
	}

	/// <summary>
	/// Activates only popup-2 layout 0; it neither fills it nor changes EventState.
	/// </summary>
	public void ShowPopup2()
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(2, 0);
		gUIComponentByIDandIndex.component.gameObject.SetActive(true);
	}

	public void ShowPopup2(string description, string effectText)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(2, 0);
		gUIComponentByIDandIndex.component.gameObject.SetActive(true);
		EventPopup2GUIComponent eventPopup2GUIComponent = (EventPopup2GUIComponent)gUIComponentByIDandIndex.component;
		eventPopup2GUIComponent.Fill(description, null, effectText);
	}

	public void ShowPopup2(string description, ShipDB.ResourceType resource, string effectText)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(2, 0);
		gUIComponentByIDandIndex.component.gameObject.SetActive(true);
		EventPopup2GUIComponent eventPopup2GUIComponent = (EventPopup2GUIComponent)gUIComponentByIDandIndex.component;
		Sprite icon = Singleton<ResourcesGUISingleton>.Instance.GetIcon(resource, false);
		eventPopup2GUIComponent.Fill(description, icon, effectText);
	}

	public void ShowPopup2(string description, CrewMember member, string effectText)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(2, 0);
		gUIComponentByIDandIndex.component.gameObject.SetActive(true);
		EventPopup2GUIComponent eventPopup2GUIComponent = (EventPopup2GUIComponent)gUIComponentByIDandIndex.component;
		CrewClassDB classFromType = gameStaticDB.GetClassFromType(member.Class);
		// healthRatio is current HP over the member's maximum health; the same calculation appears
		// in the CrewMember overload of ShowEffect.
		float healthRatio = member.HP / Singleton<DBUtils>.Instance.GetMemberMaxHealth(member);
		float d = 1f;
		Sprite icon = classFromType.Icons[0];
		eventPopup2GUIComponent.Fill(description, member.Name, icon, Singleton<DBUtils>.Instance.GetCrewMemberLevel(member), healthRatio, d, effectText);
	}

	/// <summary>
	/// Fills effect slot index with the resource list and builds a tooltip with one line per
	/// nonzero change.
	/// </summary>
	public void ShowEffect(int index, List<int> resourceChanges)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(4, index);
		EventPopup2EffectGUIComponent eventPopup2EffectGUIComponent = (EventPopup2EffectGUIComponent)gUIComponentByIDandIndex.component;
		eventPopup2EffectGUIComponent.Fill(resourceChanges);
		StringBuilder stringBuilder = new StringBuilder(100);
		string[] names = EnumUtil<ShipDB.ResourceType>.GetNames();
		// Entry i is named by the ResourceType name with ordinal i, so the list must not be longer
		// than the enum's name array. For the list {0, 4}, index 0 is skipped and one line is
		// written: the signed 4, a space, the second enum name and " barrels".
		for (int i = 0; i < resourceChanges.Count; i++)
		{
			if (resourceChanges[i] != 0)
			{
				stringBuilder.Append(Utils.GetSignedNumber(resourceChanges[i])).Append(" ").Append(names[i])
					.Append(" barrels")
					.Append("\n");
			}
		}
		// Each appended line ends in a newline; the builder is trimmed at its end before the
		// tooltip is set.
		eventPopup2EffectGUIComponent.SetTooltip(stringBuilder.TrimEnd().ToString());
	}

	public void ShowEffect(int index, Sprite icon, string effectText)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(4, index);
		EventPopup2EffectGUIComponent eventPopup2EffectGUIComponent = (EventPopup2EffectGUIComponent)gUIComponentByIDandIndex.component;
		eventPopup2EffectGUIComponent.Fill(icon, effectText);
		eventPopup2EffectGUIComponent.SetTooltip(effectText);
	}

	public void ShowEffect(int index, CrewMember member, string effectText)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(4, index);
		EventPopup2EffectGUIComponent eventPopup2EffectGUIComponent = (EventPopup2EffectGUIComponent)gUIComponentByIDandIndex.component;
		CrewClassDB classFromType = gameStaticDB.GetClassFromType(member.Class);
		float healthRatio = member.HP / Singleton<DBUtils>.Instance.GetMemberMaxHealth(member);
		float d = 1f;
		Sprite icon = classFromType.Icons[0];
		eventPopup2EffectGUIComponent.Fill(member.Name, icon, Singleton<DBUtils>.Instance.GetCrewMemberLevel(member), healthRatio, d, effectText);
		eventPopup2EffectGUIComponent.SetTooltip(member.Name + " " + effectText);
	}

	public void ShowEffectWithCaptain(int index, string effectText)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(4, index);
		EventPopup2EffectGUIComponent eventPopup2EffectGUIComponent = (EventPopup2EffectGUIComponent)gUIComponentByIDandIndex.component;
		float healthRatio = gameDB.Captain.HP / Singleton<DBUtils>.Instance.GetCaptainMaxHealth();
		float d = 1f;
		// The captain uses CaptainInfo.Icons[1] rather than a class icon, and the captain's own
		// level and max-health lookups.
		eventPopup2EffectGUIComponent.Fill(gameDB.Captain.Name, gameStaticDB.CaptainInfo.Icons[1], Singleton<DBUtils>.Instance.GetCaptainLevel(), healthRatio, d, effectText);
		eventPopup2EffectGUIComponent.SetTooltip("Captain " + effectText);
	}

	public void ShowEffectWithCash(int index, string effectText)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(4, index);
		EventPopup2EffectGUIComponent eventPopup2EffectGUIComponent = (EventPopup2EffectGUIComponent)gUIComponentByIDandIndex.component;
		// The cash effect reuses the crew popup-2 icon; its tooltip is prefixed "Captain got ".
		eventPopup2EffectGUIComponent.Fill(Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, effectText);
		eventPopup2EffectGUIComponent.SetTooltip("Captain got " + effectText);
	}

	/// <summary>
	/// effectsNumber selects the popup-2 layout by index, so an event with two effects opens layout
	/// 2. The option highlight is cleared and the close button (ID 3) is marked for refresh.
	/// </summary>
	public void ShowPopup2(EventInfo2 ev, int effectsNumber, string description)
	{
		TaggedGUIComponent gUIComponentByIDandIndex = GetGUIComponentByIDandIndex(2, effectsNumber);
		gUIComponentByIDandIndex.component.gameObject.SetActive(true);
		EventPopup2GUIComponent eventPopup2GUIComponent = (EventPopup2GUIComponent)gUIComponentByIDandIndex.component;
		EventSubCategory eventSubCategory = eventsDB.GetEventSubCategory(ev.SubCategory);
		eventPopup2GUIComponent.Fill(description, eventSubCategory.Image);
		highlightedOption = null;
		SetComponentsDirty(3);
		EventState = EventGUIState.Popup2;
	}

	public void HidePopup1()
	{
		if (activePopup != null)
		{
			activePopup.gameObject.SetActive(false);
		}
		activePopup = null;
	}

	/// <summary>
	/// Hides every popup-2 layout, not just the one last shown.
	/// </summary>
	public void HidePopup2()
	{
		List<TaggedGUIComponent> gUIComponentsByID = GetGUIComponentsByID(2, sortByIndex: false);
		foreach (TaggedGUIComponent item in gUIComponentsByID)
		{
			item.component.gameObject.SetActive(false);
		}
	}

	private void UpdateOption(EventOptionGUIComponent guiComp)
	{
		// The option is drawn enabled from its flag and highlighted only when it is the hovered
		// GameObject.
		guiComp.SetEnabled(enabledOptions[guiComp.UIIndex], highlightedOption == guiComp.gameObject, BlinkOptions);
	}

	private void UpdateCloseButtonPopup2(EventPopup2CloseButtonGUIComponent guiComp)
	{
		// Blinking is suppressed while the button is highlighted, so a hovered button shows the
		// steady active sprite and selected text colour.
		guiComp.Change(closePopup2Highlight ? Singleton<EventGUISingleton>.Instance.CloseActiveSprite : Singleton<EventGUISingleton>.Instance.CloseInactiveSprite, BlinkOptions && !closePopup2Highlight);
		guiComp.ChangeTextColor(closePopup2Highlight ? Singleton<EventGUISingleton>.Instance.SelectedTextColor : Singleton<EventGUISingleton>.Instance.UnselectedTextColor);
	}

	private void UpdateHelp(EventsHelpGUIComponent guiComp)
	{
		// When the tutorial can't be shown, the disabled sprite and the HELP_01 tooltip win over
		// any highlight; otherwise helpHighlight picks between the highlight and idle sprites.
		if (!simEventManager.CanShowTutorialPopup())
		{
			guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
		}
		else
		{
			guiComp.Change(helpHighlight ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
		}
	}

	protected override void UpdateAllGUIComponents()
	{
	}

	/// <summary>
	/// Dispatches on the component's GUI ID. IDs 0, 2 and 4 have no case, so titles, popup 2 and
	/// effects change only through their Fill calls.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch (comp.component.GetGuiID())
		{
		case 3:
			UpdateCloseButtonPopup2((EventPopup2CloseButtonGUIComponent)comp.component);
			break;
		case 1:
			UpdateOption((EventOptionGUIComponent)comp.component);
			break;
		case 5:
			UpdateHelp((EventsHelpGUIComponent)comp.component);
			break;
		}
	}

	/// <summary>
	/// Only enabled options are accepted; the selection is stored and handled in LateUpdate.
	/// </summary>
	public bool OnClick(EventOptionGUIComponent GUIComp)
	{
		if (enabledOptions[GUIComp.UIIndex])
		{
			selectedOption = GUIComp.UIIndex;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hovering a disabled option returns false and leaves any existing highlight unchanged.
	/// </summary>
	public bool OnMouseOver(EventOptionGUIComponent GUIComp)
	{
		if (!enabledOptions[GUIComp.UIIndex])
		{
			return false;
		}
		highlightedOption = GUIComp.gameObject;
		SetComponentsDirty(1);
		return true;
	}

	protected override void OnHoverNothing()
	{
		// Marks options dirty only when a highlight is actually removed, not on every frame with
		// nothing hovered.
		if (highlightedOption != null)
		{
			highlightedOption = null;
			SetComponentsDirty(1);
		}
	}

	public bool OnHover(EventPopup2CloseButtonGUIComponent GUIComp)
	{
		closePopup2Highlight = true;
		SetComponentsDirty(3);
		return true;
	}

	public bool OnClick(EventPopup2CloseButtonGUIComponent GUIComp)
	{
		closePopup2 = true;
		return true;
	}

	/// <summary>
	/// The highlight is set even when help is disabled, but UpdateHelp then shows the disabled
	/// sprite. The return value reports whether the tutorial can be shown.
	/// </summary>
	public bool OnHover(EventsHelpGUIComponent GUIComp)
	{
		helpHighlight = true;
		SetComponentsDirty(5);
		return simEventManager.CanShowTutorialPopup();
	}

	public bool OnClick(EventsHelpGUIComponent GUIComp)
	{
		if (simEventManager.CanShowTutorialPopup())
		{
			// Tutorial page 0 is used while popup 1 is showing, and page 1 in any other state.
			tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Event, (EventState == EventGUIState.Popup1) ? 0 : 1);
			SetComponentsDirty(5);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hides all title layouts (ID 0) and all popup-2 layouts.
	/// </summary>
	protected override void Init()
	{
		List<TaggedGUIComponent> gUIComponentsByID = GetGUIComponentsByID(0, sortByIndex: false);
		foreach (TaggedGUIComponent item in gUIComponentsByID)
		{
			item.component.gameObject.SetActive(false);
		}
		HidePopup2();
	}

	private void LateUpdate()
	{
		if (selectedOption != -1)
		{
			// Casting a Unity object to bool gives false when it was not found or has been
			// destroyed. In that case the selection is dropped, but it is still cleared.
			if ((bool)events2Manager)
			{
				events2Manager.OnPopup1Selected(selectedOption);
			}
			selectedOption = -1;
		}
		if (closePopup2)
		{
			if ((bool)events2Manager)
			{
				events2Manager.OnPopup2Closed();
			}
			closePopup2 = false;
			// Closing popup 2 ends the event: the state returns to Hidden and the whole GUI is
			// hidden.
			EventState = EventGUIState.Hidden;
			HideGUI();
		}
		// Clearing the flag and marking again makes the next refresh draw the unhovered look
		// unless hover sets it again first.
		if (closePopup2Highlight)
		{
			closePopup2Highlight = false;
			SetComponentsDirty(3);
		}
		if (helpHighlight)
		{
			helpHighlight = false;
			SetComponentsDirty(5);
		}
	}
}
