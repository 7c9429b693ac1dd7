/// <summary>
/// Names of simulation events that callers post to and listen on through SimulationEventManager
/// (each is the number of its slot there).
/// </summary>
public static class SimulationEventsDB
{
	public enum Events
	{
		AfterClosingEvent = (int)BaseSimulationEventManager.Slot.EventClosed,
		CutsceneFinished = (int)BaseSimulationEventManager.Slot.CutsceneFinished,
		BeforeCombatGUILoad = (int)BaseSimulationEventManager.Slot.BeforeCombatGUILoad,
		AfterCombatGUIDestroyed = (int)BaseSimulationEventManager.Slot.AfterCombatGUIDestroyed,
		NavigationRefresh = (int)BaseSimulationEventManager.Slot.NavigationRefresh,
	}
}
