using System;

// One parameter of an active notification: its kind and its values (a member index, a state, a
// resource, an upgrade, a city).
[Serializable]
public class NotificationParameter
{
	public NotificationsDB.ParameterType Type;
	public object[] Parameters = new object[0];
}
