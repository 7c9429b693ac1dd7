using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The navigation simulation's event bus and clock. Listeners register per event (any of the
/// enums below, whose values are slot numbers, or the slot number itself) and Fire calls them.
/// While the simulation runs (not paused by the player nor by a pushed pause, no combat,
/// cutscene or credits) the game calendar advances one day every CalendarInfo.GameSecondsPerDay
/// seconds, firing DateChanged at each new day. It also tracks the open map popup and answers
/// whether events, popups, saves and menus may start now.
/// </summary>
public class SimulationEventManager : BaseSimulationEventManager
{
	public new enum EventType
	{
		EV_DAY_CHANGED = (int)Slot.DateChanged,
		EV_MAP_POP_HARBOR = (int)Slot.PopupHarbor,
		EV_MAP_POP_CLOSED = (int)Slot.PopupClosed,
		EV_MAP_POP_EXPLORE = (int)Slot.PopupExplore,
		EV_CONTINUE_SAILING = (int)Slot.ContinueSailing,
		EV_PAUSED = (int)Slot.Paused,
		EV_RESUMED = (int)Slot.Resumed,
		EV_SHIP_SAILING = (int)Slot.NavigationStarted,
		EV_SHIP_DOCKED = (int)Slot.NavigationFinished,
		EV_GENPOP_CLOSED = (int)Slot.GenericPopupClosed,
		PRE_PAUSE = (int)Slot.PrePause,
		RESUME = (int)Slot.Resumed,
		RUMOR_CONVERSATION_END = (int)Slot.RumorConversationEnd,
		MERCHANT_CONVERSATION_END = (int)Slot.MerchantConversationEnd,
		POPUP_CLOSED = (int)Slot.GenericPopupClosed,
		Q = (int)Slot.QuestChanged,
		UIQuestActive = (int)Slot.QuestChanged,
		StatChanged = (int)Slot.StatChanged,
	}

	public enum SimulationEvent
	{
		DateChanged = (int)Slot.DateChanged,
		CutsceneFinished = (int)Slot.CutsceneFinished,
		EndingCreditsStarted = (int)Slot.CreditsStarted,
		NavigationStarted = (int)Slot.NavigationStarted,
		NavigationChanged = (int)Slot.NavigationChanged,
		NavigationFinished = (int)Slot.NavigationFinished,
		CurrentWindBonusOrMalusChanged = (int)Slot.WindChanged,
		Paused = (int)Slot.Paused,
		Resumed = (int)Slot.Resumed,
		CombatStarted = (int)Slot.CombatStarted,
		CombatFinished = (int)Slot.CombatFinished,
		QuestChanged = (int)Slot.QuestChanged,
		StatChanged = (int)Slot.StatChanged,
		EventSpawned = (int)Slot.EventSpawned,
		MemberDead = (int)Slot.MemberDead,
		ObjectGot = (int)Slot.ObjectGot,
		EventHappened = (int)Slot.EventClosed,
		CaptainLevelUp = (int)Slot.SailingCaptainLevelUp,
		MemberLevelUp = (int)Slot.SailingCrewMemberLevelUp,
		MoneyChanged = (int)Slot.ShowTopBar,
		ShipMoved = (int)Slot.AfterDistance,
		SafeDockCreated = (int)Slot.SafeDockCreated,
		CombatEventAdded = (int)Slot.CombatHistoryChanged,
	}

	public enum SimulationEventType
	{
		CombatStarted = (int)Slot.CombatStarted,
		CombatFinished = (int)Slot.CombatFinished,
		PostCombatStart = (int)Slot.PostCombatStart,
		FinalCreditsStarted = (int)Slot.CreditsStarted,
		Resumed = (int)Slot.Resumed,
		RouteSet = (int)Slot.RouteSet,
		MemberDead = (int)Slot.MemberDead,
		ObjectGot = (int)Slot.ObjectGot,
		EventSpawned = (int)Slot.EventSpawned,
		NonCityHarborSimEvent = (int)Slot.NonCityHarborEntered,
		OutOfNonCityHarbor = (int)Slot.NonCityHarborLeft,
	}

	public enum ManagerEvent
	{
		New_Combat_History_Changed = (int)Slot.CombatHistoryChanged,
	}

	public enum NavigationSimEvents
	{
		DATE_CHANGED = (int)Slot.DateChanged,
	}

	public enum Type
	{
		PlayCutscene = (int)Slot.CutsceneStarted,
		StopCutscene = (int)Slot.CutsceneFinished,
	}

	public enum PopupType
	{
		None,
		Harbor,
		Explore,
		NonCityHarbor,
		CreateSafeDock,
	}

	public GameDB gameDB;
	public GameStaticDB gameStaticDB;

