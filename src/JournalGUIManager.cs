/*
 * Runs the journal panel. It lists active quests in scrollable slot windows grouped by category,
 * and shows the selected quest's description, rewards and a button that moves the camera to the
 * quest. It also toggles the whale and wind filters, the hourglass setting and the help popup.
 * Each on-screen element carries a JournalGUIType id, and state changes mark ids dirty through
 * SetComponentsDirty; UpdateGUIComponent then redraws each dirty element through one Update method
 * per id. Clicks and hovers arrive through OnClick and OnHover, and OnHoverNothing clears every
 * hover flag. Closing the panel or the popup is only flagged in handlers and is carried out in
 * LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;


public class JournalGUIManager : GUIManager
{
    #region Inspector
	/// <summary>
	/// Its activeInHierarchy is what counts as the journal being open: IsShown and SetExpanded both
	/// read it, and SetExpanded is the only place here that changes it.
	/// </summary>
	public GameObject ExpandedGUI;
	/// <summary>
	/// Supplies the active and inactive icon pair for a quest's type and number, used for the slot
	/// icons.
	/// </summary>
	public QuestMapManager QuestMapManager;
    /// <summary>
    /// Source of quest-change events. Registration is tied to OnEnable and OnDisable, so events
    /// only arrive while this component is enabled.
    /// </summary>
    public SimulationEventManager EventManager;
    /// <summary>
    /// Order matters: slot indexes are laid out category after category in this list's order, each
    /// category taking Spaces slots. Each entry also stores that category's current scroll offset
    /// and the UI indexes of its up and down scroll buttons.
    /// </summary>
    public List<QuestCategoryGUIParameters> CategoryGUIParams;
    /// <summary>
    /// Hidden by Init and by LateUpdate when popupClose is set; shown and moved onto the selected
    /// title row by UpdateQuestTitle.
    /// </summary>
    public GameObject PopupObject;
    /// <summary>
    /// Told to show or hide the wind objects each time the winds filter is toggled.
    /// </summary>
    public WindsManager WindManager;

    /// <summary>
    /// Each Block flag stops clicks and hovers on its button. BlockJournalFilter only stops opening
    /// the journal, because the widget click, widget hover and hotkey all still act when the
    /// journal is already shown.
    /// </summary>
    public bool BlockWindsFilter;
    public bool BlockWhalesFilter;
    public bool BlockJournalFilter;
    /// <summary>
    /// Blink flags switch on the matching overlay sprite, but only while that feature is off and
    /// its button is not highlighted, as computed in the Update...Overlay methods.
    /// </summary>
    public bool BlinkWindsFilter;
    public bool BlinkJournalFilter;
    public bool BlinkWhalesFilter;
    /// <summary>
    /// ID of the quest whose slot overlay is shown, unless that slot is selected or hovered.
    /// </summary>
    public int BlinkQuest;
    public bool BlinkGoToQuest;

    public GameObject FiltersBlink;
	public GameObject MainBlink;
	public GameObject MinorBlink;
	public GameObject SideBlink;
    public GameObject DetailBlink;
    #endregion
    #region Types
    /// <summary>
    /// UpdateGUIComponent casts each component's ID to this enum, so the values are implicit
    /// integers in declaration order. Inserting or reordering entries changes which element an
    /// existing component ID maps to.
    /// </summary>
    public enum JournalGUIType
    {
        QuestIcon,
        QuestTitle,
        QuestButton,
        QuestDescription,
        GoToQuestButton,
        WidgetButton,
        WidgetSprite,
        HourglassButton,
        CloseButton,
        HourglassIcon,
        CloseIcon,
        ScrollButton,
        GoToQuestText,
        FilterButton,
        FilterSprite,
        QuestBack,
        QuestStatusIcon,
        PopupQuestTitle,
        PopupCloseButton,
        WindsButton,
        WidgetOverlay,
        WindsOverlay,
        QuestOverlay,
        GoToQuestOverlay,
        HelpButton,
        RewardIcon,
        RewardText,
        RewardTextBack,
        FilterOverlay
    };
    #endregion
    #region Private members
    /// <summary>
    /// Kept out of Unity serialization. It is set by a click on the go-to button and reset in
    /// LateUpdate once the pointer has left the button.
    /// </summary>
    [System.NonSerialized]
    public bool GoToQuestClicked;
    /// <summary>
    /// Global slot index of the selected row, not an index into a quest list; -1 means nothing is
    /// selected. Because it names a slot, it has to be shifted when its category scrolls, as
    /// OnScrollClick does.
    /// </summary>
    private int SelectedQuestIndex;
    /// <summary>
    /// Slot index under the pointer. OnHoverNothing sets it to -1.
    /// </summary>
    private int HoveredQuestIndex;

    private bool GoToQuestHovered;

    private NavigationCameraController cameraController;
    private QuestManager questManager;
    private SimulationEventManager simEventManager;
    private TutorialPopupManager tutorialPopupManager;

    /// <summary>
    /// UIIndex of the scroll button under the pointer. OnHoverNothing sets it to -1.
    /// </summary>
    private int scrollHovered;
    private bool WidgetHighlight;
    private bool FilterHighlight;
    private bool WindsHighlight;

    private bool closeHovered;
    private bool hourglassHovered;
    /// <summary>
    /// close and popupClose are requests set during input handling. LateUpdate carries them out and
    /// clears them.
    /// </summary>
    private bool close;
    private bool popupCloseHovered;
    private bool popupClose;
    /// <summary>
    /// Set whenever a quest becomes selected. The next UpdateQuestTitle call for the selected slot
    /// places the popup and clears the flag, so the popup is positioned once per selection.
    /// </summary>
    private bool popupOpen;

    private bool helpHighlight;

    // Tooltips Unit codes
    private int tp_JOURNAL_00 = "JOURNAL_00".GetHashCode();
    private int tp_JOURNAL_01 = "JOURNAL_01".GetHashCode();
    private int tp_JOURNAL_02 = "JOURNAL_02".GetHashCode();
    private int tp_JOURNAL_03 = "JOURNAL_03".GetHashCode();
    private int tp_JOURNAL_04 = "JOURNAL_04".GetHashCode();
    private int tp_JOURNAL_05 = "JOURNAL_05".GetHashCode();
    private int tp_JOURNAL_06 = "JOURNAL_06".GetHashCode();
    private int tp_JOURNAL_07 = "JOURNAL_07".GetHashCode();
    private int tp_HOURGLASS_00 = "HOURGLASS_00".GetHashCode();
    private int tp_HOURGLASS_01 = "HOURGLASS_01".GetHashCode();
    private int tp_CLOSE_00 = "CLOSE_00".GetHashCode();
    private int tp_HELP_00 = "HELP_00".GetHashCode();
    private int tp_HELP_01 = "HELP_01".GetHashCode();
    private int tp_JOBSREWARD_00 = "JOBSREWARD_00".GetHashCode();
    private int tp_JOBSREWARD_01 = "JOBSREWARD_01".GetHashCode();
    private int tp_JOBSREWARD_02 = "JOBSREWARD_02".GetHashCode();
    private int tp_JOBSREWARD_03 = "JOBSREWARD_03".GetHashCode();
    #endregion
    #region Private methods
    private void OnEnable()
    {
        // The handler is removed again in OnDisable, so a disabled journal receives no quest
        // callbacks.
        EventManager.RegisterTo(OnQuestChanged, SimulationEventManager.EventType.Q);
    }

    private void OnDisable()
    {
        EventManager.UnregisterTo(OnQuestChanged, SimulationEventManager.EventType.Q);
    }

    private void Start()
	{
		// These are looked up once at Start. simEventManager is found in the scene separately from
		// the EventManager field, and it is the one asked whether the help popup may open.
		cameraController = GameObject.FindObjectOfType<NavigationCameraController>();
		questManager = GameObject.FindObjectOfType<QuestManager>();
		simEventManager = GameObject.FindObjectOfType<SimulationEventManager> ();
		tutorialPopupManager = GameObject.FindObjectOfType<TutorialPopupManager> ();
	}
    #endregion
    #region Implementation
    protected override void OnLevelLoaded()
    {
        // Routes through OnShowUI, which runs the base handler and then resets selection and popup
        // through Init.
        OnShowUI();
    }

    private void OnQuestChanged()
    {
        // Any quest event can change how many quests a category holds. Each stored scroll offset
        // is therefore clamped again against the new count before everything is redrawn.
        for (int i = 0; i < CategoryGUIParams.Count; ++i)
        {
            List<Quest> quests = GetQuestsOfCategory(CategoryGUIParams[i].Category);
            CategoryGUIParams[i].CurrentScrollOffset = Utils.ClampScrollOffset(CategoryGUIParams[i].CurrentScrollOffset, quests.Count, CategoryGUIParams[i].Spaces);
        }
        SetAllComponentsDirty();
    }

    public void OnShowUI()
    {
		// Calls the base handler directly, because this class's OnLevelLoaded override calls
		// OnShowUI and would loop.
		base.OnLevelLoaded();
        Init();
    }
    public bool IsShown()
    {
        // Uses the hierarchy state, so the journal also counts as hidden while any parent of
        // ExpandedGUI is inactive.
        return ExpandedGUI.activeInHierarchy;
    }
    /// <summary>
    /// Sums the Spaces of the categories listed before the given one. With slot counts 3, 2 and 4,
    /// the third category starts at slot 3 + 2 = 5. A category missing from the list gets the total
    /// of all Spaces, one past the last slot.
    /// </summary>
    private int GetCategoryStartGUIIndex(QuestsSpecsDB.QuestCategoryType category)
    {
        int offset = 0;
        for (int i = 0; i < CategoryGUIParams.Count; ++i)
        {
            if (CategoryGUIParams[i].Category == category)
            {
                return offset;
            }
            offset += CategoryGUIParams[i].Spaces;
        }
        return offset;
    }
    /// <summary>
    /// Walks the same running sum to find the category whose slot range contains uiIndex. With slot
    /// counts 3, 2 and 4, index 4 fails 4 &lt; 3, then passes 4 &lt; 3 + 2, and so lands in the
    /// second category. An index of 9 or more matches no category and falls back to Side.
    /// </summary>
    private QuestsSpecsDB.QuestCategoryType GetCategoryFromGUIIndex(int uiIndex)
    {
        int offset = 0;
        for (int i = 0; i < CategoryGUIParams.Count; ++i)
        {
            if (uiIndex < offset + CategoryGUIParams[i].Spaces)
            {
                return CategoryGUIParams[i].Category;
            }
            offset += CategoryGUIParams[i].Spaces;
        }
        // This code should not be reached
        return QuestsSpecsDB.QuestCategoryType.Side;
    }
    /// <summary>
    /// Returns the category's quests in the order of gameDB.ActiveQuests, keeping only statuses
    /// Going and Success; in the Side category only quests with Number above 1 are kept. First
    /// throws if a quest's type has no spec. The list is rebuilt on every call, so any index into
    /// it is only valid until the quest data changes.
    /// </summary>
    private List<Quest> GetQuestsOfCategory(QuestsSpecsDB.QuestCategoryType category)
    {
        return gameDB.ActiveQuests.Quests.Where(q =>
        {
            if (gameStaticDB.QuestSpecs.Specs.First(s => s.Type == q.Type).Category == category)
            {
                if (q.Status == QuestsSpecsDB.QuestStatusType.Going || q.Status == QuestsSpecsDB.QuestStatusType.Success)
                {
                    return category != QuestsSpecsDB.QuestCategoryType.Side || q.Number > 1;
                }
            }
            return false;
        }).ToList();
    }
    private Quest GetQuestFromGUIIndex(int uiIndex)
    {
        // This method runs in O(n). It can be upgraded to O(1), but I'm not sure if there is so many quests that it is necessary
        QuestsSpecsDB.QuestCategoryType curCategory = GetCategoryFromGUIIndex(uiIndex);
        // Maps a slot to a quest: position in category = slot − category start + scroll offset.
        // With start 3, offset 2 and slot 4, that gives 4 − 3 + 2 = 3, the fourth quest. Slots
        // past the end of the list return null.
        List<Quest> questsOfCategory = GetQuestsOfCategory(curCategory);
        QuestCategoryGUIParameters categoryGUIParams = CategoryGUIParams.First(p => p.Category == curCategory);
        int uiIndexInCategory = uiIndex - GetCategoryStartGUIIndex(curCategory) + categoryGUIParams.CurrentScrollOffset;
        if (uiIndexInCategory < 0 || uiIndexInCategory >= questsOfCategory.Count)
        {
            return null;
        }
        return questsOfCategory[uiIndexInCategory];
    }
    /// <summary>
    /// Returns null both when nothing is selected and when the selected slot holds no quest.
    /// </summary>
    public Quest GetSelectedQuest()
    {
        if (SelectedQuestIndex == -1)
        {
            return null;
        }
        return GetQuestFromGUIIndex(SelectedQuestIndex);
    }
    public bool SelectQuest(Quest quest)
    {
        // Selects a quest from outside the journal's own clicks. It finds the quest's position in
        // its category list and returns false if GetQuestsOfCategory filters the quest out. It
        // scrolls the quest into view if needed, then converts the position back to a slot. First
        // throws if the quest's type has no spec or its category has no GUI entry.
        QuestsSpecsDB.QuestCategoryType questCategory = gameStaticDB.QuestSpecs.Specs.First(s => s.Type == quest.Type).Category;
        QuestCategoryGUIParameters categoryGUIParams = CategoryGUIParams.First(p => p.Category == questCategory);
        List<Quest> questsOfCategory = GetQuestsOfCategory(questCategory);
        int IndexInCategory = questsOfCategory.IndexOf(quest);
        if (IndexInCategory == -1)
        {
            return false;
        }
        // A quest out of view is first scrolled into the category's slots.
        if (IndexInCategory < categoryGUIParams.CurrentScrollOffset || IndexInCategory >= categoryGUIParams.CurrentScrollOffset + categoryGUIParams.Spaces)
        {
            categoryGUIParams.CurrentScrollOffset = Utils.ClampScrollOffset(IndexInCategory, questsOfCategory.Count, categoryGUIParams.Spaces);
        }
        // This is the inverse of GetQuestFromGUIIndex: slot = start − offset + position. With
        // start 3, offset 4 and position 5, the slot is 3 − 4 + 5 = 4.
        SelectedQuestIndex = GetCategoryStartGUIIndex(questCategory) - categoryGUIParams.CurrentScrollOffset + IndexInCategory;
        // Marks the quest read and asks UpdateQuestTitle to open the popup. Unlike OnQuestClick,
        // this method marks no components dirty.
        quest.ReadStatus = QuestsSpecsDB.QuestReadType.Read;
        popupOpen = true;
        return true;
    }
    // GUI Components
    private void UpdateQuestIcon(JournalSpriteGUIComponent guiComp)
    {
        // The selected slot shows the quest's active icon and every other slot the inactive one;
        // empty slots clear the sprite.
        Quest quest = GetQuestFromGUIIndex(guiComp.UIIndex);
        if (quest != null)
        {
            QuestCategoryIcons questIcons = QuestMapManager.GetQuestIcons(quest.Type, quest.Number);
            if (SelectedQuestIndex == guiComp.UIIndex)
            {
                guiComp.Change(questIcons.ActiveIcon);
            }
            else
            {
                guiComp.Change(questIcons.InactiveIcon);
            }
        }
        else
        {
            guiComp.Change(null);
        }
    }
    private void UpdateQuestTitle(JournalTextGUIComponent guiComp)
    {
        Quest quest = GetQuestFromGUIIndex(guiComp.UIIndex);
        if (quest != null)
        {
            // Unread quests show their title in bold until they are selected.
            string text = (quest.ReadStatus == QuestsSpecsDB.QuestReadType.Read) ? quest.Title : quest.Title.ToBold();
            guiComp.Change(text);
            // The popup is placed on the selected row only once per selection, because popupOpen
            // is cleared here.
            if (SelectedQuestIndex == guiComp.UIIndex && popupOpen)
            {
                PopupObject.SetActive(true);
                PopupObject.transform.position = guiComp.transform.position;
                popupOpen = false;
            }
            // Hovered and selected rows share the selected text color.
            if (SelectedQuestIndex == guiComp.UIIndex || HoveredQuestIndex == guiComp.UIIndex)
            {
                guiComp.ChangeColor(Singleton<JournalGUISingleton>.Instance.SelectedTextColor);
            }
            else
            {
                guiComp.ChangeColor(Singleton<JournalGUISingleton>.Instance.UnselectedTextColor);
            }
            // The tooltip has three parts: JOURNAL_01 filled with the spec name in bold, a
            // separator line, then JOURNAL_00 filled with the title.
            StringBuilder sb = new StringBuilder(50);
            QuestSpec spec = gameStaticDB.QuestSpecs.GetSpec(quest);
            sb.AppendLine(GetFilledTooltip(tp_JOURNAL_01, spec.Name.ToBold()));
            sb.AppendLine("----");
            sb.Append(GetFilledTooltip(tp_JOURNAL_00, quest.Title));
            guiComp.SetTooltipText(sb.ToString());
        }
        else
        {
            // For an empty slot, both the text and the tooltip are cleared, so no quest from
            // before a scroll stays visible.
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
        }
    }
    private void UpdateQuestDescription(JournalTextGUIComponent guiComp)
    {
        // Follows the selection rather than the component's slot, so every description element
        // shows the selected quest.
        Quest quest = GetSelectedQuest();
        if (quest == null)
        {
            guiComp.Change(string.Empty);
        }
        else
        {
            guiComp.Change(quest.Description);
        }
    }
    private void UpdateGoToQuest(JournalButtonGUIComponent guiComp)
    {
        Quest curQuest = GetSelectedQuest();
        // The button is usable only when a quest is selected, the quest manager returns at least
        // one position for it and reports it visible. UpdateGoToQuestTitle and the go-to branch of
        // OnHover apply the same test.
        bool active = (curQuest != null && questManager.GetPositions(curQuest).Count > 0 && questManager.IsVisible(curQuest));
        if (!active)
        {
            guiComp.Change(null);
        }
        else
        {
            // After a click, GoToQuestClicked keeps the button in its unselected look until
            // LateUpdate clears the flag once the pointer leaves.
            if (GoToQuestHovered && !GoToQuestClicked)
            {
                guiComp.Change(Singleton<JournalGUISingleton>.Instance.GoToQuestSelectedBack);
            }
            else
            {
                guiComp.Change(Singleton<JournalGUISingleton>.Instance.GoToQuestUnselectedBack);
            }
        }
        // The tooltip is shown only while the button is usable.
        guiComp.SetTooltipText(active? GetTooltip(tp_JOURNAL_02): string.Empty);
    }
    private void UpdateGoToQuestOverlay(JournalSpriteGUIComponent guiComp)
    {
        // The go-to overlay blinks only while BlinkGoToQuest is on and the button is neither
        // hovered nor clicked.
        guiComp.gameObject.SetActive(BlinkGoToQuest && !GoToQuestHovered && !GoToQuestClicked);
    }
    private void UpdateGoToQuestTitle(JournalTextGUIComponent guiComp)
    {
        Quest curQuest = GetSelectedQuest();
        bool active = (curQuest != null && questManager.GetPositions(curQuest).Count > 0 && questManager.IsVisible(curQuest));
        if (!active)
        {
            guiComp.ChangeColor(Singleton<JournalGUISingleton>.Instance.InactiveTextColor);
        }
        else
        {
            if (GoToQuestHovered && !GoToQuestClicked)
            {
                guiComp.ChangeColor(Singleton<JournalGUISingleton>.Instance.SelectedTextColor);
            }
            else
            {
                guiComp.ChangeColor(Singleton<JournalGUISingleton>.Instance.UnselectedTextColor);
            }
        }
    }
    private void UpdateScrollButton(JournalButtonGUIComponent guiComp)
    {
        // Only the scroll button whose UIIndex matches scrollHovered is drawn selected.
        guiComp.Change(guiComp.UIIndex == scrollHovered ? Singleton<JournalGUISingleton>.Instance.ScrollSelectedButton : Singleton<JournalGUISingleton>.Instance.ScrollUnselectedButton);
    }
    private void UpdateWidgetButton(JournalSpriteGUIComponent guiComp)
    {
        // The highlight sprite takes precedence; otherwise the sprite reflects whether the journal
        // is open.
        if (WidgetHighlight)
        {
            guiComp.Change(Singleton<JournalGUISingleton>.Instance.JournalWidgetHighlightButton);
        }
        else
        {
            guiComp.Change(IsShown() ? Singleton<JournalGUISingleton>.Instance.JournalWidgetActiveButton : Singleton<JournalGUISingleton>.Instance.JournalWidgetInactiveButton);
        }
        guiComp.SetTooltipText(GetTooltip(tp_JOURNAL_03));
    }
    private void UpdateWidgetOverlay(JournalSpriteGUIComponent guiComp)
    {
        // The journal overlay blinks only while the journal is closed, the widget is not
        // highlighted and BlinkJournalFilter is on.
        guiComp.gameObject.SetActive(!WidgetHighlight && !IsShown() && BlinkJournalFilter);
    }
    private void UpdateHourglassButton(JournalSpriteGUIComponent guiComp)
    {
        if (gameDB.GUIConfig.JournalHourglassActive)
        {
            // The sprite combines two states: whether the setting is on and whether the button is
            // hovered, giving four possible sprites.
            guiComp.Change(hourglassHovered ? Singleton<CaptainGUISingleton>.Instance.HourglassActiveSelected : Singleton<CaptainGUISingleton>.Instance.HourglassActiveUnselected);
        }
        else
        {
            guiComp.Change(hourglassHovered ? Singleton<CaptainGUISingleton>.Instance.HourglassInactiveSelected : Singleton<CaptainGUISingleton>.Instance.HourglassInactiveUnselected);
        }
        string tooltip = string.Empty;
        // The first tooltip line is filled with the enabled/disabled word for the current state
        // and the enable/disable word for the opposite state. A separator and HOURGLASS_01 follow.
        tooltip += GetFilledTooltip(tp_HOURGLASS_00, Utils.GetEnabledDisabledString(gameDB.GUIConfig.JournalHourglassActive), Utils.GetEnableDisableString(!gameDB.GUIConfig.JournalHourglassActive));
        tooltip += "\n";
        tooltip += "----\n";
        tooltip += GetTooltip(tp_HOURGLASS_01);
        guiComp.SetTooltipText(tooltip);
    }
    private void UpdateCloseButton(JournalSpriteGUIComponent guiComp)
    {
        guiComp.Change(closeHovered ? Singleton<CaptainGUISingleton>.Instance.CloseActive : Singleton<CaptainGUISingleton>.Instance.CloseInactive);
        string tooltip = string.Empty;
        tooltip += GetTooltip(tp_CLOSE_00);
        guiComp.SetTooltipText(tooltip);
    }
    private void UpdateFilterButton(JournalSpriteGUIComponent guiComp)
    {
        if (FilterHighlight)
        {
            guiComp.Change(Singleton<JournalGUISingleton>.Instance.FilterWidgetHighlightButton);
        }
        else
        {
            // Without the highlight, the sprite and the tooltip both follow the whales filter
            // state.
            guiComp.Change(gameDB.GUIConfig.WhalesFilterActive ? Singleton<JournalGUISingleton>.Instance.FilterWidgetActiveButton : Singleton<JournalGUISingleton>.Instance.FilterWidgetInactiveButton);
        }
        guiComp.SetTooltipText(gameDB.GUIConfig.WhalesFilterActive ? GetTooltip(tp_JOURNAL_04) : GetTooltip(tp_JOURNAL_05));
    }
    private void UpdateWindsButton(JournalButtonGUIComponent guiComp)
    {
        if (WindsHighlight)
        {
            guiComp.Change(Singleton<JournalGUISingleton>.Instance.WindsWidgetHighlightButton);
        }
        else
        {
            guiComp.Change(gameDB.GUIConfig.WindsFilterActive ? Singleton<JournalGUISingleton>.Instance.WindsWidgetActiveButton : Singleton<JournalGUISingleton>.Instance.WindsWidgetInactiveButton);
        }
        guiComp.SetTooltipText(gameDB.GUIConfig.WindsFilterActive ? GetTooltip(tp_JOURNAL_06) : GetTooltip(tp_JOURNAL_07));
    }
    private void UpdateWindsOverlay(JournalSpriteGUIComponent guiComp)
    {
        // The winds overlay blinks only while the winds filter is off, its button is not
        // highlighted and BlinkWindsFilter is on.
        guiComp.gameObject.SetActive(!WindsHighlight && !gameDB.GUIConfig.WindsFilterActive && BlinkWindsFilter);
    }
    private void UpdateFilterOverlay(JournalSpriteGUIComponent guiComp)
    {
        guiComp.gameObject.SetActive(!FilterHighlight && !gameDB.GUIConfig.WhalesFilterActive && BlinkWhalesFilter);
    }
    private void UpdateQuestBack(JournalSpriteGUIComponent guiComp)
    {
        Quest quest = GetQuestFromGUIIndex(guiComp.UIIndex);
        if (quest != null)
        {
            // The background depends on the slot's category, on whether the slot is selected or
            // hovered, and on the quest type.
            QuestsSpecsDB.QuestCategoryType category = GetCategoryFromGUIIndex(guiComp.UIIndex);
            guiComp.Change(Singleton<JournalGUISingleton>.Instance.GetQuestBack(category, (SelectedQuestIndex == guiComp.UIIndex || HoveredQuestIndex == guiComp.UIIndex), quest.Type));
        }
        else
        {
            guiComp.Change(null);
        }
    }
    private void UpdateQuestOverlay(JournalSpriteGUIComponent guiComp)
    {
        Quest quest = GetQuestFromGUIIndex(guiComp.UIIndex);
        if (quest == null)
        {
            guiComp.gameObject.SetActive(false);
        }
        else
        {
            // The blink overlay shows on BlinkQuest's slot unless that slot is selected or
            // hovered; empty slots hide it.
            guiComp.gameObject.SetActive(quest.ID == BlinkQuest && SelectedQuestIndex != guiComp.UIIndex && HoveredQuestIndex != guiComp.UIIndex);
        }
    }
    private void UpdateQuestStatusIcon(JournalSpriteGUIComponent guiComp)
    {
        Quest quest = GetQuestFromGUIIndex(guiComp.UIIndex);
        if (quest != null)
        {
            // Any status other than Going shows the completed icon. Only Going and Success pass
            // GetQuestsOfCategory.
            bool going = quest.Status == QuestsSpecsDB.QuestStatusType.Going;
            guiComp.Change(going ? Singleton<JournalGUISingleton>.Instance.StatusGoingIcon : Singleton<JournalGUISingleton>.Instance.StatusCompletedIcon);
        }
        else
        {
            guiComp.Change(null);
        }
    }
    private void UpdatePopupQuestTitle(JournalTextGUIComponent guiComp)
    {
        Quest curQuest = GetSelectedQuest();
        if (curQuest == null)
        {
            guiComp.Change(string.Empty);
        }
        else
        {
            guiComp.Change(curQuest.Title);
        }
    }
    private void UpdatePopupCloseButton(JournalButtonGUIComponent guiComp)
    {
        guiComp.Change(popupCloseHovered ? Singleton<CaptainGUISingleton>.Instance.CloseActive : Singleton<CaptainGUISingleton>.Instance.CloseInactive);
    }
    private void UpdateHelpIcon(JournalButtonGUIComponent guiComp)
    {
        // While the tutorial popup can't be shown, the disabled sprite and HELP_01 are used
        // whatever the hover state.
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

    private void UpdateRewardIcon(JournalSpriteGUIComponent guiComp)
    {
        // Here UIIndex numbers a reward slot, not a quest slot: slot n shows the selected quest's
        // n-th reward. Slots beyond the reward count are cleared.
        Quest quest = GetSelectedQuest();
        if (quest == null)
        {
            guiComp.Change(null);
            return;
        }
        List<QuestReward> rewards = questManager.GetRewards(quest);
        // A null reward list is treated like an empty one.
        if (rewards == null || guiComp.UIIndex >= rewards.Count)
        {
            guiComp.Change(null);
            return;
        }
        // First throws if RewardElements has no entry for this reward type.
        guiComp.Change(Singleton<JournalGUISingleton>.Instance.RewardElements.First(r => r.Reward == rewards[guiComp.UIIndex].Reward).Icon);
        StringBuilder sb = new StringBuilder(100);
        sb.AppendLine(GetTooltip(tp_JOBSREWARD_03));
        // A header line comes first, then one amount line per known reward type. Money gets a
        // trailing dollar sign, and any other reward type leaves only the header.
        switch (rewards[guiComp.UIIndex].Reward)
        {
            case QuestsSpecsDB.QuestRewardType.Money:
                sb.Append(GetFilledTooltip(tp_JOBSREWARD_00, Utils.GetSignedNumber(rewards[guiComp.UIIndex].Amount)+"$"));
                break;
            case QuestsSpecsDB.QuestRewardType.Prestige:
                sb.Append(GetFilledTooltip(tp_JOBSREWARD_01, Utils.GetSignedNumber(rewards[guiComp.UIIndex].Amount)));
                break;
            case QuestsSpecsDB.QuestRewardType.XP:
                sb.Append(GetFilledTooltip(tp_JOBSREWARD_02, Utils.GetSignedNumber(rewards[guiComp.UIIndex].Amount)));
                break;
        }
        guiComp.SetTooltipText(sb.ToString());
    }

    private void UpdateRewardText(JournalTextGUIComponent guiComp)
    {
        Quest quest = GetSelectedQuest();
        if (quest == null)
        {
            guiComp.Change(string.Empty);
            return;
        }
        List<QuestReward> rewards = questManager.GetRewards(quest);
        // Same reward-slot rule as UpdateRewardIcon: no selection, a null list or a slot beyond
        // the count leaves the text empty.
        if (rewards == null || guiComp.UIIndex >= rewards.Count)
        {
            guiComp.Change(string.Empty);
            return;
        }
        guiComp.Change(Utils.GetSignedNumber(rewards[guiComp.UIIndex].Amount));
    }

    private void UpdateRewardTextBack(JournalSpriteGUIComponent guiComp)
    {
        Quest quest = GetSelectedQuest();
        if (quest == null)
        {
            guiComp.Change(null);
            return;
        }
        List<QuestReward> rewards = questManager.GetRewards(quest);
        // Same reward-slot rule as UpdateRewardIcon, clearing the background.
        if (rewards == null || guiComp.UIIndex >= rewards.Count)
        {
            guiComp.Change(null);
            return;
        }
        // Wide amounts get the larger background. With a threshold of 4, any amount for which
        // GetDigitCount returns 4 or more uses BigNumberBack.
        int nrDigits = Utils.GetDigitCount(rewards[guiComp.UIIndex].Amount);
        if (nrDigits >= Singleton<JournalGUISingleton>.Instance.MinRewardDigitsForBigNumberBack)
        {
            guiComp.Change(Singleton<JournalGUISingleton>.Instance.BigNumberBack);
        }
        else
        {
            guiComp.Change(Singleton<JournalGUISingleton>.Instance.SmallNumberBackActive);
        }
    }
    // OnClick methods
    private bool OnQuestHover(JournalButtonGUIComponent guiComp)
    {
        Quest quest = GetQuestFromGUIIndex(guiComp.UIIndex);
        if (quest != null)
        {
            // Hovering an empty slot returns false and leaves HoveredQuestIndex unchanged.
            HoveredQuestIndex = guiComp.UIIndex;
            InitQuests();
            return true;
        }
        return false;
    }
    private bool OnQuestClick(JournalButtonGUIComponent guiComp)
    {
        Quest quest = GetQuestFromGUIIndex(guiComp.UIIndex);
        if (quest != null)
        {
            // Stores the slot, not the quest. The quest is marked read, the popup is requested and
            // every quest-dependent element is redrawn.
            SelectedQuestIndex = guiComp.UIIndex;
            quest.ReadStatus = QuestsSpecsDB.QuestReadType.Read;
            popupOpen = true;
            InitQuests();
            return true;
        }
        return false;
    }
    private bool OnGoToQuestClick(JournalButtonGUIComponent guiComp)
    {
        // Both hover and click flags are set, so the button keeps its unselected look until
        // LateUpdate resets the click after the pointer leaves. The two go-to elements are marked
        // dirty right away.
        GoToQuestHovered = true;
        GoToQuestClicked = true;
        // Not very elegant, but I can't find where is the problem with the tooltip overriding
        // It is likely something with the order of execution
        SetComponentsDirty(JournalGUIType.GoToQuestButton);
        SetComponentsDirty(JournalGUIType.GoToQuestText);
        Quest quest = GetSelectedQuest();
        if (quest != null && questManager.IsVisible(quest))
        {
            List<Vector2> positions = questManager.GetPositions(quest);
            if (positions.Count > 0)
            {
                // With several positions, one is picked at random and the camera centers on it;
                // the popup then closes in LateUpdate. If the quest is hidden or has no positions,
                // the click is reported as unhandled, though the click flags set above stay set.
                Vector2 randomPosition = Utils.GetRandomListElement(positions);
                cameraController.CenterOnPosition(randomPosition, false);
                popupClose = true;
                return true;
            }
        }
        return false;
    }
    private bool OnScrollClick(JournalButtonGUIComponent guiComp)
    {
        bool up = true;
        // The button's UIIndex is matched against each category's up index first, then against the
        // down indexes. A button that matches neither is ignored.
        QuestCategoryGUIParameters categoryGUIParams = CategoryGUIParams.FirstOrDefault(q => q.UpScrollUIIndex == guiComp.UIIndex);
        if (categoryGUIParams == null)
        {
            categoryGUIParams = CategoryGUIParams.FirstOrDefault(q => q.DownScrollUIIndex == guiComp.UIIndex);
            if (categoryGUIParams == null)
            {
                return false;
            }
            up = false;
        }
        // Up moves the window one quest back and down one quest forward; only the clamped result
        // is stored.
        int offsetChange = (up) ? (-1) : (+1);
        int scrollOffset = categoryGUIParams.CurrentScrollOffset + offsetChange;
        List<Quest> questsOfCategory = GetQuestsOfCategory(categoryGUIParams.Category);
        categoryGUIParams.CurrentScrollOffset = Utils.ClampScrollOffset(scrollOffset, questsOfCategory.Count, categoryGUIParams.Spaces);
        int startIndex = GetCategoryStartGUIIndex(categoryGUIParams.Category);
        // The window moved only if the clamp kept the requested offset, and only a selection
        // inside this category's slots must follow it. The selected slot moves opposite to the
        // offset so it keeps the same quest: scrolling down by 1 moves slot 4 to slot 3.
        if (scrollOffset == categoryGUIParams.CurrentScrollOffset && SelectedQuestIndex >= startIndex && SelectedQuestIndex < startIndex + categoryGUIParams.Spaces)
        {
            int olderIndex = SelectedQuestIndex;
            SelectedQuestIndex -= offsetChange;
            // A selection shifted outside this category's slots is cleared, and if the shifted slot
            // holds no quest the previous selection is restored below.
            if (SelectedQuestIndex != Mathf.Clamp(SelectedQuestIndex, startIndex, startIndex + categoryGUIParams.Spaces - 1))
            {
                SelectedQuestIndex = -1;
                olderIndex = -1;
            }
            // Example: start 3, Spaces 2, selected slot 3, scroll down. The slot becomes 2, which
            // is outside 3..4, so both indexes are -1 and the selection stays cleared.
            Quest curQuest = GetSelectedQuest();
            if (curQuest == null)
            {
                SelectedQuestIndex = olderIndex;
            }
            else
            {
                // A quest still selected after the shift is marked read, as a click would do.
                curQuest.ReadStatus = QuestsSpecsDB.QuestReadType.Read;
            }
        }
        // Every handled scroll closes the popup and redraws the quest rows, whether or not the
        // offset changed.
        popupClose = true;
        InitQuests();
        return true;
    }
    private bool OnScrollHover(JournalButtonGUIComponent guiComp)
    {
        // Only the scroll buttons are redrawn; the new index takes effect in UpdateScrollButton.
        scrollHovered = guiComp.UIIndex;
        SetComponentsDirty(JournalGUIType.ScrollButton);
        return true;
    }
    private bool OnWidgetClick(JournalButtonGUIComponent guiComp)
    {
        // Closing is always allowed; opening is refused while BlockJournalFilter is set.
        if (!BlockJournalFilter || IsShown())
        {

            SetExpanded(!IsShown());
            return true;
        }
        return false;
    }
    private bool OnFilterClick(JournalButtonGUIComponent guiComp)
    {
        if (!BlockWhalesFilter)
        {
            // The toggle is stored in the shared GUI config, which UpdateFilterButton and
            // UpdateFilterOverlay read.
            gameDB.GUIConfig.WhalesFilterActive = !gameDB.GUIConfig.WhalesFilterActive;
            return true;
        }
        return false;
    }

    private bool OnWindsClick(JournalButtonGUIComponent guiComp)
    {
        if (!BlockWindsFilter)
        {
            gameDB.GUIConfig.WindsFilterActive = !gameDB.GUIConfig.WindsFilterActive;
            // Wind objects in the scene follow the new filter state straight away.
            WindManager.SetWindObjectsActive(gameDB.GUIConfig.WindsFilterActive);
            return true;
        }
        return false;
    }

    private bool OnWidgetHover(JournalButtonGUIComponent guiComp)
    {
        if (!BlockJournalFilter || IsShown())
        {
            // The overlay is dirtied too, because UpdateWidgetOverlay hides it while the widget is
            // highlighted.
            WidgetHighlight = true;
            SetComponentsDirty(JournalGUIType.WidgetButton);
            SetComponentsDirty(JournalGUIType.WidgetOverlay);
            return true;
        }
        return false;
    }

    private bool OnFilterHover(JournalButtonGUIComponent guiComp)
    {
        if (!BlockWhalesFilter)
        {
            FilterHighlight = true;
            SetComponentsDirty(JournalGUIType.FilterButton);
            return true;
        }
        return false;
    }
    private bool OnWindsHover(JournalButtonGUIComponent guiComp)
    {
        if (!BlockWindsFilter)
        {
            WindsHighlight = true;
            SetComponentsDirty(JournalGUIType.WindsButton);
            SetComponentsDirty(JournalGUIType.WindsOverlay);
            return true;
        }
        return false;
    }

    private bool OnHourglassHover(JournalButtonGUIComponent guiComp)
    {
        // Hourglass hover and close hover exclude each other: each hover clears the other flag and
        // both buttons are redrawn.
        hourglassHovered = true;
        closeHovered = false;
        SetComponentsDirty(JournalGUIType.HourglassButton);
        SetComponentsDirty(JournalGUIType.CloseButton);
        return true;
    }
    private bool OnHourglassClick(JournalButtonGUIComponent guiComp)
    {
        // The flipped value lives in the shared GUI config and decides the hourglass sprite and
        // tooltip.
        gameDB.GUIConfig.JournalHourglassActive = !gameDB.GUIConfig.JournalHourglassActive;
        SetComponentsDirty(JournalGUIType.HourglassButton);
        return true;
    }
    private bool OnCloseHover(JournalButtonGUIComponent guiComp)
    {
        closeHovered = true;
        hourglassHovered = false;
        SetComponentsDirty(JournalGUIType.CloseButton);
        SetComponentsDirty(JournalGUIType.HourglassButton);
        return true;
    }
    private bool OnCloseClick(JournalButtonGUIComponent guiComp)
    {
        // Closing waits for LateUpdate so it runs after this frame's input handling.
        close = true;
        return true;
    }
    private bool OnPopupCloseHover(JournalButtonGUIComponent guiComp)
    {
        popupCloseHovered = true;
        SetComponentsDirty(JournalGUIType.PopupCloseButton);
        return true;
    }
    private bool OnPopupCloseClick(JournalButtonGUIComponent guiComp)
    {
        popupClose = true;
        // Clearing the selection empties the description, rewards and go-to button on the next
        // redraw; the popup itself hides in LateUpdate.
        SelectedQuestIndex = -1;
        InitQuests();
        return true;
    }
    private bool OnHelpHover(JournalButtonGUIComponent guiComp)
    {
		// The highlight is set even when help can't open, but UpdateHelpIcon then shows the
		// disabled sprite anyway. The return value reports whether help can open.
		helpHighlight = true;
		SetComponentsDirty (JournalGUIType.HelpButton);
		return simEventManager.CanShowTutorialPopup ();
    }
	private bool OnHelpClick(JournalButtonGUIComponent guiComp)
    {
		if (simEventManager.CanShowTutorialPopup ()) {
			// The button is redrawn because the popup's availability, as judged by
			// CanShowTutorialPopup, can change once it opens.
			tutorialPopupManager.ShowPopup (TutorialPopupManager.TutorialPopupType.Journal, 0);
			SetComponentsDirty (JournalGUIType.HelpButton);
			return true;
		}
		return false;
    }
    #region Public methods
    #region GUIManager overrides
    public void ShowUI()
    {
        // Has no effect when the journal is already open.
        SetExpanded(true);
    }
    public void SetExpanded(bool expand)
    {
        // Acts only on a real change. Opening resets selection and popup through OnShowUI,
        // notifies the coordinator and calls ShowGUI. Closing notifies the coordinator and calls
        // HideGUI. In both cases every component is redrawn.
        bool curValue = ExpandedGUI.activeInHierarchy;
        if (curValue ^ expand) // expand != curValue
        {
            ExpandedGUI.SetActive(expand);
            if (!curValue)
            {
                OnShowUI();
                Singleton<NavigationGUICoordinator>.Instance.OnJournalExpanded();
                ShowGUI();
            }
            else
            {
                Singleton<NavigationGUICoordinator>.Instance.OnJournalClosed();
                HideGUI();
            }
            SetAllComponentsDirty();
        }
    }

    public bool OnClick(JournalButtonGUIComponent guiComp)
    {
        // Routes a click by the button's GUIType; true means the click was handled, and ids
        // without a case return false.
        switch (guiComp.GUIType)
        {
            case JournalGUIType.QuestButton:
                return OnQuestClick(guiComp);
            case JournalGUIType.GoToQuestButton:
                return OnGoToQuestClick(guiComp);
            case JournalGUIType.ScrollButton:
                return OnScrollClick(guiComp);
            case JournalGUIType.WidgetButton:
                return OnWidgetClick(guiComp);
            case JournalGUIType.CloseButton:
                return OnCloseClick(guiComp);
            case JournalGUIType.HourglassButton:
                return OnHourglassClick(guiComp);
            case JournalGUIType.FilterButton:
                return OnFilterClick(guiComp);
            case JournalGUIType.WindsButton:
                return OnWindsClick(guiComp);
            case JournalGUIType.PopupCloseButton:
                return OnPopupCloseClick(guiComp);
			case JournalGUIType.HelpButton:
				return OnHelpClick (guiComp);
            default:
                return false;
        }
    }
    public bool OnHover(JournalButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case JournalGUIType.QuestButton:
                return OnQuestHover(guiComp);
            case JournalGUIType.GoToQuestButton:
                // The go-to hover is handled inline with the same visibility and position checks
                // as the click, so an unusable button never lights up or stops its overlay.
                Quest quest = GetSelectedQuest();
                if (quest == null || !questManager.IsVisible(quest))
                {
                    return false;
                }
                List<Vector2> positions = questManager.GetPositions(quest);
                if (positions.Count == 0)
                {
                    return false;
                }
                GoToQuestHovered = true;
                SetComponentsDirty(JournalGUIType.GoToQuestButton);
                SetComponentsDirty(JournalGUIType.GoToQuestText);
                SetComponentsDirty(JournalGUIType.GoToQuestOverlay);
                return true;
            case JournalGUIType.ScrollButton:
                return OnScrollHover(guiComp);
            case JournalGUIType.CloseButton:
                return OnCloseHover(guiComp);
            case JournalGUIType.HourglassButton:
                return OnHourglassHover(guiComp);
            case JournalGUIType.WidgetButton:
                return OnWidgetHover(guiComp);
            case JournalGUIType.FilterButton:
                return OnFilterHover(guiComp);
            case JournalGUIType.WindsButton:
                return OnWindsHover(guiComp);
            case JournalGUIType.PopupCloseButton:
                return OnPopupCloseHover(guiComp);
			case JournalGUIType.HelpButton:
				return OnHelpHover (guiComp);
            default:
                return false;
        }
    }
    protected override void OnHoverNothing()
    {
        // Each set hover flag is reset and only the elements it affects are dirtied, so frames
        // with nothing hovered and nothing previously hovered mark nothing dirty.
        if (HoveredQuestIndex != -1)
        {
            HoveredQuestIndex = -1;
            SetComponentsDirty(JournalGUIType.QuestBack);
            SetComponentsDirty(JournalGUIType.QuestTitle);
            SetComponentsDirty(JournalGUIType.QuestOverlay);
        }
        if (GoToQuestHovered)
        {
            GoToQuestHovered = false;
            SetComponentsDirty(JournalGUIType.GoToQuestButton);
            SetComponentsDirty(JournalGUIType.GoToQuestText);
            SetComponentsDirty(JournalGUIType.GoToQuestOverlay);
        }
        if (scrollHovered != -1)
        {
            scrollHovered = -1;
            SetComponentsDirty(JournalGUIType.ScrollButton);
        }
        if (closeHovered)
        {
            closeHovered = false;
            SetComponentsDirty(JournalGUIType.CloseButton);
        }
        if (hourglassHovered)
        {
            hourglassHovered = false;
            SetComponentsDirty(JournalGUIType.HourglassButton);
        }
        if (WidgetHighlight)
        {
            WidgetHighlight = false;
            SetComponentsDirty(JournalGUIType.WidgetButton);
            SetComponentsDirty(JournalGUIType.WidgetOverlay);
        }
        if (FilterHighlight)
        {
            FilterHighlight = false;
            SetComponentsDirty(JournalGUIType.FilterButton);
        }
        if (WindsHighlight)
        {
            WindsHighlight = false;
            SetComponentsDirty(JournalGUIType.WindsButton);
            SetComponentsDirty(JournalGUIType.WindsOverlay);
        }
        if (popupCloseHovered)
        {
            popupCloseHovered = false;
            SetComponentsDirty(JournalGUIType.PopupCloseButton);
        }
		if (helpHighlight) {
			helpHighlight = false;
			SetComponentsDirty(JournalGUIType.HelpButton);
		}
    }
    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        // comp.ID is cast to JournalGUIType, and the component is cast to the class its Update
        // method expects. A component of another class throws InvalidCastException. Ids with no
        // case, such as QuestButton, WidgetButton, FilterButton, HourglassButton and CloseButton,
        // are not redrawn here.
        switch ((JournalGUIType)comp.ID)
        {
            case JournalGUIType.QuestIcon:
                UpdateQuestIcon((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.QuestTitle:
                UpdateQuestTitle((JournalTextGUIComponent)comp.component);
                break;
            case JournalGUIType.QuestDescription:
                UpdateQuestDescription((JournalTextGUIComponent)comp.component);
                break;
            case JournalGUIType.GoToQuestButton:
                UpdateGoToQuest((JournalButtonGUIComponent)comp.component);
                break;
            case JournalGUIType.GoToQuestOverlay:
                UpdateGoToQuestOverlay((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.GoToQuestText:
                UpdateGoToQuestTitle((JournalTextGUIComponent)comp.component);
                break;
            case JournalGUIType.ScrollButton:
                UpdateScrollButton((JournalButtonGUIComponent)comp.component);
                break;
            case JournalGUIType.WidgetSprite:
                UpdateWidgetButton((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.WidgetOverlay:
                UpdateWidgetOverlay((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.FilterSprite:
                UpdateFilterButton((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.WindsButton:
                UpdateWindsButton((JournalButtonGUIComponent)comp.component);
                break;
            case JournalGUIType.WindsOverlay:
                UpdateWindsOverlay((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.HourglassIcon:
                UpdateHourglassButton((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.CloseIcon:
                UpdateCloseButton((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.QuestBack:
                UpdateQuestBack((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.QuestOverlay:
                UpdateQuestOverlay((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.QuestStatusIcon:
                UpdateQuestStatusIcon((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.PopupQuestTitle:
                UpdatePopupQuestTitle((JournalTextGUIComponent)comp.component);
                break;
            case JournalGUIType.PopupCloseButton:
                UpdatePopupCloseButton((JournalButtonGUIComponent)comp.component);
                break;
			case JournalGUIType.HelpButton:
				UpdateHelpIcon((JournalButtonGUIComponent)comp.component);
				break;
            case JournalGUIType.RewardIcon:
                UpdateRewardIcon((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.RewardText:
                UpdateRewardText((JournalTextGUIComponent)comp.component);
                break;
            case JournalGUIType.RewardTextBack:
                UpdateRewardTextBack((JournalSpriteGUIComponent)comp.component);
                break;
            case JournalGUIType.FilterOverlay:
                UpdateFilterOverlay((JournalSpriteGUIComponent)comp.component);
                break;
        }
    }
    /// <summary>
    /// Redraws happen per element through UpdateGUIComponent, so nothing is done here.
    /// </summary>
    protected override void UpdateAllGUIComponents()
    {
    }
    #endregion
    private void InitQuests()
    {
        // Marks dirty every element that depends on the quest slots or the selected quest. It is
        // called after each selection, hover or scroll change.
        SetComponentsDirty(JournalGUIType.QuestBack);
        SetComponentsDirty(JournalGUIType.QuestOverlay);
        SetComponentsDirty(JournalGUIType.QuestIcon);
        SetComponentsDirty(JournalGUIType.QuestStatusIcon);
        SetComponentsDirty(JournalGUIType.QuestTitle);
        SetComponentsDirty(JournalGUIType.PopupQuestTitle);
        SetComponentsDirty(JournalGUIType.PopupCloseButton);
        SetComponentsDirty(JournalGUIType.QuestDescription);
        SetComponentsDirty(JournalGUIType.GoToQuestButton);
        SetComponentsDirty(JournalGUIType.GoToQuestOverlay);
        SetComponentsDirty(JournalGUIType.GoToQuestText);
        SetComponentsDirty(JournalGUIType.RewardIcon);
        SetComponentsDirty(JournalGUIType.RewardText);
        SetComponentsDirty(JournalGUIType.RewardTextBack);
    }

    protected override void Init()
    {
        // Clears the selection and go-to state and hides the popup. This runs whenever the journal
        // is shown and when a level loads.
        SelectedQuestIndex = -1;
        GoToQuestHovered = false;
        GoToQuestClicked = false;
        PopupObject.SetActive(false);
        SetAllComponentsDirty();
    }

    private void LateUpdate()
    {
        // We have to handle this separately, because we cannot set the button
        // to 'Released' visual state in OnClick, because right after OnClick the hover
        // event comes and the GUI would change the icon to HighlightIcon
        // so it has to be set in LateUpdate
        if (!GoToQuestHovered && GoToQuestClicked)
        {
            GoToQuestClicked = false;
            // Not very elegant, but I can't find where is the problem with the tooltip overriding
            // It is likely something with the order of execution
            SetComponentsDirty(JournalGUIType.GoToQuestButton);
            SetComponentsDirty(JournalGUIType.GoToQuestText);
            SetComponentsDirty(JournalGUIType.GoToQuestOverlay);
        }
        // Requests raised by OnCloseClick and by the popup-closing handlers run here, after the
        // frame's clicks and hovers, and are then reset.
        if (close)
        {
            SetExpanded(false);
            close = false;
        }
        if (popupClose)
        {
            PopupObject.SetActive(false);
            popupClose = false;
        }
        // The journal hotkey toggles the panel under the same rule as the widget click: it can
        // always close the panel, but it can open it only when BlockJournalFilter is off.
        if (Singleton<HotkeyManager>.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.Journal))
        {
            if (!BlockJournalFilter || IsShown())
            {
                SetExpanded(!IsShown());
            }
        }
    }
    #endregion
    #endregion
}
