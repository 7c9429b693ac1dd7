/// <summary>
/// Names of simulation events that callers post to and listen on through SimulationEventManager
/// (each is the number of its slot there).
/// </summary>
public enum SimulationEvents
{
	QUEST_CHANGED = (int)BaseSimulationEventManager.Slot.QuestChanged,
}
