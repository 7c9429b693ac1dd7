/*
 * Drives the popup shown when the ship docks at a harbor that is not a city. It lists up to four
 * resource actions and shows whether each is available. Simulation events call ShowGUI and
 * HideGUI. UpdateInterface builds the rows and fills enabledOptions, which decides which hovers
 * and clicks are accepted. A click only records an index: LateUpdate then runs the action on the
 * current CityComponent, stores the amount in resourcesObtained and rebuilds the rows. Hover and
 * close flags are also set during input and consumed once per frame in LateUpdate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

public class NonCityHarborGUIManager : GUIManager
{
	/// <summary>
	/// Cast to int, these values are the GUI IDs that the harbor components return from GetGuiID
	/// and that the lookups below use.
	/// </summary>
	public enum HarborGUIType
	{
		HarborHeader,
		HarborOption,
		HarborCloseButton,
		HelpButton
	}

	/// <summary>
	/// Display state of one option row; UpdateInterface picks it, and the Add*Option methods turn
	/// it into text colour, icons and a tooltip.
	/// </summary>
	public enum OptionType
	{
		Enabled,
		Disabled,
		CargoFull,
		Waiting,
		Clicked
	}

	public GameObject OptionHighlightObject;
	public ShipNavigation Ship;
	public NavigationCameraController CameraController;
	public Vector3 CameraOffset;

	/// <summary>
	/// Row under the cursor this frame. LateUpdate moves the highlight onto it and then clears it,
	/// so the highlight stays only while hover is reported every frame.
	/// </summary>
	GameObject highlightedOption = null;
	/// <summary>
	/// Index of a clicked row that LateUpdate has not run yet; -1 means nothing is pending.
	/// </summary>
	int selectedOption = -1;
	bool mouseOverCloseButton = false;
	bool mouseOverHelpButton = false;
	CityComponent currentCity = null;
	/// <summary>
	/// One flag per row slot, true only for rows in the Enabled state; hover and click are accepted
	/// only where it is true.
	/// </summary>
	List<bool> enabledOptions;
	/// <summary>
	/// Amount gained in each slot during this visit, or -1 while not yet obtained; a slot that is
	/// not -1 makes its row show as Clicked.
	/// </summary>
	List<int> resourcesObtained;
	SimulationEventManager simEventManager;
	TutorialPopupManager tutorialPopupManager = null;
	bool closeButtonPressed = false;

	void OnEnable()
	{
		// Requires a SimulationEventManager in the scene; ShowGUI and HideGUI are subscribed to
		// the enter and leave events, and OnDisable removes the same pair.
		simEventManager = FindObjectOfType<SimulationEventManager>();

		simEventManager.RegisterTo(ShowGUI, (int)SimulationEventManager.SimulationEventType.NonCityHarborSimEvent);
		simEventManager.RegisterTo(HideGUI, (int)SimulationEventManager.SimulationEventType.OutOfNonCityHarbor);
	}

	void OnDisable()
	{
		simEventManager.UnregisterTo(HideGUI, (int)SimulationEventManager.SimulationEventType.OutOfNonCityHarbor);
		simEventManager.UnregisterTo(ShowGUI, (int)SimulationEventManager.SimulationEventType.NonCityHarborSimEvent);
	}

	// Use this for initialization
	void Start()
	{
		// The lists are created here; ClearResourceObtained then adds the four -1 slots that
		// UpdateInterface and LateUpdate index into.
		enabledOptions = new List<bool>();
		resourcesObtained = new List<int>();

		ClearResourceObtained();

		selectedOption = -1;

		Init();
	}

	public bool IsPopupInScreen()
	{
		// Moves the popup to the ship first, so the check tells whether the BoxCollider2D fits
		// inside the first camera's view at that spot.
		transform.position = Ship.transform.position;

		bool allColliderInScreen = Utils.IsColliderInScreen(GetComponent<BoxCollider2D>(), Cameras[0]);

		return allColliderInScreen;
	}

	public override void ShowGUI()
	{
		tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();

		// The camera is recentred on the ship plus CameraOffset only when it is idle, has not just
		// finished scrolling, and the popup would not fit on screen.
		bool cameraIsScrolling = CameraController.IsScrolling();
		bool popupInScreen = IsPopupInScreen();

		if (!cameraIsScrolling && !popupInScreen && !CameraController.IsScrollingJustFinished()) { // One frame after
			CameraController.CenterOnPosition(Ship.transform.position + CameraOffset, false);
			transform.position = Ship.transform.position;
			popupInScreen = true;
		}

		// Builds every row for the ship's current city and keeps that city in currentCity for
		// later clicks.
		UpdateInterface(Ship.CurrentCity);
		SetTimeClick();
	}

	public override void HideGUI()
	{
		// Clears the pending close flag and the obtained amounts, and hides the header.
		Init();
	}

	public void OnSkillUnlocked()
	{
		// Skills decide whether food, water and wood rows are Disabled, so the rows are rebuilt on
		// unlock, but only while this popup is the open one.
		if (simEventManager.CurrentPopup == SimulationEventManager.PopupType.NonCityHarbor)
		{
			UpdateInterface(currentCity);
		}
	}

	void ClearResourceObtained()
	{
		resourcesObtained.Clear();
		// Four slots cover the largest layout, a whaling station with four rows.
		for (int i = 0; i < 4; i++)
		{
			resourcesObtained.Add(-1);
		}
	}

	void AddGetOilOption(OptionType enabled, int option)
	{
		TaggedGUIComponent wrapper = GetGUIComponentByIDandIndex((int)HarborGUIType.HarborOption, option);
		NonCityHarborOptionGUIComponent comp = (NonCityHarborOptionGUIComponent)wrapper.component;
		comp.gameObject.SetActive(true);

		// Before use the row shows the city's oil treatment cost as its price; after use it shows
		// the amount obtained next to the oil icon.
		Sprite leftIcon = enabled == OptionType.Enabled ? NonCityHarborGUISingleton.Instance.EnabledGetOilIcon : NonCityHarborGUISingleton.Instance.DisabledGetOilIcon;

		if (enabled != OptionType.Clicked)
			comp.Change(enabled == OptionType.Enabled, NonCityHarborGUISingleton.Instance.GetOilDescription, leftIcon, currentCity.GetOilTreatmentCost());
		else
			comp.Change(false, NonCityHarborGUISingleton.Instance.ResourceObtainedDescription, leftIcon, 0,  NonCityHarborGUISingleton.Instance.OilIcon, resourcesObtained[option]);

		// Tooltip
		TooltipComponent tooltipComp = comp.GetComponent<TooltipComponent>();

		// Only Enabled, Disabled and Clicked set a tooltip here, which are the three states
		// UpdateInterface gives this row.
		switch (enabled) {
			case OptionType.Enabled:
				tooltipComp.TooltipText = "Treat the blubber to transform it to oil";
				break;
			case OptionType.Disabled:
				tooltipComp.TooltipText = "You have no blubber to treat";
				break;
			case OptionType.Clicked:
				tooltipComp.TooltipText = "Blubber treated";
				break;
		}
	}

	string GetNextHuntFoodDate()
	{
		NonCityHarbor harbor = gameDB.NonCityHarbors.GetHarborFromCity(currentCity.City, currentCity.IDSafeDock);
		System.DateTime lastActivation = harbor.LastHuntFoodActivation.GetDateTime();
		// The date is seven days after the last hunt, written as day plus suffix, month name and
		// year. DaySuffixes is indexed by day of month (1–31) and MonthNames by month (1–12).
		// Example: a last hunt on 28 March gives 4 April.
		System.DateTime nextMonday = lastActivation.AddDays(7);
		string nextMondayString = nextMonday.Day + gameStaticDB.CalendarInfo.DaySuffixes[nextMonday.Day] + " " +
			gameStaticDB.CalendarInfo.MonthNames[nextMonday.Month] + " " + nextMonday.Year;

		return nextMondayString;
	}

	void AddHuntFoodOption(OptionType enabled, int option)
	{
		TaggedGUIComponent wrapper = GetGUIComponentByIDandIndex((int)HarborGUIType.HarborOption, option);
		NonCityHarborOptionGUIComponent comp = (NonCityHarborOptionGUIComponent)wrapper.component;
		comp.gameObject.SetActive(true);

		Sprite leftIcon = enabled == OptionType.Enabled ? NonCityHarborGUISingleton.Instance.EnabledHuntFoodIcon : NonCityHarborGUISingleton.Instance.DisabledHuntFoodIcon;

		// No price; the Waiting state adds the waiting icon on the right, and after use the food
		// amount appears with the food icon.
		if (enabled != OptionType.Clicked)
			comp.Change(enabled == OptionType.Enabled, NonCityHarborGUISingleton.Instance.HuntFoodDescription, leftIcon, 0, enabled == OptionType.Waiting ? NonCityHarborGUISingleton.Instance.WaitingIcon : null);
		else
			comp.Change(false, NonCityHarborGUISingleton.Instance.ResourceObtainedDescription, leftIcon, 0, NonCityHarborGUISingleton.Instance.FoodIcon, resourcesObtained[option]);

		// Tooltip
		TooltipComponent tooltipComp = comp.GetComponent<TooltipComponent>();

		switch (enabled) {
			case OptionType.Enabled:
				tooltipComp.TooltipText = "Spend one day to get food";
				break;
			case OptionType.Waiting:
				// Tells the player when the seven-day wait ends.
				tooltipComp.TooltipText = "Next food hunting will be available " + GetNextHuntFoodDate();
				break;
			case OptionType.Disabled:
				tooltipComp.TooltipText = "You need at least a crew member with <b>Hunter</b> skill";
				break;
			case OptionType.CargoFull:
				tooltipComp.TooltipText = "You don't have enough cargo space";
				break;
			case OptionType.Clicked:
				tooltipComp.TooltipText = "You can't hunt food";
				break;
		}
	}

	string GetNextFindWaterDate()
	{
		NonCityHarbor harbor = gameDB.NonCityHarbors.GetHarborFromCity(currentCity.City, currentCity.IDSafeDock);
		System.DateTime lastActivation = harbor.LastFindWaterActivation.GetDateTime();
		// Same seven-day computation as GetNextHuntFoodDate, based on the last water search.
		System.DateTime nextMonday = lastActivation.AddDays(7);
		string nextMondayString = nextMonday.Day + gameStaticDB.CalendarInfo.DaySuffixes[nextMonday.Day] + " " +
			gameStaticDB.CalendarInfo.MonthNames[nextMonday.Month] + " " + nextMonday.Year;
		
		return nextMondayString;
	}
	
	void AddFindWaterOption(OptionType enabled, int option)
	{
		TaggedGUIComponent wrapper = GetGUIComponentByIDandIndex((int)HarborGUIType.HarborOption, option);
		NonCityHarborOptionGUIComponent comp = (NonCityHarborOptionGUIComponent)wrapper.component;
		comp.gameObject.SetActive(true);

		Sprite leftIcon = enabled == OptionType.Enabled ? NonCityHarborGUISingleton.Instance.EnabledFindWaterIcon : NonCityHarborGUISingleton.Instance.DisabledFindWaterIcon;
		
		// Built the same way as the food row, with the water texts and icons and the Rhabdomancy
		// requirement.
		if (enabled != OptionType.Clicked)
			comp.Change(enabled == OptionType.Enabled, NonCityHarborGUISingleton.Instance.FindWaterDescription, leftIcon, 0, enabled == OptionType.Waiting ? NonCityHarborGUISingleton.Instance.WaitingIcon : null);
		else
			comp.Change(false, NonCityHarborGUISingleton.Instance.ResourceObtainedDescription, leftIcon, 0, NonCityHarborGUISingleton.Instance.WaterIcon, resourcesObtained[option]);

		// Tooltip
		TooltipComponent tooltipComp = comp.GetComponent<TooltipComponent>();
		
		switch (enabled) {
		case OptionType.Enabled:
			tooltipComp.TooltipText = "Spend one day to get water";
			break;
		case OptionType.Waiting:
			tooltipComp.TooltipText = "Next water search will be available " + GetNextFindWaterDate();
			break;
		case OptionType.Disabled:
			tooltipComp.TooltipText = "You need at least a crew member with <b>Rhabdomancy</b> skill";
			break;
		case OptionType.CargoFull:
			tooltipComp.TooltipText = "You don't have enough cargo space";
			break;
		case OptionType.Clicked:
			tooltipComp.TooltipText = "You can't find water";
			break;
		}
	}

	string GetNextChopWoodDate()
	{
		NonCityHarbor harbor = gameDB.NonCityHarbors.GetHarborFromCity(currentCity.City, currentCity.IDSafeDock);
		System.DateTime lastActivation = harbor.LastChopWoodActivation.GetDateTime();
		// Same seven-day computation, based on the last wood chopping.
		System.DateTime nextMonday = lastActivation.AddDays(7);
		string nextMondayString = nextMonday.Day + gameStaticDB.CalendarInfo.DaySuffixes[nextMonday.Day] + " " +
			gameStaticDB.CalendarInfo.MonthNames[nextMonday.Month] + " " + nextMonday.Year;
		
		return nextMondayString;
	}
	
	void AddChopWoodOption(OptionType enabled, int option)
	{
		TaggedGUIComponent wrapper = GetGUIComponentByIDandIndex((int)HarborGUIType.HarborOption, option);
		NonCityHarborOptionGUIComponent comp = (NonCityHarborOptionGUIComponent)wrapper.component;
		comp.gameObject.SetActive(true);

		Sprite leftIcon = enabled == OptionType.Enabled ? NonCityHarborGUISingleton.Instance.EnabledChopWoodIcon : NonCityHarborGUISingleton.Instance.DisabledChopWoodIcon;
		
		// Built the same way as the food row, with the wood texts and icons and the Lumberjack
		// requirement.
		if (enabled != OptionType.Clicked)
			comp.Change(enabled == OptionType.Enabled, NonCityHarborGUISingleton.Instance.ChopWoodDescription, leftIcon, 0, enabled == OptionType.Waiting ? NonCityHarborGUISingleton.Instance.WaitingIcon : null);
		else
			comp.Change(false, NonCityHarborGUISingleton.Instance.ResourceObtainedDescription, leftIcon, 0, NonCityHarborGUISingleton.Instance.WoodIcon, resourcesObtained[option]);

		// Tooltip
		TooltipComponent tooltipComp = comp.GetComponent<TooltipComponent>();
		
		switch (enabled) {
		case OptionType.Enabled:
			tooltipComp.TooltipText = "Spend one day to get wood";
			break;
		case OptionType.Waiting:
			tooltipComp.TooltipText = "You can look for wood from the " + GetNextChopWoodDate();
			break;
		case OptionType.Disabled:
			tooltipComp.TooltipText = "You need at least a crew member with <b>Lumberjack</b> skill";
			break;
		case OptionType.CargoFull:
			tooltipComp.TooltipText = "You don't have enough cargo space";
			break;
		case OptionType.Clicked:
			tooltipComp.TooltipText = "You can't look for wood";
			break;
		}
	}

	void HideOption(int option)
	{
		TaggedGUIComponent wrapper = GetGUIComponentByIDandIndex((int)HarborGUIType.HarborOption, option);
		// Deactivates the option row at this slot.
		wrapper.component.gameObject.SetActive(false);
	}

	void UpdateInterface(CityComponent city)
	{
		currentCity = city;
		// enabledOptions is refilled in slot order and always ends with four entries. Whaling
		// stations put oil, food, water and wood in slots 0–3. Other harbors put food, water and
		// wood in slots 0–2 and hide slot 3. LateUpdate's switches use the same slot mapping.
		enabledOptions.Clear();

		CityDB currentCityDB = gameStaticDB.GetCityRecord(city.City);
		NonCityHarbor harbor = gameDB.NonCityHarbors.GetHarborFromCity(city.City, city.IDSafeDock);
		System.DateTime now = gameDB.CurrentTime.GetDateTime();
		bool skillHunterActive = DBUtils.Instance.IsSkillActive(SkillsDB.SkillLevelType.Hunter);
		bool skillRhabdomancyActive = DBUtils.Instance.IsSkillActive(SkillsDB.SkillLevelType.Rhabdomancy);
		bool skillLumberjackActive = DBUtils.Instance.IsSkillActive(SkillsDB.SkillLevelType.Lumberjack);
		// Having no free barrels counts as full cargo; this blocks food, water and wood but not
		// oil.
		bool cargoFull = DBUtils.Instance.GetShipCargoBarrelsLeft() <= 0;

		if (currentCityDB.HarborType == HarborTypeDB.HarborTypeID.WhalingStation) {
			//////////////////
			// OPTION 1
			float shipBlubber = gameDB.Ship.Blubber;
			bool alreadyObtained = resourcesObtained[0] != -1;
			// Oil treatment needs both blubber aboard and some cash.
			bool isEnabled = shipBlubber > 0 && gameDB.Captain.Cash > 0;

			OptionType enabled;

			// Oil has no waiting period, so a used slot shows Clicked; otherwise the blubber and
			// cash check decides.
			if (alreadyObtained)
				enabled = OptionType.Clicked;
			else if (isEnabled)
				enabled = OptionType.Enabled;
			else
				enabled = OptionType.Disabled;

			AddGetOilOption(enabled, 0);
			enabledOptions.Add(enabled == OptionType.Enabled);

			//////////////////
			// OPTION 2
			System.DateTime lastHuntFoodActivation = harbor.LastHuntFoodActivation.GetDateTime();
			
			// Waiting check: with the last hunt on day 1 at noon, the row stays Waiting until day
			// 8 at noon, when the sum no longer exceeds now.
			bool huntFoodWaiting = lastHuntFoodActivation.AddDays(7) > now;
			bool alreadyObtained2 = resourcesObtained[1] != -1;

			// Order of precedence: already used this visit, then waiting, then missing skill, then
			// full cargo; the row is Enabled only if none of these applies.
			if (alreadyObtained2)
				enabled = OptionType.Clicked;
			else if (huntFoodWaiting)
				enabled = OptionType.Waiting;
			else if (!skillHunterActive)
				enabled = OptionType.Disabled;
			else if (cargoFull)
				enabled = OptionType.CargoFull;
			else
				enabled = OptionType.Enabled;

			AddHuntFoodOption(enabled, 1);
			enabledOptions.Add(enabled == OptionType.Enabled);

			//////////////////
			// OPTION 3
			System.DateTime lastFindWaterActivation = harbor.LastFindWaterActivation.GetDateTime();
			
			bool findWaterWaiting = lastFindWaterActivation.AddDays(7) > now;
			bool alreadyObtained3 = resourcesObtained[2] != -1;

			if (alreadyObtained3)
				enabled = OptionType.Clicked;
			else if (findWaterWaiting)
				enabled = OptionType.Waiting;
			else if (!skillRhabdomancyActive)
				enabled = OptionType.Disabled;
			else if (cargoFull)
				enabled = OptionType.CargoFull;
			else
				enabled = OptionType.Enabled;

			AddFindWaterOption(enabled, 2);
			enabledOptions.Add(enabled == OptionType.Enabled);

			//////////////////
			// OPTION 4
			System.DateTime lastChopWoodActivation = harbor.LastChopWoodActivation.GetDateTime();
			
			bool chopWoodWaiting = lastChopWoodActivation.AddDays(7) > now;
			bool alreadyObtained4 = resourcesObtained[3] != -1;

			if (alreadyObtained4)
				enabled = OptionType.Clicked;
			else if (chopWoodWaiting)
				enabled = OptionType.Waiting;
			else if (!skillLumberjackActive)
				enabled = OptionType.Disabled;
			else if (cargoFull)
				enabled = OptionType.CargoFull;
			else
				enabled = OptionType.Enabled;

			AddChopWoodOption(enabled, 3);
			enabledOptions.Add(enabled == OptionType.Enabled);
			
		} else { // No whaling station
			//////////////////
			// OPTION 1
			System.DateTime lastHuntFoodActivation = harbor.LastHuntFoodActivation.GetDateTime();
			
			bool huntFoodWaiting = lastHuntFoodActivation.AddDays(7) > now;
			// Without the oil row each action moves down one slot, so food reads slot 0 here.
			bool alreadyObtained2 = resourcesObtained[0] != -1;
			
			OptionType enabled;

			if (alreadyObtained2)
				enabled = OptionType.Clicked;
			else if (huntFoodWaiting)
				enabled = OptionType.Waiting;
			else if (!skillHunterActive)
				enabled = OptionType.Disabled;
			else if (cargoFull)
				enabled = OptionType.CargoFull;
			else
				enabled = OptionType.Enabled;
			
			AddHuntFoodOption(enabled, 0);
			enabledOptions.Add(enabled == OptionType.Enabled);
			
			//////////////////
			// OPTION 2
			System.DateTime lastFindWaterActivation = harbor.LastFindWaterActivation.GetDateTime();
			
			bool findWaterWaiting = lastFindWaterActivation.AddDays(7) > now;
			bool alreadyObtained3 = resourcesObtained[1] != -1;
			
			if (alreadyObtained3)
				enabled = OptionType.Clicked;
			else if (findWaterWaiting)
				enabled = OptionType.Waiting;
			else if (!skillRhabdomancyActive)
				enabled = OptionType.Disabled;
			else if (cargoFull)
				enabled = OptionType.CargoFull;
			else
				enabled = OptionType.Enabled;
			
			AddFindWaterOption(enabled, 1);
			enabledOptions.Add(enabled == OptionType.Enabled);
			
			//////////////////
			// OPTION 3
			System.DateTime lastChopWoodActivation = harbor.LastChopWoodActivation.GetDateTime();

			bool chopWoodWaiting = lastChopWoodActivation.AddDays(7) > now;
			bool alreadyObtained4 = resourcesObtained[2] != -1;
			
			if (alreadyObtained4)
				enabled = OptionType.Clicked;
			else if (chopWoodWaiting)
				enabled = OptionType.Waiting;
			else if (!skillLumberjackActive)
				enabled = OptionType.Disabled;
			else if (cargoFull)
				enabled = OptionType.CargoFull;
			else
				enabled = OptionType.Enabled;
			
			AddChopWoodOption(enabled, 2);
			enabledOptions.Add(enabled == OptionType.Enabled);

			// Hide fourth option
			enabledOptions.Add(false);
			HideOption(3);

		}
		
		// The header is activated here, and HideInterface deactivates it again.
		TaggedGUIComponent wrapperHeader = GetGUIComponentByIDandIndex((int)HarborGUIType.HarborHeader, 0);
		wrapperHeader.component.gameObject.SetActive(true);
	}
	
	protected override void UpdateAllGUIComponents()
	{
	}
	
	void UpdateHelp(NonCityHarborHelpGUIComponent GUIComp)
	{
		// Shows the disabled sprite whenever the tutorial popup cannot be shown; otherwise the
		// hover flag picks highlight or idle.
		if (!simEventManager.CanShowTutorialPopup()) {
			GUIComp.Change(TutorialPopupGUISingleton.Instance.HelpDisabled);
		} else {
			GUIComp.Change(mouseOverHelpButton ? TutorialPopupGUISingleton.Instance.HelpHighlight :
			                                                        TutorialPopupGUISingleton.Instance.HelpIdle);
		}
	}
	
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		// Only the help button is redrawn when components are marked dirty.
		switch (comp.ID) {
		case (int)HarborGUIType.HelpButton:
			UpdateHelp((NonCityHarborHelpGUIComponent)comp.component);
			break;
		default:
			break;
		}
	}
	
	public bool OnMouseOver(NonCityHarborOptionGUIComponent GUIComp)
	{
		// Stores the row for LateUpdate to highlight, but only if the row is enabled; the return
		// value tells the caller whether the hover was accepted.
		if (enabledOptions[GUIComp.UIIndex]) {
			highlightedOption = GUIComp.gameObject;
			return true;
		} else {
			return false;
		}
	}
	
	public bool OnClick(NonCityHarborOptionGUIComponent GUIComp)
	{
		// A click on an enabled row only stores its index; the action runs in the next LateUpdate.
		if (enabledOptions[GUIComp.UIIndex] == true) {
			selectedOption = GUIComp.UIIndex;
			return true;
		} else {
			return false;
		}
	}
	
	public bool OnMouseOver(NonCityHarborCloseGUIComponent GUIComp)
	{
		// A one-frame flag that LateUpdate turns into the close button highlight.
		mouseOverCloseButton = true;
		return true;
	}
	
	public bool OnClick(NonCityHarborCloseGUIComponent GUIComp)
	{
		// Closing waits for LateUpdate, which plays the sound and hides the popup.
		closeButtonPressed = true;
		return true;
	}
	
	public bool OnMouseOver(NonCityHarborHelpGUIComponent GUIComp)
	{
		// Marks the help button dirty so it redraws highlighted; the hover counts only when the
		// tutorial can be shown.
		mouseOverHelpButton = true;
		SetComponentsDirty((int)HarborGUIType.HelpButton);
		return simEventManager.CanShowTutorialPopup();
	}
	
	public bool OnClick(NonCityHarborHelpGUIComponent GUIComp)
	{
		if (simEventManager.CanShowTutorialPopup()) {
			// tutorialPopupManager is looked up in ShowGUI, so this relies on the popup having
			// been shown.
			tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.SafeDock, 0);
			SetComponentsDirty((int)HarborGUIType.HelpButton);
			return true;
		} else {
			return false;
		}
	}
	
	void HideInterface()
	{
		// Deactivates every header component and the option highlight.
		List<TaggedGUIComponent> components = GetGUIComponentsByID((int)HarborGUIType.HarborHeader, false);
		foreach (TaggedGUIComponent comp in components) {
			comp.component.gameObject.SetActive(false);
		}

		OptionHighlightObject.SetActive(false);
	}

	protected override void Init()
	{
		// Start and HideGUI both call this to reset the close flag and the obtained amounts and to
		// hide the header.
		closeButtonPressed = false;

		ClearResourceObtained();

		HideInterface();
	}

	// Update is called once per frame
	void LateUpdate()
	{
		// Runs once per frame and consumes the flags set by the hover and click callbacks; the
		// highlight follows the hovered row for this frame only.
		if (highlightedOption != null) {
			OptionHighlightObject.SetActive(true);
			OptionHighlightObject.transform.position = highlightedOption.transform.position;
			highlightedOption = null;
		} else {
			OptionHighlightObject.SetActive(false);
		}

		// Runs the CityComponent action for the pending click. The returned amount fills the slot,
		// so the row shows as Clicked after the rebuild below. The slot-to-action mapping matches
		// UpdateInterface for both harbor types.
		if (selectedOption != -1) {
			CityDB currentCityDB = gameStaticDB.GetCityRecord(currentCity.City);

			if (currentCityDB.HarborType == HarborTypeDB.HarborTypeID.WhalingStation) {
				switch (selectedOption) {
				case 0:
					resourcesObtained[selectedOption] = currentCity.GetOil();
					break;
				case 1:
					resourcesObtained[selectedOption] = currentCity.HuntFood();
					break;
				case 2:
					resourcesObtained[selectedOption] = currentCity.FindWater();
					break;
				case 3:
					resourcesObtained[selectedOption] = currentCity.ChopWood();
					break;
				}
			} else {
				switch (selectedOption) {
				case 0:
					resourcesObtained[selectedOption] = currentCity.HuntFood();
					break;
				case 1:
					resourcesObtained[selectedOption] = currentCity.FindWater();
					break;
				case 2:
					resourcesObtained[selectedOption] = currentCity.ChopWood();
					break;
				}
			}

			// The rebuild shows the new amount and reads cargo space and waiting times again.
			UpdateInterface(currentCity);

			// Reset so each click runs its action only once.
			selectedOption = -1;
		}
		
		TaggedGUIComponent wrapper = GetGUIComponentByIDandIndex((int)HarborGUIType.HarborCloseButton, 0);
		NonCityHarborCloseGUIComponent comp = (NonCityHarborCloseGUIComponent)wrapper.component;
		
		// The close highlight lasts one frame unless hover is reported again.
		if (mouseOverCloseButton) {
			comp.ShowHighlight(true);
			mouseOverCloseButton = false;
		} else {
			comp.ShowHighlight(false);
		}
		
		if (closeButtonPressed) {
			soundComp.PlayCloseSound();
			simEventManager.HidePopup();
			closeButtonPressed = false;
		}
		
		// Marks the help button dirty again and clears the flag, so the next redraw shows it idle
		// unless it is hovered again.
		if (mouseOverHelpButton) {
			SetComponentsDirty((int)HarborGUIType.HelpButton);
			mouseOverHelpButton = false;
		}
	}
}
