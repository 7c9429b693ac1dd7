/*
 * Hub through which the navigation panels notify each other: a panel calls one of the handlers,
 * and the coordinator forwards the change to the other panels assigned in the inspector. Most
 * handlers mark panels dirty with SetAllComponentsDirty, show or hide the skill, class-choice and
 * inventory panels, or pass a selected person index along. A GUIType caller argument lets a
 * handler skip the panel that raised the event. Index -1 is used for the captain rather than a
 * crew member. Handlers that expand or close a main panel also ask the HourglassManager on this
 * GameObject to update.
 */
using UnityEngine;

public class NavigationGUICoordinator : Singleton<NavigationGUICoordinator>
{
	/// <summary>
	/// Identifies the panel that raised an event, so handlers can avoid echoing the change back to
	/// it.
	/// </summary>
	public enum GUIType
	{
		Captain,
		Crew,
		Skills,
		Ship,
		Journal,
		Other
	};

	// References to all GUI components that need to update in response to certain events
	public JournalGUIManager JournalGUI;

	public CaptainGUIManager CaptainGUI2;
	public CrewGUIManager CrewGUI2;
	
	public SkillsGUIManager SkillsCaptainGUI;
	public SkillsGUIManager SkillsCrewSelectionGUI;
	public SkillsGUIManager SkillsCrewTooltipGUI;
	public SkillsGUIManager CrewClassChoiceGUI;
	public ShipGUIManager ShipGUI2;
	public NonCityHarborGUIManager NonCityHarborGUI;
	
	public InventoryGUIManager CaptainInventoryGUI;
	public InventoryGUIManager CrewInventoryGUI;
	public NavigationGUIManager NavigationGUI;
	public SimulationEventManager EventManager;
	public QuestMapManager QuestMapManager;
	
	public ShipNavigation Ship;
	public Events2Manager EventsManager;
	public EventsGUIManager EventsGUI;
	
	public Combat2GUIManager CombatGUI;
	public PostCombatGUIManager PostCombatGUI;
	
	public Sprite ActiveTab;
	public Sprite InactiveTab;

	public Sprite ActiveCrewCaptainButton;
	public Sprite InactiveCrewCaptainButton;

	/// <summary>
	/// Protected so code outside the class hierarchy cannot construct it with new.
	/// </summary>
	protected NavigationGUICoordinator() { }
	
	/// <summary>
	/// Marks every panel dirty; the crew and combat panels are refreshed only while shown.
	/// </summary>
	public void UpdateAllGUI()
	{
		CaptainGUI2.SetAllComponentsDirty();
		if (CrewGUI2.IsShown())
            CrewGUI2.SetAllComponentsDirty();
		ShipGUI2.SetAllComponentsDirty();
		ShipGUI2.CheckShipType();
		SkillsCaptainGUI.SetAllComponentsDirty();
		CaptainInventoryGUI.SetAllComponentsDirty();
		CrewInventoryGUI.SetAllComponentsDirty();
		JournalGUI.SetAllComponentsDirty();

        NavigationGUI.SetAllComponentsDirty();
		EventsGUI.SetAllComponentsDirty();
        if (CombatGUI.IsShown())
		    CombatGUI.SetAllComponentsDirty();
	}

	public void CloseAllGUI()
	{
		// CrewGUI2 is activated in OnShipExpanded and deactivated in OnShipClosed, so its
		// visibility shows whether the ship panel is open.
		if (CrewGUI2.IsShown())
			ShipGUI2.SetExpanded(false);
		CaptainGUI2.SetExpanded(false);
		JournalGUI.SetExpanded(false);
	}

	public void OnCaptainSelected(GUIType caller, bool clicked)
	{
		SkillsCaptainGUI.OnPersonChange();
		// -1 clears any crew selection on the ship panel.
		ShipGUI2.SelectMember(-1, clicked);

		// The captain panel is expanded only when the selection came from a panel other than the
		// captain or crew panel.
		if (caller != GUIType.Captain && caller != GUIType.Crew)
		{
			CaptainGUI2.SetExpanded(true);
		}
	}

	/// <summary>
	/// Example: index 2 from Ship highlights crew member 2 in the crew panel only; index -1 from
	/// Crew highlights -1 on the ship panel and triggers the captain hover.
	/// </summary>
	public void OnCrewMemberHovered(int index, GUIType caller) {
		if (caller != GUIType.Ship)
			ShipGUI2.HighlightMember(index);
		if (caller != GUIType.Crew && index != -1)
			CrewGUI2.HighlightMember(index);
		if (caller != GUIType.Captain && index == -1)
			CaptainGUI2.OnCaptainHovered();
	}

