/*
 * Pairs a notification type with a serializable UnityEvent so callbacks set in the inspector can
 * be keyed by notification.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

using Random = UnityEngine.Random;

[System.Serializable]
public class ConditionCallback {
	public NotificationsDB.NotificationType NotificationType;
	public UnityEngine.Events.UnityEvent Callback; 	
}