	/// <summary>
	/// The map popup on screen (None when no popup is open).
	/// </summary>
	public PopupType CurrentPopup = PopupType.None;

	// The tutorial's locks, set step by step by TutorialItem.
	[System.NonSerialized] public bool BlockEvents, BlockPause, BlockScroll, BlockNavigation, CanOnlyNavigateOnQuests;

	bool userPaused;
	readonly List<bool> pauseStack = new List<bool>();
	bool resuming;
	bool pauseCommandCancelled;
	bool inCombat;
	bool inCutscene;
	bool creditsRunning;
	bool eventActive;

	protected SimulationEventManager() { }

	protected override void Awake()
	{
		base.Awake();
		// The manager follows its own events to know what is going on.
		RegisterTo(() => inCombat = true, (int)Slot.CombatStarted);
		RegisterTo(() => inCombat = true, (int)Slot.BeforeCombatGUILoad);
		// A combat closes the map popup that was open when it started.
		RegisterTo(HidePopup, (int)Slot.BeforeCombatGUILoad);
		RegisterTo(() => inCombat = false, (int)Slot.CombatFinished);
		RegisterTo(() => inCombat = false, (int)Slot.AfterCombatGUIDestroyed);
		RegisterTo(() => inCutscene = true, (int)Slot.CutsceneStarted);
		RegisterTo(() => inCutscene = false, (int)Slot.CutsceneFinished);
		RegisterTo(() => creditsRunning = true, (int)Slot.CreditsStarted);
		RegisterTo(() => eventActive = true, (int)Slot.EventSpawned);
		RegisterTo(() => eventActive = false, (int)Slot.EventClosed);
		RegisterTo(() => CurrentPopup = PopupType.Harbor, (int)Slot.PopupHarbor);
		RegisterTo(() => CurrentPopup = PopupType.Explore, (int)Slot.PopupExplore);
		RegisterTo(() => CurrentPopup = PopupType.NonCityHarbor, (int)Slot.NonCityHarborEntered);
		RegisterTo(() => CurrentPopup = PopupType.CreateSafeDock, (int)Slot.ShowCreateSafeDock);
		RegisterTo(() => CurrentPopup = PopupType.None, (int)Slot.PopupClosed);
		RegisterTo(() => CurrentPopup = PopupType.None, (int)Slot.NonCityHarborLeft);
	}

	GameDB GetGameDB()
	{
		if (gameDB == null)
		{
			gameDB = FindObjectOfType<GameDB>();
		}
		return gameDB;
	}

	void Update()
	{
		if (gameStaticDB == null)
		{
			gameStaticDB = FindObjectOfType<GameStaticDB>();
		}
		if (gameStaticDB != null && gameStaticDB.CalendarInfo != null && gameStaticDB.CalendarInfo.GameSecondsPerDay > 0)
		{
			Utils.GameSecondsPerDay = gameStaticDB.CalendarInfo.GameSecondsPerDay;
		}
		if (!IsRunning())
		{
			return;
		}
		GameDB db = GetGameDB();
		if (db == null || db.CurrentTime == null)
		{
			return;
		}
		int days = db.CurrentTime.AddSeconds(Time.deltaTime, Utils.GetGameSecondsPerDay());
		for (int i = 0; i < days; i++)
		{
			Fire((int)Slot.DateChanged);
		}
	}

	void LateUpdate()
	{
		resuming = false;
	}

	#region Pause

	bool PausedByStack()
	{
		return pauseStack.Count > 0 && pauseStack[pauseStack.Count - 1];
	}

	/// <summary>
	/// Whether the calendar advances: not paused by the player or a pushed pause, and no combat,
	/// cutscene or credits running.
	/// </summary>
	public bool IsRunning()
	{
		return !userPaused && !PausedByStack() && !inCombat && !inCutscene && !creditsRunning;
	}

	/// <summary>
	/// True while a resume is being carried out (during its PrePause and Resumed listeners).
	/// </summary>
	public bool IsResuming()
	{
		return resuming;
	}

	/// <summary>
	/// Pauses or resumes for the player. PrePause listeners run first and may call
	/// CancelPauseCommand to stop it. Resuming also drops every pushed pause.
	/// </summary>
	public void SetPause(bool pause)
	{
		bool wasRunning = IsRunning();
		resuming = !pause;
		pauseCommandCancelled = false;
		Fire((int)Slot.PrePause);
		if (pauseCommandCancelled)
		{
			resuming = false;
			return;
		}
		if (pause)
		{
			userPaused = true;
		}
		else
		{
			userPaused = false;
			pauseStack.Clear();
		}
		NotifyRunningChange(wasRunning);
	}

	/// <summary>
	/// Stops the pause or resume being carried out (called from a PrePause listener).
	/// </summary>
	public void CancelPauseCommand()
	{
		pauseCommandCancelled = true;
	}