	public void OnCrewMemberSelected(int index, GUIType caller, bool clicked) {
		ShipGUI2.SelectMember(index, clicked);
		// Resets the crew skill selection, so a newly selected member starts with no skill chosen.
		CrewGUI2.SkillSelected = -1;

		if (SkillsCrewSelectionGUI.IsShown()) {
			// PersonIndex is set before OnPersonChange so the refresh uses the new member.
			SkillsCrewSelectionGUI.PersonIndex = index;
			SkillsCrewSelectionGUI.OnPersonChange();
		}

		if (CrewClassChoiceGUI.IsShown()) {
			CrewClassChoiceGUI.PersonIndex = index;
			CrewClassChoiceGUI.OnPersonChange();
		}

		if (SkillsCrewTooltipGUI.IsShown()) {
			SkillsCrewTooltipGUI.PersonIndex = index;
			SkillsCrewTooltipGUI.OnPersonChange();
		}

		if (CrewInventoryGUI.IsShown()) {
			CrewInventoryGUI.OnPersonChange(index);
		}

		// When the selection did not come from the crew or captain panel, the crew panel is told
		// which member to select. The ship panel is expanded first only if the crew panel is
		// hidden.
		if (caller != GUIType.Crew && caller != GUIType.Captain)
		{
			if (!CrewGUI2.IsShown())
				ShipGUI2.SetExpanded(true);
			CrewGUI2.SelectMember(index);
		}
	}

	public void OnCaptainSkillSelected(int skillIndex) {
		// Shown before the skill is selected, so the selection is applied to a visible panel.
		SkillsCaptainGUI.ShowGUI();
		SkillsCaptainGUI.OnSkillSelected(skillIndex);
	}

	public void OnSkillUnlocked()
	{
		NonCityHarborGUI.OnSkillUnlocked();
		CrewGUI2.OnSkillUnlocked();
		CaptainGUI2.OnSkillUnlocked();
	}

	public void OnShipClosed()
	{
		// Hides the crew panel and every per-crew subpanel that is open.
		CrewGUI2.gameObject.SetActive(false);

		GetComponent<HourglassManager>().UpdateHourglass();

		if (SkillsCrewSelectionGUI.IsShown())
			SkillsCrewSelectionGUI.HideGUI();
		if (CrewClassChoiceGUI.IsShown())
			CrewClassChoiceGUI.HideGUI();
		if (SkillsCrewTooltipGUI.IsShown())
			SkillsCrewTooltipGUI.HideGUI();
		if (CrewInventoryGUI.IsShown())
			CrewInventoryGUI.HideGUI();
	}

	public void OnShipExpanded()
	{
		CrewGUI2.gameObject.SetActive(true);
		CrewGUI2.OnShowUI();

		GetComponent<HourglassManager>().UpdateHourglass();
	}

	public void OnJournalClosed()
	{
        GetComponent<HourglassManager>().UpdateHourglass();
    }

	/// <summary>
	/// Expanding the journal collapses the captain panel, and OnCaptainExpanded does the reverse,
	/// so only one of the two is open.
	/// </summary>
	public void OnJournalExpanded()
	{
		CaptainGUI2.SetExpanded(false);

		GetComponent<HourglassManager>().UpdateHourglass();
	}

	public void OnCaptainClosed()
	{
		// Closing the captain panel clears the ship's crew selection and hides the captain's skill
		// and inventory panels.
		ShipGUI2.SelectMember(-1, false);
		SkillsCaptainGUI.HideGUI();
		CaptainInventoryGUI.HideGUI();

		GetComponent<HourglassManager>().UpdateHourglass();
	}

	public void OnCaptainExpanded()
	{
		ShipGUI2.SelectMember(-1, false);
		JournalGUI.SetExpanded(false);

		GetComponent<HourglassManager>().UpdateHourglass();
	}

	public void OnCaptainSkillsClosed()
	{
		CaptainGUI2.SkillSelected = -1;
		CaptainGUI2.SetAllComponentsDirty();
	}

    /// <summary>
    /// Toggles the crew skill selection panel, pointing it at the given member when opening.
    /// </summary>
    public void OnCrewSkillBranchChoiceClicked(int index)
    {
        if (SkillsCrewSelectionGUI.IsShown())
            SkillsCrewSelectionGUI.HideGUI();
        else
        {
            SkillsCrewSelectionGUI.ShowGUI();
            SkillsCrewSelectionGUI.PersonIndex = index;
            SkillsCrewSelectionGUI.OnPersonChange();
        }
    }

    public void OnCrewSkillSelected()
    {
        ShowCrewSkillTooltip(CrewGUI2.CrewSelected);
    }

