/// <summary>
/// Names of simulation events that callers post to and listen on through SimulationEventManager
/// (each is the number of its slot there).
/// </summary>
public static class SimulationEvent
{
	public const BaseSimulationEventManager.Slot Paused = BaseSimulationEventManager.Slot.Paused;
	public const BaseSimulationEventManager.Slot Resumed = BaseSimulationEventManager.Slot.Resumed;
	public const BaseSimulationEventManager.Slot DatePassed = BaseSimulationEventManager.Slot.DateChanged;
	public const BaseSimulationEventManager.Slot EndEvent = BaseSimulationEventManager.Slot.EventClosed;
	public const BaseSimulationEventManager.Slot SafeDockCreated = BaseSimulationEventManager.Slot.SafeDockCreated;

	public enum EventType
	{
		QuestFinished = (int)BaseSimulationEventManager.Slot.QuestFinished,
		QuestCutsceneFinished = (int)BaseSimulationEventManager.Slot.CutsceneFinished,
		IntroCutsceneFinished = (int)BaseSimulationEventManager.Slot.IntroCutsceneFinished,
		MeetCutsceneFinished = (int)BaseSimulationEventManager.Slot.MeetCutsceneFinished,
		PostquestGUIClosed = (int)BaseSimulationEventManager.Slot.PostQuestGUIClosed,
	}
}
