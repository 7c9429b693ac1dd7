using System;

/// <summary>
/// Base of the simulation's event bus: the slots every simulation event maps to, and the Types
/// names of those slots. Each enum that callers pass to SimulationEventManager gives its values
/// the number of their slot, so a value and its (int) cast reach the same listeners.
/// </summary>
public abstract class BaseSimulationEventManager : EventManager
{
	/// <summary>
	/// The event slots of the simulation. DateChanged is 5, CombatFinished 15, QuestChanged 16 and
	/// EventSpawned 39, as the callers that fire or listen by number expect.
	/// </summary>
	public enum Slot
	{
		Init = 0,
		Paused = 1,
		Resumed = 2,
		PrePause = 3,
		DataLoaded = 4,
		DateChanged = 5,
		AfterDistance = 6,
		WindChanged = 7,
		CombatStarted = 8,
		BeforeCombatGUILoad = 9,
		AfterCombatGUIDestroyed = 10,
		NavigationRefresh = 11,
		PostCombatStart = 12,
		CutsceneStarted = 13,
		CutsceneFinished = 14,
		CombatFinished = 15,
		QuestChanged = 16,
		CreditsStarted = 17,
		NotificationsChanged = 18,
		RouteSet = 19,
		NavigationStarted = 20,
		NavigationChanged = 21,
		NavigationFinished = 22,
		MemberDead = 23,
		ObjectGot = 24,
		EventClosed = 25,
		QuestFinished = 26,
		PostQuestGUIClosed = 27,
		PopupHarbor = 28,
		PopupExplore = 29,
		PopupClosed = 30,
		ContinueSailing = 31,
		GenericPopupClosed = 32,
		RumorConversationEnd = 33,
		MerchantConversationEnd = 34,
		NonCityHarborEntered = 35,
		NonCityHarborLeft = 36,
		WorkOnHarbor = 37,
		StatChanged = 38,
		EventSpawned = 39,
		CombatHistoryChanged = 40,
		SafeDockCreated = 41,
		ShowCreateSafeDock = 42,
		HideCreateSafeDock = 43,
		ExploreArea = 44,
		PauseMapPopupClick = 45,
		PlayMapPopupClick = 46,
		ShipChangedNode = 47,
		NewQuest = 48,
		QuestCutsceneFinished = CutsceneFinished,
		IntroCutsceneFinished = 50,
		MeetCutsceneFinished = 51,
		ShowTopBar = 52,
		CloseMemberDescription = 53,
		TreasureChestUnlocked = 54,
		SailingCaptainLevelUp = 55,
		SailingCrewMemberLevelUp = 56,
	}

	/// <summary>
	/// Slot names in the "...SimulationEvent" form.
	/// </summary>
	public enum Types
	{
		InitSimulationEvent = (int)Slot.Init,
		DateChangeSimulationEvent = (int)Slot.DateChanged,
		WindRefreshSimulationEvent = (int)Slot.WindChanged,
		AfterDistanceSimulationEvent = (int)Slot.AfterDistance,
		AfterSimulationDataLoadedSimulationEvent = (int)Slot.DataLoaded,
		OnCombatStartedSimulationEvent = (int)Slot.CombatStarted,
		OnCombatFinishedSimulationEvent = (int)Slot.CombatFinished,
		OnCutsceneStartedSimulationEvent = (int)Slot.CutsceneStarted,
		OnCutsceneFinishedSimulationEvent = (int)Slot.CutsceneFinished,
		OnNotificationsChangedSimulationEvent = (int)Slot.NotificationsChanged,
		OnCreditsStartedSimulationEvent = (int)Slot.CreditsStarted,
	}

	protected override void Awake()
	{
		// The slot enum sizes the event list of the base class.
		base.EventType = typeof(Slot);
		base.Awake();
	}

	public void RegisterTo(EventManager.EventDelegate callback, Enum ev)
	{
		RegisterTo(callback, Convert.ToInt32(ev));
	}

	public void UnregisterTo(EventManager.EventDelegate callback, Enum ev)
	{
		UnregisterTo(callback, Convert.ToInt32(ev));
	}

	public void Fire(Enum ev)
	{
		Fire(Convert.ToInt32(ev));
	}
}