	/// <summary>
	/// Pauses when running, resumes when paused.
	/// </summary>
	public void TriggerPause()
	{
		SetPause(IsRunning());
	}

	/// <summary>
	/// Pushes a pause (true) or a run (false) on the pause stack; its top decides.
	/// </summary>
	public void PushPause(bool pause)
	{
		bool wasRunning = IsRunning();
		pauseStack.Add(pause);
		NotifyRunningChange(wasRunning);
	}

	public void PopPause()
	{
		bool wasRunning = IsRunning();
		if (pauseStack.Count > 0)
		{
			pauseStack.RemoveAt(pauseStack.Count - 1);
		}
		NotifyRunningChange(wasRunning);
	}

	public void ClearPauseStack()
	{
		bool wasRunning = IsRunning();
		pauseStack.Clear();
		NotifyRunningChange(wasRunning);
	}

	void NotifyRunningChange(bool wasRunning)
	{
		bool running = IsRunning();
		if (wasRunning && !running)
		{
			Fire((int)Slot.Paused);
		}
		else if (!wasRunning && running)
		{
			resuming = true;
			Fire((int)Slot.Resumed);
		}
	}

	#endregion

	#region Popups and actions

	/// <summary>
	/// Opens a map popup (fires its event).
	/// </summary>
	public void ShowPopup(PopupType popup)
	{
		switch (popup)
		{
			case PopupType.Harbor:
				Fire((int)Slot.PopupHarbor);
				break;
			case PopupType.Explore:
				Fire((int)Slot.PopupExplore);
				break;
			case PopupType.NonCityHarbor:
				Fire((int)Slot.NonCityHarborEntered);
				break;
			case PopupType.CreateSafeDock:
				Fire((int)Slot.ShowCreateSafeDock);
				break;
			default:
				HidePopup();
				break;
		}
	}

	public void HidePopup()
	{
		PopupType previous = CurrentPopup;
		CurrentPopup = PopupType.None;
		Fire(previous == PopupType.NonCityHarbor ? (int)Slot.NonCityHarborLeft
			: previous == PopupType.CreateSafeDock ? (int)Slot.HideCreateSafeDock : (int)Slot.PopupClosed);
	}

	/// <summary>
	/// The first option of the open popup: hunting in an explore popup, else dropping anchor.
	/// </summary>
	public void DoPopupMainAction()
	{
		if (CurrentPopup == PopupType.Explore)
		{
			HuntWhales();
		}
		else if (CurrentPopup != PopupType.None)
		{
			DropAnchor();
		}
	}

	/// <summary>
	/// Stops the ship where it is: the anchor drops and the simulation pauses.
	/// </summary>
	public void DropAnchor()
	{
		Fire((int)Slot.PauseMapPopupClick);
		SetPause(true);
		FindObjectOfType<NavigationSoundController>().PlayAnchorDrop();
	}

	/// <summary>
	/// Starts exploring the whaling area the ship is in.
	/// </summary>
	public void HuntWhales()
	{
		Fire((int)Slot.ExploreArea);
	}

	public void NotifyWorkOnHarbor()
	{
		Fire((int)Slot.WorkOnHarbor);
	}

	/// <summary>
	/// The random event on screen has been dealt with.
	/// </summary>
	public void EventHappened()
	{
		Fire((int)Slot.EventClosed);
	}

	#endregion

	#region Gates

	bool Busy()
	{
		return inCombat || inCutscene || creditsRunning;
	}

	public bool CanPause()
	{
		return !Busy() && !eventActive;
	}

	public bool CanPauseMapPopup()
	{
		return CanPause();
	}

	public bool CanFireEvent()
	{
		return !Busy() && !eventActive && CurrentPopup == PopupType.None;
	}

	public bool CanFireNextEvent()
	{
		return !Busy();
	}

	public bool CanLevelUp()
	{
		return !Busy() && !eventActive;
	}

	public bool CanSaveGame()
	{
		return !Busy() && !eventActive;
	}

	public bool CanScrollMap()
	{
		return !inCutscene && !creditsRunning;
	}

	public bool CanShowGameOver()
	{
		return !inCombat && !inCutscene;
	}

	public bool CanShowMenu()
	{
		return !inCutscene && !creditsRunning;
	}

	public bool CanShowPostQuest()
	{
		return !Busy() && !eventActive;
	}

	public bool CanShowPostQuestNoEvent()
	{
		return !Busy();
	}

	public bool CanShowTutorialPopup()
	{
		return !Busy();
	}

	public bool CanStartCutscene()
	{
		return !inCombat && !inCutscene && !eventActive;
	}

	public bool CanStartNavigation()
	{
		return !Busy() && !eventActive && CurrentPopup == PopupType.None;
	}

	#endregion
}
