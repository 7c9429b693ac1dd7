using System;
using System.Collections.Generic;

// Notifications currently shown to the player. Stored in GameDB.Notifications.
[Serializable]
public class ActiveNotificationsDB
{
	public List<ActiveNotification> Notifications = new List<ActiveNotification>();
}
