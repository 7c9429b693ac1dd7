using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using System.Linq;
using Smooth.Slinq;

/// <summary>
/// Defines a trigger callback for a specific notification type.
/// UnityEvents are used to obtain visual feedback of the callbacks generation.
/// </summary>
[Serializable]
public class TriggerCallback
{
	public NotificationsDB.NotificationType NotificationType;
	public UnityEvent OnAddCallback;
	public UnityEvent OnRemoveCallback;
}

/// <summary>
/// Notification trigger handler. This is used to trigger game actions, usually audio and visual
/// effects.
/// </summary>
public class NotificationTriggerHandler : MonoBehaviour 
{
	/// <summary>
	/// The list is assigned from the Editor when declaring this prefab
	/// </summary>
	public List<TriggerCallback> TriggerCallbacks;
	
	/// <summary>
	/// The sound manager
	/// </summary>
	private NavigationSoundController Sound;
	
	/// <summary>
	/// On initialize
	/// </summary>
	private void OnLevelLoaded()
	{
		Sound = FindObjectOfType<NavigationSoundController>();
	}
	
	/// <summary>
	/// Called when notifications are added
	/// </summary>
	/// <param name="notifications">Notifications.</param>
	public void OnAddNotifications(List<ActiveNotification> notifications)
	{
		// Each trigger entry fires at most once per call, however many notifications of its type
		// are in the batch.
		TriggerCallbacks.Slinq()
			.Where(t => notifications.Slinq().FirstOrDefault(n => n.Notification == t.NotificationType) != null)	
			.ForEach(t => t.OnAddCallback.Invoke());
	}
	
	/// <summary>
	/// Called when notifications are removed
	/// </summary>
	/// <param name="notifications">Notifications.</param>
	public void OnRemoveNotifications(List<ActiveNotification> notifications)
	{
		// Same matching as adding: one remove event per listed type that is present.
		TriggerCallbacks.Slinq()
			.Where(t => notifications.Slinq().FirstOrDefault(n => n.Notification == t.NotificationType) != null)	
			.ForEach(t => t.OnRemoveCallback.Invoke());
	}
	
	/// <summary>
	/// Called when a LevelUP notification is added.
	/// </summary>
	public void OnAddLevelUp()
	{
		// Sound is set only in OnLevelLoaded, so this must not run before a level has loaded.
		Sound.PlayLevelUp();
	}
}
