/*
 * Hooks Events2Manager to simulation events 5 and 15 while enabled. It runs the event check as a
 * coroutine, activates pending events after combat, and unregisters with the same IDs on disable.
 */
using UnityEngine;

public class EventsNavigation : MonoBehaviour
{
	public Events2Manager Manager;

	private SimulationEventManager simEventManager;

	private void OnEnable()
	{
		simEventManager = Object.FindObjectOfType<SimulationEventManager>();
		simEventManager.RegisterTo(OnDateChanged, 5);
		simEventManager.RegisterTo(OnCombatFinished, 15);
	}

	private void OnDisable()
	{
		simEventManager.UnregisterTo(OnCombatFinished, 15);
		simEventManager.UnregisterTo(OnDateChanged, 5);
	}

	private void OnDateChanged()
	{
		StartCoroutine(Manager.CheckEventsToActivateMT());
	}

	private void OnCombatFinished()
	{
		Manager.ActivatePendingEventsAfterCombat();
	}
}
