using System;
using UnityEngine;

/// <summary>
/// A manager specialized on handling events
/// </summary>
public class EventManager : MonoBehaviour
{
	// Event class which contains a simple delegate of type EventDelegate
	public class EventClass {
		public event EventDelegate callbacks; // Callbacks being the delegate
		
		public void Register(EventDelegate callback) { callbacks += callback; }
		public void Unregister(EventDelegate callback) { callbacks -= callback; }
		public void Fire() { if (callbacks != null) callbacks(); }
	};

	public delegate void EventDelegate();

	protected EventClass[] eventList;

	protected Type EventType; // Type used to define the length of the vector

	// Use this for initialization
	protected virtual void Awake()
	{
		// EventType must be set by a subclass before this base Awake runs. Its number of enum
		// names fixes how many event slots exist.
		int eventCount = System.Enum.GetNames(EventType).Length;
		// Skips rebuilding when the list already exists, so callbacks registered earlier are kept.
		if(eventList == null) {
			eventList = new EventClass[eventCount];
			for(int i = 0; i < eventCount; i++)
				eventList[i] = new EventClass();
		}
	}
	
	public void RegisterTo(EventManager.EventDelegate callback, int ev) {
		eventList[ev].Register(callback);
	}

	public void UnregisterTo(EventManager.EventDelegate callback, int ev) {
		eventList[ev].Unregister(callback);
	}

	/// <summary>
	/// ev must be below the enum's name count. Firing a slot with no callbacks does nothing.
	/// </summary>
	public void Fire (int ev) { 
		eventList[ev].Fire(); 
	}
}