    /// <summary>
    /// The skill tooltip replaces the selection panel and the crew inventory, so only one crew
    /// detail panel is open at a time.
    /// </summary>
    void ShowCrewSkillTooltip(int index)
    {
        SkillsCrewSelectionGUI.HideGUI();
        SkillsCrewTooltipGUI.ShowGUI();
        SkillsCrewTooltipGUI.PersonIndex = index;
        SkillsCrewTooltipGUI.OnPersonChange();

        if (CrewInventoryGUI.IsShown())
            CrewInventoryGUI.HideGUI();
    }

	public void OnCaptainSkillUnlocked()
	{
		// Recomputes the captain's combat dice before the captain panel is redrawn.
		DBUtils.Instance.UpdateCaptainCombatDice();
        DBUtils.Instance.UpdateCaptainCombatDices();
        CaptainGUI2.SetAllComponentsDirty();
	}
	
	public void OnCrewSkillUnlocked()
	{
		SkillsCrewSelectionGUI.HideGUI();
		CrewGUI2.SetAllComponentsDirty();
	}

	public void OnCabinBoyUpgraded()
	{
		CrewClassChoiceGUI.HideGUI();
		CrewGUI2.SetAllComponentsDirty();
		ShipGUI2.SetAllComponentsDirty();
	}

	public void OnCrewClassChoiceClicked(int index)
	{
		if (CrewClassChoiceGUI.IsShown())
			CrewClassChoiceGUI.HideGUI();
		else
		{
			CrewClassChoiceGUI.ShowGUI();
			CrewClassChoiceGUI.PersonIndex = index;
			CrewClassChoiceGUI.OnPersonChange();
		}
	}
	
	public void OnCaptainObjectClicked() {
		if (!CaptainInventoryGUI.IsShown())
			CaptainInventoryGUI.ShowGUI();
		CaptainInventoryGUI.OnObjectSelected(LevelManager.Instance.gameDB.Captain.OwnedObject);
	}

	public void OnCaptainObjectClosed() {
		CaptainGUI2.SetAllComponentsDirty();
	}

	public void OnCaptainObjectChanged() {
        CaptainGUI2.SetAllComponentsDirty();
        if (CrewGUI2.IsShown()) {
		    CrewGUI2.SetAllComponentsDirty();
		    CrewInventoryGUI.SetAllComponentsDirty();
		}
	}

	public void OnCrewObjectClicked() {
		// A null member means nothing is opened; otherwise the inventory is shown and the skill
		// panels are hidden.
		CrewMember member = LevelManager.Instance.gameDB.GetHiredMember(CrewGUI2.CrewSelected);
		if (member != null)
		{
			if (!CrewInventoryGUI.IsShown())
				CrewInventoryGUI.ShowGUI();
			CrewInventoryGUI.OnObjectSelected(member != null ? member.OwnedObject : ObjectsDB.ObjectType.NoObject);

			if (SkillsCrewSelectionGUI.IsShown())
				SkillsCrewSelectionGUI.HideGUI();
			if (SkillsCrewTooltipGUI.IsShown())
				SkillsCrewTooltipGUI.HideGUI();
		}
	}
	
	public void OnCrewObjectClosed() {
		CrewGUI2.SetAllComponentsDirty();
	}

	public void OnCrewObjectChanged() {
		CaptainGUI2.SetAllComponentsDirty();
		CrewGUI2.SetAllComponentsDirty();
		CaptainInventoryGUI.SetAllComponentsDirty();
	}

	public void OnSlotAssignmentChanged() {
		NavigationGUI.SetAllComponentsDirty();
	}

	public void OnMenuOpened()
	{
		NavigationGUI.SetAllComponentsDirty();
	}

	public void OnMenuClosed()
	{
		NavigationGUI.SetAllComponentsDirty();
	}

	public void OnResourceChange(ShipDB.ResourceType resource, int change)
	{
		ShipGUI2.OnResourceChange(resource, change);
	}

	public void OnMemberKilled()
	{
		// Clamps the selection after the crew shrinks: with 2 members left and CrewSelected 2, it
		// becomes 1 and is reselected. If no crew remain it becomes -1, the captain's index. Crew
		// is passed as the caller so the crew panel is not re-selected.
		if (CrewGUI2.CrewSelected >= LevelManager.Instance.gameDB.HiredCrew.Count)
		{
			CrewGUI2.CrewSelected = LevelManager.Instance.gameDB.HiredCrew.Count - 1;
			CrewGUI2.SetAllComponentsDirty();
        	OnCrewMemberSelected(CrewGUI2.CrewSelected, NavigationGUICoordinator.GUIType.Crew, false);
		}
	}
}
