/*
 * Drives the navigation map's on-screen controls: the calendar and its watch, the wind rose and
 * flags, the game-speed, menu, help and sea buttons, the route pins with the days-left target
 * flag, and the two-choice popup shown over the ship at a harbor or an explorable area. Simulation
 * events registered in OnEnable and the mouse callbacks below do not draw anything. They set state
 * fields and mark components of a NavigationGUIType dirty, and UpdateGUIComponent then redraws
 * each component by dispatching on its tag ID. At the end of each frame, LateUpdate closes popups
 * queued by OnPopupHide and clears the one-frame hover flags, dirtying their components once more.
 * It also keeps the calendar, wind and route target refreshing while the ship moves or time runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NavigationGUIManager : GUIManager {
	/// <summary>
	/// Supplies the harbor and explore choice popup through GetBestTooltip; the object it returns
	/// is kept in CurrentPopup.
	/// </summary>
	public TooltipObjectsManager PopupOptionsManager;
	public ShipNavigation Ship;
	public ShipGUIManager ShipGui;

	/// <summary>
	/// Highlight laid over a popup option while the mouse is on it; OnMouseOver moves it onto the
	/// option, and LateUpdate or HidePopupImmediate hides it.
	/// </summary>
	public GameObject PopupOptionHighlightObject;

	public NavigationCameraController CameraController;

	/// <summary>
	/// Viewport bounds the harbor and explore popups are tested against; a popup that doesn't fit
	/// makes the camera center on the ship.
	/// </summary>
	public Vector2 MinViewportMap;
	public Vector2 MaxViewportMap;

	/// <summary>
	/// Source of the days-left tooltip placed at the end of the route; the object shown is held in
	/// PopupObject.
	/// </summary>
	public TooltipObjectsManager DaysLeftPopupManager;

	public WindsManager WindManager;
	public MainMenuGUIManager MainMenu;
	/// <summary>
	/// Each flag carries a Status and an Intensity; UpdateCalendarWind activates only the flags
	/// whose pair matches the current wind.
	/// </summary>
	public WindFlagObject[] FlagObjects;

	/// <summary>
	/// OnClick looks a button up by UIIndex, but Init stores the selected button's position in this
	/// array, so the selection lines up only when position and UIIndex agree.
	/// </summary>
	public GameSpeedButton[] GameSpeedButtons;

	/// <summary>
	/// Threshold in days for UpdateRouteTarget: a target date passed by more than this is Late, and
	/// a DelayDays whose magnitude is below it is Standard.
	/// </summary>
	public float MaxStandardDelay;

	/// <summary>
	/// Caps for the numbers on the route target flag; past them the flag shows the fixed
	/// MaxDaysLeftAmount, MaxDaysLateAmount or MaxDaysAdvanceAmount text instead.
	/// </summary>
	public int MaxDaysLeft;
	public int MaxDaysLate;

	/// <summary>
	/// Passed to the wind rose, watch and play icons on every redraw, so a change shows once those
	/// components are dirtied.
	/// </summary>
	public bool WindRoseBlinking;
	public bool PlayBlinking;
	public GameObject BlinkAll;
	public GameObject BlinkWindRose;

	public NavigationSoundController SoundController;

	private SeaAreasManager seaAreas;
	private SimulationEventManager simEventManager;
	private GenericPopupManager popupManager;
	private TutorialPopupManager tutorialPopupManager;

	/// <summary>
	/// Choice popup now shown over the ship, or null; set by the harbor and explore handlers and
	/// cleared by HidePopupImmediate.
	/// </summary>
	private GameObject CurrentPopup;
	/// <summary>
	/// Set by OnPopupHide so the popup is closed in the next LateUpdate rather than inside the
	/// event callback.
	/// </summary>
	private bool resetPopupAtNextLateUpdate;
	/// <summary>
	/// One-frame flag: OnMouseOver on a popup option sets it, and LateUpdate clears the selection
	/// on any frame where it wasn't set.
	/// </summary>
	private bool mousePointingOnPopupOption;

	/// <summary>
	/// This flag and the menu, help and sea flags below are one-frame hover flags, set by OnHover
	/// and reset in LateUpdate after their component is dirtied again.
	/// </summary>
	private bool calendarHighlight;

	private bool menuHighlight;
	private bool helpHighlight;
	private bool seaHighlight;

	/// <summary>
	/// Final subpath of the route when sailing began, used as the anchor for the days-left popup;
	/// it stays null until OnRouteStart sees a non-empty route.
	/// </summary>
	private ShipSubPath lastNavPath;
	/// <summary>
	/// Days-left tooltip now shown, or null.
	/// </summary>
	private GameObject PopupObject;

	/// <summary>
	/// Tag IDs of the GUI components, compared as ints with TaggedGUIComponent.ID in
	/// UpdateGUIComponent and GetGUIComponentByIDandIndex.
	/// </summary>
	public enum NavigationGUIType : int {
		Calendar = 0,
		PopupOptionGroup = 1,
		PopupOption = 2,
		CalendarWatch = 3,
		DaysLeft = 4,
		Wind = 5,
		GameSpeed = 6,
		Menu = 7,
		Help = 8,
		Sea = 9,
		RoutePin = 10,
		RouteTarget = 11
	}
	/// <summary>
	/// One-frame hover flag for the days-left button; it switches the quarterdeck and play/pause
	/// icons to their active variants.
	/// </summary>
	private bool daysLeftButtonHovered;

	/// <summary>
	/// UIIndex of the route pin under the mouse: -2 means none, -1 means the route target, and 0
	/// and up means a pin. LateUpdate resets it to -2 every frame.
	/// </summary>
	private int pinIndexHovered;

	/// <summary>
	/// -1 means no speed button is hovered; LateUpdate resets it every frame.
	/// </summary>
	private int gameSpeedIndexHovered;
	/// <summary>
	/// Array position of the chosen speed button; it is -1 when Init finds no button matching the
	/// current GameSecondsPerDay, and then no button draws as selected.
	/// </summary>
	private int gameSpeedIndexSelected;

	/// <summary>
	/// Hash keys of the tooltip texts fetched with GetTooltip and GetFilledTooltip, computed once
	/// per instance when it is constructed.
	/// </summary>
	private int tp_CALENDAR_00 = "CALENDAR_00".GetHashCode();
	private int tp_CALENDAR_01 = "CALENDAR_01".GetHashCode();
	private int tp_CALENDAR_02 = "CALENDAR_02".GetHashCode();
	private int tp_CALENDAR_04 = "CALENDAR_04".GetHashCode();
	private int tp_CALENDAR_05 = "CALENDAR_05".GetHashCode();
	private int tp_CALENDAR_06 = "CALENDAR_06".GetHashCode();
	private int tp_CALENDAR_07 = "CALENDAR_07".GetHashCode();
	private int tp_CALENDAR_08 = "CALENDAR_08".GetHashCode();
	private int tp_CALENDAR_09 = "CALENDAR_09".GetHashCode();
	private int tp_CALENDAR_10 = "CALENDAR_10".GetHashCode();
	private int tp_CALENDAR_11 = "CALENDAR_11".GetHashCode();
	private int tp_CALENDAR_12 = "CALENDAR_12".GetHashCode();
	private int tp_CALENDAR_13 = "CALENDAR_13".GetHashCode();
	private int tp_CALENDAR_14 = "CALENDAR_14".GetHashCode();
	private int tp_CALENDAR_15 = "CALENDAR_15".GetHashCode();
	private int tp_CALENDAR_16 = "CALENDAR_16".GetHashCode();
	private int tp_ROUTE_00 = "ROUTE_00".GetHashCode();
	private int tp_ROUTE_01 = "ROUTE_01".GetHashCode();
	private int tp_HELP_00 = "HELP_00".GetHashCode();
	private int tp_HELP_01 = "HELP_01".GetHashCode();
	private int tp_MAPPOPUP_00 = "MAPPOPUP_00".GetHashCode();
	private int tp_MAPPOPUP_01 = "MAPPOPUP_01".GetHashCode();
	private int tp_NAVIGATIONLABEL_00 = "NAVIGATIONLABEL_00".GetHashCode();
	private int tp_NAVIGATIONLABEL_01 = "NAVIGATIONLABEL_01".GetHashCode();
	private int tp_DAYSLEFT_00 = "DAYSLEFT_00".GetHashCode();
	private int tp_DAYSLEFT_01 = "DAYSLEFT_01".GetHashCode();
	private int tp_DAYSLEFT_02 = "DAYSLEFT_02".GetHashCode();
	private int tp_DAYSLEFT_03 = "DAYSLEFT_03".GetHashCode();
	private int tp_DAYSLEFT_04 = "DAYSLEFT_04".GetHashCode();
	private int tp_DAYSLEFT_05 = "DAYSLEFT_05".GetHashCode();
	private int tp_DAYSLEFT_06 = "DAYSLEFT_06".GetHashCode();

	// Use this for initialization
	private void Start() {
		// Unity calls OnEnable before Start, so the event registrations are already in place when
		// Init marks every component dirty.
		popupManager = GameObject.FindObjectOfType<GenericPopupManager>();
		tutorialPopupManager = GameObject.FindObjectOfType<TutorialPopupManager>();
		seaAreas = GameObject.FindObjectOfType<SeaAreasManager>();

		Init();
	}

	private void OnEnable() {
		// Found here rather than in Start because OnEnable runs first; OnDisable relies on this
		// same reference to unregister the handlers.
		simEventManager = GameObject.FindObjectOfType<SimulationEventManager>();

		simEventManager.RegisterTo(OnDateChanged                     , SimulationEventManager.EventType.EV_DAY_CHANGED);
		simEventManager.RegisterTo(OnEnterHarborShow                 , SimulationEventManager.EventType.EV_MAP_POP_HARBOR);
		// OnPopupHide answers both the popup-closed and the continue-sailing events; each
		// registration here is undone one for one in OnDisable.
		simEventManager.RegisterTo(OnPopupHide     		             , SimulationEventManager.EventType.EV_MAP_POP_CLOSED);
		simEventManager.RegisterTo(OnExploreShow                     , SimulationEventManager.EventType.EV_MAP_POP_EXPLORE);
		simEventManager.RegisterTo(OnPopupHide                       , SimulationEventManager.EventType.EV_CONTINUE_SAILING);
		simEventManager.RegisterTo(OnPause                           , SimulationEventManager.EventType.EV_PAUSED);
		simEventManager.RegisterTo(OnResume                          , SimulationEventManager.EventType.EV_RESUMED);
		simEventManager.RegisterTo(OnRouteStart						 , SimulationEventManager.EventType.EV_SHIP_SAILING);
		simEventManager.RegisterTo(OnRouteFinished	                 , SimulationEventManager.EventType.EV_SHIP_DOCKED);
		simEventManager.RegisterTo(OnGenericPopupClosed				 , SimulationEventManager.EventType.EV_GENPOP_CLOSED);
	}

	private void OnDisable() {
		// Every handler and event pair registered in OnEnable is removed here, so a disabled
		// manager receives no simulation events.
		simEventManager.UnregisterTo(OnRouteStart                    , SimulationEventManager.EventType.EV_SHIP_SAILING);
		simEventManager.UnregisterTo(OnRouteFinished	             , SimulationEventManager.EventType.EV_SHIP_DOCKED);
		
		simEventManager.UnregisterTo(OnResume                        , SimulationEventManager.EventType.EV_RESUMED);
		simEventManager.UnregisterTo(OnPause                         , SimulationEventManager.EventType.EV_PAUSED);
		simEventManager.UnregisterTo(OnPopupHide                     , SimulationEventManager.EventType.EV_CONTINUE_SAILING);
		simEventManager.UnregisterTo(OnExploreShow                   , SimulationEventManager.EventType.EV_MAP_POP_EXPLORE);
		simEventManager.UnregisterTo(OnPopupHide   			         , SimulationEventManager.EventType.EV_MAP_POP_CLOSED);
		simEventManager.UnregisterTo(OnEnterHarborShow               , SimulationEventManager.EventType.EV_MAP_POP_HARBOR);
		simEventManager.UnregisterTo(OnDateChanged                   , SimulationEventManager.EventType.EV_DAY_CHANGED);
		simEventManager.UnregisterTo(OnGenericPopupClosed			 , SimulationEventManager.EventType.EV_GENPOP_CLOSED);
	}

	public bool IsPinHovered() {
		// -2 is the no-pin value set by Init and LateUpdate; -1 still counts as hovered because it
		// is the route target.
		return (pinIndexHovered != -2);
	}

	public void OnDateChanged() {
		// The calendar is taken as index 0 of its tag and dirtied on every day change so its date
		// text is rebuilt.
		TaggedGUIComponent dateComponent = GetGUIComponentByIDandIndex((int)NavigationGUIType.Calendar, 0);
		dateComponent.component.SetDirty(true);

		// On the first of January the date also blinks.
		if (gameDB.CurrentTime.Day == 1 && gameDB.CurrentTime.Month == 1) {
			NavigationCalendarGUIComponent compAsSpecificType = (NavigationCalendarGUIComponent)dateComponent.component;
			compAsSpecificType.BlinkDate();
		}
	}

	void OnGenericPopupClosed() {
		// A closed generic popup can change any state shown here, so every component is redrawn.
		SetAllComponentsDirty();
	}

	void OnEnterHarborShow() {
		string tooltip = string.Empty;

		// A popup already on screen is closed first so that only one choice popup exists.
		if (CurrentPopup != null) {
			HidePopupImmediate();
		}

		// GetBestTooltip gets an empty text and the ship's position with a downward arrow; only
		// the returned object is used after that.
		CurrentPopup = PopupOptionsManager.GetBestTooltip(Camera.main, ref tooltip, (Vector2)Ship.transform.position, TooltipObject.TooltipDirection.ArrowDown, true);
		TooltipObject tooltipObject = CurrentPopup.GetComponent<TooltipObject>();
		bool scrolling = CameraController.IsScrolling();
		bool fits = tooltipObject.DoesFitInScreen(Ship.transform.position, Camera.main, MinViewportMap.x, MinViewportMap.y, MaxViewportMap.x, MaxViewportMap.y);
		// The camera is re-centered only when the popup would spill out of the viewport bounds and
		// the camera is neither scrolling nor just done scrolling, so a scroll in progress is left
		// alone.
		if (!scrolling && !fits && !CameraController.IsScrollingJustFinished()) {
			CameraController.CenterOnPosition((Vector2)Ship.transform.localPosition, false);
			fits = true;
		}

		// The popup is placed on the ship whether or not the camera moved.
		CurrentPopup.transform.position = Ship.transform.position;
		CurrentPopup.SetActive(true);
		NavigationPopupOptionsGUIComponent popupOptions = CurrentPopup.GetComponent<NavigationPopupOptionsGUIComponent>();
		popupOptions.Fill("Enter the harbor", "Sail away");
		CityDB destination = gameStaticDB.GetCityRecord(Ship.CurrentCity.City);
		// The first option's tooltip is filled with the name of the city record for the ship's
		// current city.
		popupOptions.FillTooltips(GetFilledTooltip(tp_MAPPOPUP_00, new string[]{ destination.Name}), GetTooltip(tp_MAPPOPUP_01));
		// Starts with no option selected; OnMouseOver selects one while it is hovered.
		popupOptions.Select(NavigationPopupOptionsGUIComponent.Selection.NoSelection);
	}

	void OnExploreShow() {
		string tooltip = string.Empty;

		// Unlike the harbor popup, the camera is centered whenever the popup doesn't fit, with
		// true as the second CenterOnPosition argument.
		CurrentPopup = PopupOptionsManager.GetBestTooltip(Camera.main, ref tooltip, (Vector2)Ship.transform.position, TooltipObject.TooltipDirection.ArrowDown, true);
		TooltipObject tooltipObject = CurrentPopup.GetComponent<TooltipObject>();
		bool fits = tooltipObject.DoesFitInScreen(Ship.transform.position, Camera.main, MinViewportMap.x, MinViewportMap.y, MaxViewportMap.x, MaxViewportMap.y);
		if (!fits) {
			CameraController.CenterOnPosition((Vector2)Ship.transform.localPosition, true);
		}

		CurrentPopup.transform.position = Ship.transform.position;
		CurrentPopup.SetActive(true);
		NavigationPopupOptionsGUIComponent popupOptions = CurrentPopup.GetComponent<NavigationPopupOptionsGUIComponent>();
		// The second option only closes the popup through OnClick, without calling
		// DoPopupMainAction.
		popupOptions.Fill("Explore the area", "Sail away");
		popupOptions.Select(NavigationPopupOptionsGUIComponent.Selection.NoSelection);
	}

	void OnPopupHide() {
		// Only queues the close; LateUpdate hides the popup and its highlight.
		resetPopupAtNextLateUpdate = true;
	}

	void OnPause() {
		// Pausing changes the colors and icons of these components, so they are redrawn.
		SetComponentsDirty((int)NavigationGUIType.Calendar);
		SetComponentsDirty((int)NavigationGUIType.CalendarWatch);
		SetComponentsDirty((int)NavigationGUIType.DaysLeft);
		SetComponentsDirty((int)NavigationGUIType.Wind);
		SetComponentsDirty((int)NavigationGUIType.Menu);
		SetComponentsDirty((int)NavigationGUIType.Sea);
	}

	void OnResume() {
		// Wind is not listed here because LateUpdate dirties it every frame while time is running.
		SetComponentsDirty((int)NavigationGUIType.Calendar);
		SetComponentsDirty((int)NavigationGUIType.CalendarWatch);
		SetComponentsDirty((int)NavigationGUIType.DaysLeft);
		SetComponentsDirty((int)NavigationGUIType.Menu);
		SetComponentsDirty((int)NavigationGUIType.Sea);
	}

	void OnRouteStart() {

		// Caches the final subpath so the days-left popup knows where the route ends; an empty
		// route keeps the previous value.
		List<ShipSubPath> subPaths = Ship.GetSubPaths();
		if (subPaths.Count > 0) {
			lastNavPath = subPaths[subPaths.Count - 1];
		}

		SetComponentsDirty((int)NavigationGUIType.DaysLeft);
		SetComponentsDirty((int)NavigationGUIType.RoutePin);
		SetComponentsDirty((int)NavigationGUIType.RouteTarget);
	}

	void OnRouteFinished() {
		SetComponentsDirty((int)NavigationGUIType.DaysLeft);
		SetComponentsDirty((int)NavigationGUIType.RoutePin);
		SetComponentsDirty((int)NavigationGUIType.RouteTarget);
	}

	private int GetDaysLeft() {
		float daysLeft = Singleton<DBUtils>.Instance.GetDaysLeftToTarget();
		// The cast truncates after one is added: 0.4 days gives 1, 2.0 gives 3, and 2.7 gives 3.
		return (int)(daysLeft + 1); //We add +1 because if there's 0.x days the ship reaches in one day.
	}

	private void ShowDaysLeftPopup() {

		
		// The text depends on whether the ship moves or was hit today; see GetTooltipText.
		string tooltip = GetTooltipText();

		//If we already have a previous popup, check if the tooltip is the same.
		if (PopupObject != null) {
			// A popup whose text no longer matches is hidden before a new one is requested; one
			// with the same text is left active.
			TooltipObject tooltipComp = PopupObject.GetComponent<TooltipObject>();
			if (tooltipComp.TextMesh.text != tooltip) {
				HideDaysLeftPopup();
			}
		}

		// This needs lastNavPath, which is set only by OnRouteStart.
		Vector2 position = lastNavPath.GetEndPosition();

		PopupObject = DaysLeftPopupManager.GetBestTooltip(Camera.main, ref tooltip, position, TooltipObject.TooltipDirection.ArrowDown, true);
		if (PopupObject != null) {
			TooltipObject compPopup = PopupObject.GetComponent<TooltipObject>();
			compPopup.ShowTooltip(tooltip, position, false, TooltipComponent.TooltipAlignment.Center);
		}

		// Dirties the days-left button so its icon follows the popup.
		SetComponentsDirty((int)NavigationGUIType.DaysLeft);

	}
	
	private string GetTooltipText() {
		// A speed above zero or a hit today gives the filled day count; otherwise the other route
		// text is used.
		if (Singleton<DBUtils>.Instance.GetShipSpeed() > 0 || Singleton<DBUtils>.Instance.IsShipHitToday()) {
			return GetFilledTooltip(tp_ROUTE_00, new string[] {GetDaysLeft().ToString()});
		} else {
			return GetTooltip(tp_ROUTE_01);
		}
	}

	/// <summary>
	/// Three cases. At speed 0 the button shows the quarterdeck icon, active when hovered. If the
	/// simulation can't pause, it shows the disabled pause or play icon. Otherwise it shows pause
	/// while running and play while paused, blinking only when not hovered and PlayBlinking is set.
	/// </summary>
	private void UpdateDaysLeftPausePlayIcon(NavigationPopupDaysLeftGUIComponent guiComp) {
		System.Text.StringBuilder tooltip = new System.Text.StringBuilder(30);

		if (Singleton<DBUtils>.Instance.GetShipSpeed() == 0) {
			guiComp.ChangeIcon(daysLeftButtonHovered ? Singleton<MapPopupGUISingleton>.Instance.OpenQuarterdeckActive : Singleton<MapPopupGUISingleton>.Instance.OpenQuarterdeckInactive, false);
			tooltip.Append(GetTooltip(tp_DAYSLEFT_06));
		} else {
			if (!simEventManager.CanPause()) {
				guiComp.ChangeIcon(simEventManager.IsRunning() ? Singleton<MapPopupGUISingleton>.Instance.DaysLeftPauseDisabled : Singleton<MapPopupGUISingleton>.Instance.DaysLeftPlayDisabled, false);
				tooltip.Append(GetTooltip(tp_CALENDAR_16));
			} else {
				if (daysLeftButtonHovered) {
					guiComp.ChangeIcon(simEventManager.IsRunning() ? Singleton<MapPopupGUISingleton>.Instance.DaysLeftPauseActive : Singleton<MapPopupGUISingleton>.Instance.DaysLeftPlayActive, false);
				} else {
					guiComp.ChangeIcon(simEventManager.IsRunning() ? Singleton<MapPopupGUISingleton>.Instance.DaysLeftPauseInactive : Singleton<MapPopupGUISingleton>.Instance.DaysLeftPlayInactive, PlayBlinking);
				}
				// The tooltip is filled with the current running state and with the opposite
				// action, which a click would take.
				tooltip.Append(GetFilledTooltip(tp_CALENDAR_02, new string[] { Utils.GetPausedRunningString(simEventManager.IsRunning()), Utils.GetPauseResumeString(!simEventManager.IsRunning()) }));
			}

		}
		
		guiComp.SetTooltipText(tooltip.ToString());
	}

	private void UpdateRoutePinIcon(NavigationRoutePinGUIComponent guiComp) {
		// -1 is the route target, whose look is set by UpdateRouteTarget instead.
		if (guiComp.UIIndex == -1)
			return;

		// Pins at or after the hovered one light up: hovering pin 2 lights pins 2, 3, 4 and on.
		// With -2 or -1 hovered, every pin is inactive.
		guiComp.ChangeIcon((pinIndexHovered >= 0 && guiComp.UIIndex >= pinIndexHovered) ? Singleton<MapPopupGUISingleton>.Instance.RoutePinActive : Singleton<MapPopupGUISingleton>.Instance.RoutePinInactive);

	}

	void UpdateRouteTarget(NavigationRouteTargetGUIComponent guiComp) {
		// The target is hidden when there is no route; otherwise it is placed at the end of the
		// last subpath.
		List<ShipSubPath> subPaths = Ship.GetSubPaths();
		if (subPaths.Count == 0) {
			guiComp.gameObject.SetActive(false);
		} else {
			guiComp.gameObject.SetActive(true);
			guiComp.transform.position = subPaths[subPaths.Count-1].GetEndPosition();
			// A collider on the city layer under the target selects the city variant of the flag.
			bool cityInThisPosition = Physics2D.OverlapPoint(guiComp.transform.position, Singleton<DBUtils>.Instance.GraphData.CityLayer.value) != null;

			System.Text.StringBuilder tooltip = new System.Text.StringBuilder(100);

			if (Singleton<DBUtils>.Instance.GetShipSpeed() > 0) {
				// diff is the number of days from now to the target date and turns negative once
				// that date has passed; arrivingDiff clamps the shown count at zero.
				float diff = Utils.GetDaysDifference(Ship.TargetDate, gameDB.CurrentTime);
				int diffCeiling = Mathf.CeilToInt(diff);
				int daysLateCeil = Mathf.CeilToInt(Ship.DelayDays);

				tooltip.AppendLine(GetTooltip(tp_DAYSLEFT_00));
				string arrivingDay = Singleton<DBUtils>.Instance.GetFullDateString(Ship.TargetDate);
				int arrivingDiff = Mathf.Max(0, diffCeiling);
				tooltip.AppendLine(GetFilledTooltip(tp_DAYSLEFT_01, new string[] {arrivingDay, arrivingDiff.ToString()}));

				// Four cases, checked in order: Late when the target date passed more than
				// MaxStandardDelay days ago, Standard when abs(DelayDays) is below
				// MaxStandardDelay, Delayed when DelayDays is larger, and Advance otherwise. With
				// MaxStandardDelay 1: diff -2.3 is Late, DelayDays 0.4 is Standard, 2.2 is Delayed
				// and -2.7 is Advance.
				if (diff < -MaxStandardDelay) {
                    //Late
					if (IsPinHovered()) {
						// In every case a hovered pin shows the highlight flag first, then a city
						// under the target gives the city flag, else the plain flag is used.
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagLateHighlight);
					} else if (cityInThisPosition) {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagLateCity);
					} else {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagLate);
					}

					// In the Late case the flag's number comes from how far the target date has
					// passed, while the tooltip uses DelayDays clamped at zero. Example: diff -2.3
					// ceils to -2 and is shown as 2.
					int lateDelay = Mathf.Max(0, daysLateCeil);
					// Beyond MaxDaysLeft days past, the fixed cap text replaces the number.
					if (diffCeiling < -MaxDaysLeft) {
						guiComp.ChangeDaysLeft(string.Format(Singleton<MapPopupGUISingleton>.Instance.DaysLatePattern, Singleton<MapPopupGUISingleton>.Instance.MaxDaysLeftAmount), Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorAlert);
					} else {
						guiComp.ChangeDaysLeft(string.Format(Singleton<MapPopupGUISingleton>.Instance.DaysLatePattern, (-diffCeiling).ToString()), Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorAlert);
					}
					guiComp.ChangeDelay(string.Empty);
					tooltip.Append(GetFilledTooltip(tp_DAYSLEFT_03, new string[] {lateDelay.ToString()}));

				} else if (Mathf.Abs(Ship.DelayDays) < MaxStandardDelay) {
					//Standard

					if (IsPinHovered()) {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagStandardHighlight);
					} else if (cityInThisPosition) {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagStandardCity);
					} else {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagStandard);
					}

					// Counts above MaxDaysLeft show the cap text through the late pattern; smaller
					// counts use the days-left pattern with the ceiled count.
					if (diffCeiling > MaxDaysLeft) {
						guiComp.ChangeDaysLeft(string.Format(Singleton<MapPopupGUISingleton>.Instance.DaysLatePattern, Singleton<MapPopupGUISingleton>.Instance.MaxDaysLeftAmount), Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorStandard);
					} else {
						guiComp.ChangeDaysLeft(string.Format(Singleton<MapPopupGUISingleton>.Instance.DaysLeftPattern, diffCeiling.ToString()), Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorStandard);
					}                    
					guiComp.ChangeDelay(string.Empty);
					tooltip.Append(GetTooltip(tp_DAYSLEFT_02));

				} else if (Ship.DelayDays >= 0) {
                    //Delayed

					if (IsPinHovered()) {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagDelayHighlight);
					} else if (cityInThisPosition) {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagDelayCity);
					} else {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagDelay);
					}
					if (diffCeiling > MaxDaysLeft) {
						guiComp.ChangeDaysLeft(string.Format(Singleton<MapPopupGUISingleton>.Instance.DaysLatePattern, Singleton<MapPopupGUISingleton>.Instance.MaxDaysLeftAmount), Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorStandard);
					} else {
						guiComp.ChangeDaysLeft(string.Format(Singleton<MapPopupGUISingleton>.Instance.DaysLeftPattern, diffCeiling.ToString()), Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorStandard);
					}
					// DelayDays 2.2 ceils to 3 and is shown signed; above MaxDaysLate the cap text
					// is shown instead.
					if (daysLateCeil > MaxDaysLate) {
						guiComp.ChangeDelay(Singleton<MapPopupGUISingleton>.Instance.MaxDaysLateAmount);
					} else {
						guiComp.ChangeDelay(Utils.GetSignedNumber(daysLateCeil));
					}

					tooltip.Append(GetFilledTooltip(tp_DAYSLEFT_03, new string[] { daysLateCeil.ToString() }));

				} else {
                    //Advance 

					if (IsPinHovered()) {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagAdvanceHighlight);
					} else if (cityInThisPosition) {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagAdvanceCity);
					} else {
						guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagAdvance);
					}
					if (diffCeiling > MaxDaysLeft) {
						guiComp.ChangeDaysLeft(string.Format(Singleton<MapPopupGUISingleton>.Instance.DaysLatePattern, Singleton<MapPopupGUISingleton>.Instance.MaxDaysLeftAmount), Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorStandard);
					} else {
						guiComp.ChangeDaysLeft(string.Format(Singleton<MapPopupGUISingleton>.Instance.DaysLeftPattern, diffCeiling.ToString()), Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorStandard);
					}
					// DelayDays -2.7 ceils to -2 and is shown signed, while the tooltip shows 2;
					// below -MaxDaysLate the advance cap text is used.
					if (daysLateCeil < -MaxDaysLate) {
						guiComp.ChangeDelay(Singleton<MapPopupGUISingleton>.Instance.MaxDaysAdvanceAmount);
					} else {
						guiComp.ChangeDelay(Utils.GetSignedNumber(daysLateCeil));
					}
					tooltip.Append(GetFilledTooltip(tp_DAYSLEFT_04, new string[] {(-daysLateCeil).ToString()}));
				}
			} else {
				//No disponible
				if (IsPinHovered()) {
					// With no speed, the quarterdeck-empty flag and text are shown in the alert
					// color with no delay.
					guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagQuarterdeckEmptyHighlight);
				} else if (cityInThisPosition) {
					guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagQuarterdeckEmptyCity);
				} else {
					guiComp.ChangeFlag(Singleton<MapPopupGUISingleton>.Instance.TargetFlagQuarterdeckEmpty);
				}

				guiComp.ChangeDaysLeft(Singleton<MapPopupGUISingleton>.Instance.QuarterdeckEmpty, Singleton<MapPopupGUISingleton>.Instance.DaysLeftColorAlert);
				guiComp.ChangeDelay(string.Empty);
				tooltip.AppendLine(GetTooltip(tp_DAYSLEFT_05));
				
			}

			// Set once, after whichever branch built the text.
			guiComp.SetTooltipText(tooltip.ToString());
		}
	}

	private void HideDaysLeftPopup() {
		// Does nothing when no days-left popup is shown.
		if (PopupObject != null) {
			PopupObject.SetActive(false);
			PopupObject.transform.position = Vector3.zero;
			PopupObject = null;
		}
	}

	private void HidePopupImmediate() {
		// Hides the option highlight together with the popup.
		if (CurrentPopup != null) {
			CurrentPopup.SetActive(false);
			CurrentPopup = null;
			PopupOptionHighlightObject.SetActive(false);
		}
	}

	/*#############
	 * USER EVENTS
	 *###########*/

	public bool OnMouseOver(NavigationPopupDaysLeftGUIComponent guiComp) {
		// The flag is read by UpdateDaysLeftPausePlayIcon, which LateUpdate triggers when it
		// clears the flag; the target and pins are redrawn as well.
		daysLeftButtonHovered = true;
		SetComponentsDirty((int)NavigationGUIType.RouteTarget);
		SetComponentsDirty((int)NavigationGUIType.RoutePin);
		return true;
	}

	public bool OnClick(NavigationPopupDaysLeftGUIComponent popupGuiComp) {
		// At speed 0 a click expands the ship panel, blinks its quarterdeck and returns false.
		// Otherwise it toggles pause when pausing is allowed.
		if (Singleton<DBUtils>.Instance.GetShipSpeed() == 0) {
			ShipGui.SetExpanded(true);
			ShipGui.DoBlinkCompartment(ShipsDB.ShipCompartmentType.Quarterdeck, 0);
		} else {
			if (simEventManager.CanPause()) {
				// Passing IsRunning toggles: a running simulation pauses and a paused one resumes.
				simEventManager.SetPause(simEventManager.IsRunning());
				return true;
			}
		}
		return false;
	}

	public bool OnMouseOver(NavigationRoutePinGUIComponent guiComp) {
		// Pins and target are redrawn so UpdateRoutePinIcon lights the pins from this index on and
		// the target shows its highlight flag.
		pinIndexHovered = guiComp.UIIndex;
		SetComponentsDirty((int)NavigationGUIType.RoutePin);
		SetComponentsDirty((int)NavigationGUIType.RouteTarget);
		return true;
	}

	public bool OnClick(NavigationRoutePinGUIComponent guiComp) {
		// Acts only while the Action hotkey is active and no tutorial runs, and it consumes the
		// command afterwards; it returns false in every case.
		if (Singleton<HotkeyManager>.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.Action) && !gameDB.Tutorial) {
			//We aren't displacing the target (which is understood as index -1), we are only cancelling part of the route.
			if (guiComp.UIIndex == -1) {
				// For the target, the index of the last subpath is passed.
				Ship.ClearRouteAfterIndex(Ship.GetSubPaths().Count - 1);
			} else {
				Ship.ClearRouteAfterIndex(guiComp.UIIndex);
			}

			SetAllComponentsDirty();
			Singleton<HotkeyManager>.Instance.ConsumeActiveCommand(OptionsDB.HotkeyEvent.Action);
			SoundController.PlayRouteUnset();
		}
		return false;
	}

	public bool OnMouseOver(NavigationPopupOptionGUIComponent guiComp) {
		// Moves the highlight onto the hovered option and selects it; LateUpdate undoes both on
		// any frame where this isn't called.
		PopupOptionHighlightObject.SetActive(true);

		PopupOptionHighlightObject.transform.position = guiComp.transform.position;
		// This reads CurrentPopup and so needs a popup to be shown.
		NavigationPopupOptionsGUIComponent popupOptions = CurrentPopup.GetComponent<NavigationPopupOptionsGUIComponent>();
		popupOptions.Select(guiComp.Option);
		mousePointingOnPopupOption = true;
		return true;
	}

	public bool OnClick(NavigationPopupOptionGUIComponent popupGuiComp) {
		// Option1 runs the popup's main action before the popup is hidden; any other option only
		// hides it.
		if (popupGuiComp.Option == NavigationPopupOptionsGUIComponent.Selection.Option1) {
			simEventManager.DoPopupMainAction();
		}
		simEventManager.HidePopup();
		return true;
	}

	public bool OnHover(NavigationCalendarWatchGUIComponent calGuiComp) {
		// The watch reacts to hover and click only when pausing is allowed, and returns false
		// otherwise.
		if (simEventManager.CanPause()) {
			calendarHighlight = true;
			SetComponentsDirty((int)NavigationGUIType.CalendarWatch);
			return true;
		} else {
			return false;
		}
	}

	public bool OnClick(NavigationCalendarWatchGUIComponent calGuiComp) {
		if (simEventManager.CanPause()) {
			simEventManager.TriggerPause();
			return true;
		} else {
			return false;
		}
	}

	public bool OnHover(NavigationGameSpeedGUIComponent calGuiComp) {
		gameSpeedIndexHovered = calGuiComp.UIIndex;
		SetComponentsDirty((int)NavigationGUIType.GameSpeed);
		return true;
	}

	public bool OnClick(NavigationGameSpeedGUIComponent calGuiComp) {
		gameSpeedIndexSelected = calGuiComp.UIIndex;
		// Seconds per day of the button with this UIIndex; First throws if no button matches.
		int newAmount = GameSpeedButtons.First(b => b.UIIndex == calGuiComp.UIIndex).SecondsPerDay;
		int currentAmount = gameStaticDB.CalendarInfo.GameSecondsPerDay;

		float percentage = (float)newAmount / (float)currentAmount;
		// DaySeconds is scaled by the same ratio as the day length, so the fraction of the day
		// already elapsed is kept. At 60 s per day with 45 s gone, switching to 30 gives 22.5 s,
		// still three quarters of the day.
		gameDB.CurrentTime.DaySeconds *= percentage;
		gameStaticDB.CalendarInfo.GameSecondsPerDay = newAmount;

		SetComponentsDirty((int)NavigationGUIType.GameSpeed);
		return true;
	}

	public bool OnHover(NavigationCalendarMenuGUIComponent calGuiComp) {
		// Hover and click on the menu button react only when the menu can be shown.
		if (simEventManager.CanShowMenu()) {
			menuHighlight = true;
			SetComponentsDirty((int)NavigationGUIType.Menu);
			return true;
		} else {
			return false;
		}
	}

	public bool OnClick(NavigationCalendarMenuGUIComponent calGuiComp) {
		if (simEventManager.CanShowMenu()) {
			simEventManager.SetPause(true);
			simEventManager.ClearPauseStack();
			MainMenu.ShowGUI();
			// Dirtied so that UpdateMenu draws the button disabled while the main menu is open.
			SetComponentsDirty((int)NavigationGUIType.Menu);
			return true;
		} else {
			return false;
		}
	}

	public bool OnHover(NavigationCalendarHelpGUIComponent calGuiComp) {
		if (simEventManager.CanShowTutorialPopup()) {
			helpHighlight = true;
			SetComponentsDirty((int)NavigationGUIType.Help);
			return true;
		} else {
			return false;
		}
	}

	public bool OnClick(NavigationCalendarHelpGUIComponent calGuiComp) {
		if (simEventManager.CanShowTutorialPopup()) {
			// Time is paused before the map tutorial popup opens.
			simEventManager.SetPause(true);
			tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Map, 0);
			return true;
		} else {
			return false;
		}
	}

	public bool OnHover(NavigationCalendarSeaGUIComponent guiComp) {
		if (simEventManager.CanScrollMap()) {
			seaHighlight = true;
			SetComponentsDirty((int)NavigationGUIType.Sea);
			return true;
		} else {
			return false;
		}
	}

	public bool OnClick(NavigationCalendarSeaGUIComponent guiComp) {
		if (simEventManager.CanScrollMap()) {
			// Centers the camera on the ship and redraws the sea button.
			CameraController.CenterOnPosition((Vector2)Ship.transform.localPosition, false);
			SetComponentsDirty((int)NavigationGUIType.Sea);
			return true;
		} else {
			return false;
		}
	}
	/*#############
	 * DB UPDATES
	 *###########*/

	protected override void UpdateAllGUIComponents() {
		// Runs every tagged component through the ID dispatch below.
		foreach (TaggedGUIComponent comp in GUIComponents) {
			UpdateGUIComponent(comp);
		}
	}

	protected override void UpdateGUIComponent(TaggedGUIComponent comp) {

		// The PopupOptionGroup and PopupOption IDs match no branch, so those components are not
		// redrawn here.
		if (comp.ID == (int)NavigationGUIType.Calendar) {
			UpdateCalendar(comp);
		} else if (comp.ID == (int)NavigationGUIType.CalendarWatch) {
			UpdateCalendarWatch(comp);
		} else if (comp.ID == (int)NavigationGUIType.DaysLeft) {
			UpdateDaysLeftPausePlayIcon((NavigationPopupDaysLeftGUIComponent)comp.component);
		} else if (comp.ID == (int)NavigationGUIType.RoutePin) {
			UpdateRoutePinIcon((NavigationRoutePinGUIComponent)comp.component);
		} else if (comp.ID == (int)NavigationGUIType.RouteTarget) {
			UpdateRouteTarget((NavigationRouteTargetGUIComponent)comp.component);
		} else if (comp.ID == (int)NavigationGUIType.Wind) {
			UpdateCalendarWind(comp);
		} else if (comp.ID == (int)NavigationGUIType.GameSpeed) {
			UpdateGameSpeed(comp);
		} else if (comp.ID == (int)NavigationGUIType.Menu) {
			UpdateMenu(comp);
		} else if (comp.ID == (int)NavigationGUIType.Help) {
			UpdateHelp(comp);
		} else if (comp.ID == (int)NavigationGUIType.Sea) {
			UpdateSea(comp);
		}
	}

	private void UpdateCalendar(TaggedGUIComponent comp) {
		NavigationCalendarGUIComponent component = (NavigationCalendarGUIComponent)comp.component;

		string date = Singleton<DBUtils>.Instance.GetFullDateString(gameDB.CurrentTime);

		Color armadaColor = simEventManager.IsRunning() ? Singleton<WindsGUISingleton>.Instance.SpriteColorUnpaused : Singleton< WindsGUISingleton>.Instance.SpriteColorPaused;
		// The label, its color, back image and tooltip switch together to the level-up set
		// whenever the captain can level up, and to the time-paused set otherwise.
		string add = popupManager.CanLevelUpCaptain() ? Singleton<NavigationCalendarSingleton>.Instance.LevelingUpText : Singleton<NavigationCalendarSingleton>.Instance.TimePausedText;
		Color addColor = popupManager.CanLevelUpCaptain() ? Singleton<NavigationCalendarSingleton>.Instance.LevelingUpColor : Singleton<NavigationCalendarSingleton>.Instance.TimePausedColor;
		Sprite backImage = popupManager.CanLevelUpCaptain() ? Singleton<NavigationCalendarSingleton>.Instance.LevelingUpBack : Singleton<NavigationCalendarSingleton>.Instance.TimePausedBack;
		string tooltip = popupManager.CanLevelUpCaptain() ? GetTooltip(tp_NAVIGATIONLABEL_01) : GetTooltip(tp_NAVIGATIONLABEL_00);
		// The paused state is passed so the component can show the paused look.
		component.FillTooltips(GetTooltip(tp_CALENDAR_01), GetTooltip(tp_CALENDAR_00), armadaColor, !simEventManager.IsRunning(), backImage, add, addColor, tooltip);

		// The sea-area name is added only while the ship moves, stands on a cell and the area is
		// known; otherwise only the date is shown.
		if (Ship.GetComponent<Rigidbody2D>().velocity != Vector2.zero) {
			GridCell currentCell = Ship.CurrentCell;
			if (currentCell != null) {
				bool seaAreaKnown;
				SeaAreasDB.SeaAreaType curArea = seaAreas.GetSeaAreaOnCell(currentCell, out seaAreaKnown);
				if (seaAreaKnown) {
					// First throws if the static sea-area table has no entry for this area.
					string areaName = gameStaticDB.SeaAreas.SeaAreas.First(a=>a.Area == curArea).CalendarName;
					component.Fill(date, areaName);
					return;
				}
			}
		}
		component.Fill(date);
	}

	private void UpdateCalendarWatch(TaggedGUIComponent comp) {
		NavigationCalendarWatchGUIComponent component = (NavigationCalendarWatchGUIComponent)comp.component;

		// The sprite reflects running, hover and blink state, and the needles move only while time
		// runs.
		component.ChangeSprite(simEventManager.IsRunning(), calendarHighlight, PlayBlinking);
		component.SetNeedlesActive(simEventManager.IsRunning());
		string tooltip = string.Empty;
		// A stopped ship that wasn't hit today gets its own tooltip; otherwise the tooltip gives
		// the running state and the click action.
		if (Singleton<DBUtils>.Instance.GetShipSpeed() == 0 && !Singleton<DBUtils>.Instance.IsShipHitToday()) {
			tooltip += GetTooltip(tp_CALENDAR_04);
			comp.component.SetTooltipText(tooltip);
		} else {
			tooltip += GetFilledTooltip(tp_CALENDAR_02, new string[] { Utils.GetPausedRunningString(simEventManager.IsRunning()), Utils.GetPauseResumeString(!simEventManager.IsRunning()) });
			comp.component.SetTooltipText(tooltip);
		}
	}

	private void UpdateCalendarWind(TaggedGUIComponent comp) {
		WindsCalendarGUIComponent wind = (WindsCalendarGUIComponent)comp.component;
		// One sprite and one value of plus or minus one per wind direction, in AllDirections
		// order.
		Sprite[] dirSprites = new Sprite[WindsManager.AllDirections.Length];
		float[] directionColor = new float[WindsManager.AllDirections.Length];

		Color c = simEventManager.IsRunning() ? Singleton<WindsGUISingleton>.Instance.SpriteColorUnpaused : Singleton<WindsGUISingleton>.Instance.SpriteColorPaused;

		WindsManager.Direction dir = WindManager.GetDirectionFromVector(Ship.GetDirection());
		for (int i = 0; i < dirSprites.Length; i++) {
			// With no wind yet, every direction is red with value 1.
			if (WindManager.LastWind == null) {
				dirSprites[i] = Singleton<WindsGUISingleton>.Instance.RedRoseDirection;
				directionColor[i] = 1f;
			} else {
				// A direction is green when sailing it would be windward and red otherwise; the
				// direction the ship heads in uses the lit sprite.
				bool windward = WindManager.GetSailingStatus(WindManager.LastWind.Direction, WindsManager.AllDirections[i]) == WindsManager.SailingStatus.Windward;
				if (dir == WindsManager.AllDirections[i]) {
					dirSprites[i] = windward ? Singleton<WindsGUISingleton>.Instance.GreenRoseDirectionLit : Singleton<WindsGUISingleton>.Instance.RedRoseDirectionLit;
				} else {
					dirSprites[i] = windward ? Singleton<WindsGUISingleton>.Instance.GreenRoseDirection : Singleton<WindsGUISingleton>.Instance.RedRoseDirection;
				}
				directionColor[i] = windward ? 1f : -1f;
			}

		}

		// With no wind, an invalid vector is passed instead of a wind direction.
		Vector2 windV = Utils.CreateInvalidVector2();
		if (WindManager.LastWind != null) {
			windV = WindsManager.DirectionVectors[(int)WindManager.LastWind.Direction];
		}
		wind.Fill(dirSprites, directionColor, windV, c, WindRoseBlinking);

		// These defaults apply when there is no wind and select the Windward and NoWind flag.
		WindsManager.SailingStatus windStatus = WindsManager.SailingStatus.Windward;
		WindsManager.Intensity windIntensity = WindsManager.Intensity.NoWind;

		if (WindManager.LastWind != null) {
			windStatus = WindManager.GetSailingStatus(WindManager.LastWind.Direction, dir);
			windIntensity = WindManager.LastWind.Intensity;
		}

		foreach (WindFlagObject flag in FlagObjects) {
			// Every flag also takes the paused or unpaused color.
			bool show = (flag.Status == windStatus) && (flag.Intensity == windIntensity);
			flag.Object.SetActive(show);
			flag.Object.GetComponent<SpriteRenderer>().color = c;
		}
		System.Text.StringBuilder tooltip = new System.Text.StringBuilder(50);
		tooltip.Append(string.Format(GetTooltip(tp_CALENDAR_07), EnumUtil<WindsManager.Intensity>.ToString(windIntensity).ToItalic()));
		System.Text.StringBuilder tooltipTwo = new System.Text.StringBuilder(200);
		if (WindManager.LastWind != null) {

			tooltipTwo.AppendLine(string.Format(GetTooltip(tp_CALENDAR_09), EnumUtil<WindsManager.Direction>.ToString(dir).ToItalic()));
			tooltipTwo.AppendLine(string.Format(GetTooltip(tp_CALENDAR_08), EnumUtil<WindsManager.Direction>.ToString(WindManager.LastWind.Direction).ToItalic()));

			// With no wind, the calm line replaces the windward or leeward line; SailingStatus
			// values other than those two add neither line.
			if (windIntensity == WindsManager.Intensity.NoWind) {
				tooltipTwo.AppendLine(GetTooltip(tp_CALENDAR_12));
			} else {
				switch (windStatus) {
				case WindsManager.SailingStatus.Windward:
					tooltipTwo.AppendLine(GetTooltip(tp_CALENDAR_11));
					break;
				case WindsManager.SailingStatus.Leeward:
					tooltipTwo.AppendLine(GetTooltip(tp_CALENDAR_10));
					break;
				}
			}
			
			// The last line shows the wind's speed modifier as a signed percentage.
			tooltipTwo.AppendLine(string.Format(GetTooltip(tp_CALENDAR_13), WindManager.GetSpeedModifier().ToStringSignedPerc().ToBold()));
		}
		wind.FillTooltips(tooltip.ToString(), tooltipTwo.TrimEnd().ToString());
	}

	private void UpdateGameSpeed(TaggedGUIComponent comp) {
		NavigationGameSpeedGUIComponent component = (NavigationGameSpeedGUIComponent)comp.component;
		// Selected wins over hovered, and the selected button has no tooltip; button 0 has its own
		// tooltip and every other button shares another.
		if (component.UIIndex == gameSpeedIndexSelected) {
			component.ChangeSprite(Singleton<NavigationCalendarSingleton>.Instance.GameSpeedBackSelected);
			component.ChangeTextColor(Singleton<NavigationCalendarSingleton>.Instance.GameSpeedColorSelected);
			component.SetTooltipText(string.Empty);
		} else if (component.UIIndex == gameSpeedIndexHovered) {
			component.ChangeSprite(Singleton<NavigationCalendarSingleton>.Instance.GameSpeedBackHighlight);
			component.ChangeTextColor(Singleton<NavigationCalendarSingleton>.Instance.GameSpeedColorHighlight);
			component.SetTooltipText(component.UIIndex == 0 ? GetTooltip(tp_CALENDAR_05) : GetTooltip(tp_CALENDAR_06));
		} else {
			component.ChangeSprite(Singleton<NavigationCalendarSingleton>.Instance.GameSpeedBackUnselected);
			component.ChangeTextColor(Singleton<NavigationCalendarSingleton>.Instance.GameSpeedColorUnselected);
			component.SetTooltipText(component.UIIndex == 0 ? GetTooltip(tp_CALENDAR_05) : GetTooltip(tp_CALENDAR_06));
		}
	}

	private void UpdateMenu(TaggedGUIComponent comp) {
		NavigationCalendarMenuGUIComponent component = (NavigationCalendarMenuGUIComponent)comp.component;

		// The button is disabled while the menu can't be shown or while the main menu's first GUI
		// object is active.
		if (!simEventManager.CanShowMenu() || MainMenu.GUIObjects[0].activeInHierarchy) {

			component.ChangeSprite(Singleton<NavigationCalendarSingleton>.Instance.MenuBackDisabled);
			component.ChangeTextColor(Singleton<NavigationCalendarSingleton>.Instance.MenuTextColorDisabled);
			component.SetTooltipText(GetTooltip(tp_CALENDAR_15));
		} else {
			component.ChangeSprite(menuHighlight ? Singleton<NavigationCalendarSingleton>.Instance.MenuBackSelected : Singleton<NavigationCalendarSingleton>.Instance.MenuBackUnselected);
			component.ChangeTextColor(menuHighlight ? Singleton<NavigationCalendarSingleton>.Instance.MenuTextColorSelected : Singleton<NavigationCalendarSingleton>.Instance.MenuTextColorUnselected);
			component.SetTooltipText(GetTooltip(tp_CALENDAR_14));
		}
	}

	private void UpdateHelp(TaggedGUIComponent comp) {
		NavigationCalendarHelpGUIComponent component = (NavigationCalendarHelpGUIComponent)comp.component;
		// Help is disabled whenever a tutorial popup can't be shown.
		if (!simEventManager.CanShowTutorialPopup()) {
			component.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
			component.SetTooltipText(GetTooltip(tp_HELP_01));
		} else {
			component.Change(helpHighlight ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
			component.SetTooltipText(GetTooltip(tp_HELP_00));
		}
	}

	private void UpdateSea(TaggedGUIComponent comp) {
		NavigationCalendarSeaGUIComponent component = (NavigationCalendarSeaGUIComponent)comp.component;
		// The sea button uses the menu text colors for its states.
		if (!simEventManager.CanScrollMap()) {
			component.Change(Singleton<NavigationCalendarSingleton>.Instance.SeaBackDisabled);
			component.ChangeTextColor(Singleton<NavigationCalendarSingleton>.Instance.MenuTextColorDisabled);
		} else {
			component.Change(seaHighlight ? Singleton<NavigationCalendarSingleton>.Instance.SeaBackSelected : Singleton<NavigationCalendarSingleton>.Instance.SeaBackUnselected);
			component.ChangeTextColor(seaHighlight ? Singleton<NavigationCalendarSingleton>.Instance.MenuTextColorSelected : Singleton<NavigationCalendarSingleton>.Instance.MenuTextColorUnselected);
		}
	}

	protected override void Init() {
		// Starts with nothing hovered: -2 for pins and -1 for speed buttons.
		pinIndexHovered = -2;
		gameSpeedIndexHovered = -1;
		// IndexOf gives the array position of the button whose SecondsPerDay equals the current
		// day length, or -1 if none does.
		gameSpeedIndexSelected = GameSpeedButtons.Select(b => b.SecondsPerDay).ToList().IndexOf(gameStaticDB.CalendarInfo.GameSecondsPerDay);

		SetAllComponentsDirty();
	}

	private void LateUpdate() {
		// Popups queued for closing by OnPopupHide are hidden first.
		if (resetPopupAtNextLateUpdate) {
			HidePopupImmediate();
			resetPopupAtNextLateUpdate = false;
		}
		if (CurrentPopup != null) {
			// The selection lasts only while OnMouseOver keeps setting the flag between
			// LateUpdates.
			if (!mousePointingOnPopupOption) {
				NavigationPopupOptionsGUIComponent popupOptions = CurrentPopup.GetComponent<NavigationPopupOptionsGUIComponent>();
				popupOptions.Select(NavigationPopupOptionsGUIComponent.Selection.NoSelection);
				PopupOptionHighlightObject.SetActive(false);
			} else {
				mousePointingOnPopupOption = false;
			}
		}
		// While the ship moves, the calendar is rebuilt every frame so the sea-area name follows
		// it.
		if (Ship.GetComponent<Rigidbody2D>().velocity != Vector2.zero) {
			TaggedGUIComponent comp = GetGUIComponentByIDandIndex((int)NavigationGUIType.Calendar, 0);
			comp.component.SetDirty(true);
		}

		// Each hover flag lasts one frame: its component is dirtied once more and the flag is
		// cleared, so a hover that stops leaves the component redrawn without its highlight.
		if (calendarHighlight) {
			SetComponentsDirty((int)NavigationGUIType.CalendarWatch);
			calendarHighlight = false;
		}
		if (menuHighlight) {
			SetComponentsDirty((int)NavigationGUIType.Menu);
			menuHighlight = false;
		}
		if (helpHighlight) {
			SetComponentsDirty((int)NavigationGUIType.Help);
			helpHighlight = false;
		}
		if (seaHighlight) {
			SetComponentsDirty((int)NavigationGUIType.Sea);
			seaHighlight = false;
		}
		if (daysLeftButtonHovered) {
			SetComponentsDirty((int)NavigationGUIType.DaysLeft);
			daysLeftButtonHovered = false;
		}
		// The target is redrawn as well, so its highlight flag goes away with the pin hover.
		if (pinIndexHovered != -2) {
			SetComponentsDirty((int)NavigationGUIType.RoutePin);
			SetComponentsDirty((int)NavigationGUIType.RouteTarget);
			pinIndexHovered = -2;
		}
		if (gameSpeedIndexHovered != -1) {
			SetComponentsDirty((int)NavigationGUIType.GameSpeed);
			gameSpeedIndexHovered = -1;
		}

		// While time runs, the wind and target are redrawn every frame; while paused but still
		// pausable, the days-left button is redrawn instead.
		if (simEventManager.IsRunning()) {
			SetComponentsDirty((int)NavigationGUIType.Wind);
			SetComponentsDirty((int)NavigationGUIType.RouteTarget);
		} else if (simEventManager.CanPause()) {
			SetComponentsDirty((int)NavigationGUIType.DaysLeft);
		}

		// The Pause hotkey toggles pause only when pausing is allowed.
		if (Singleton<HotkeyManager>.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.Pause) && simEventManager.CanPause()) {
			simEventManager.TriggerPause();
		}
	}
}
