/*
 * Connects one simulation event to an Inspector-set UnityEvent. Registering subscribes DoCallback
 * under the event's integer value, unregistering removes it, and each firing invokes Callback.
 */
using System;
using UnityEngine.Events;

[System.Serializable]
public class EventCallback
{
	public SimulationEventManager.SimulationEvent	Event;
	public UnityEvent								Callback;

	public void RegisterCallback(SimulationEventManager eventManager)
	{
		eventManager.RegisterTo(DoCallback, (int)Event);
	}

	public void UnregisterCallback(SimulationEventManager eventManager)
	{
		eventManager.UnregisterTo(DoCallback, (int)Event);
	}

	private void DoCallback()
	{
		Callback.Invoke();
	}
}
