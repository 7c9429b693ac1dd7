using System;
using UnityEngine;
using Random=UnityEngine.Random;

public class UIEventManager : EventManager
{
	public enum UIEvent
	{
		EndMapScroll
	}

	protected override void Awake()
	{
		// Set event type enum this event manager will refer to
		EventType = typeof(UIEventManager.UIEvent);

		base.Awake();
	}

	public void NotifyEndScroll()
	{
		// The event is fired as its enum's integer value.
		Fire((int)UIEventManager.UIEvent.EndMapScroll);
	}
}
