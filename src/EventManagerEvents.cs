/// <summary>
/// Names of simulation events that callers post to and listen on through SimulationEventManager
/// (each is the number of its slot there).
/// </summary>
public static class EventManagerEvents
{
	public enum Event
	{
		EV_SHOW_CREATE_SAFE_DOCK = (int)BaseSimulationEventManager.Slot.ShowCreateSafeDock,
		EV_HIDE_CREATE_SAFE_DOCK = (int)BaseSimulationEventManager.Slot.HideCreateSafeDock,
		EV_EXPLORE_AREA = (int)BaseSimulationEventManager.Slot.ExploreArea,
		EV_PAUSE_MAP_POPUP_CLICK = (int)BaseSimulationEventManager.Slot.PauseMapPopupClick,
		EV_PLAY_MAP_POPUP_CLICK = (int)BaseSimulationEventManager.Slot.PlayMapPopupClick,
	}
}
