using System;
using UnityEngine;

/// <summary>
/// A text of a notification kind; Type tells which form (single, multiple, special) it is.
/// </summary>
[System.Serializable]
public class NotificationString
{
	public enum StringType
	{
		Default = 0,
		Multiple1,
		Multiple2,
		Special1,
		Special2
	}

	public NotificationsDB.NotificationType Notification;
	public StringType Type;
	public string String;
}
