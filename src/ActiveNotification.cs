using System;
using System.Collections.Generic;
using System.Linq;

// A notification raised by its condition (NotificationConditionsHandler), with the parameters that
// tell what it is about. Stored in ActiveNotificationsDB.Notifications.
[Serializable]
public class ActiveNotification
{
	public enum StatusType
	{
		New = 0,	// not yet seen on the notifications screen
		Standard
	}

	public NotificationsDB.NotificationType Notification;
	public NotificationString.StringType SpecialType;
	public StatusType Status;
	public List<NotificationParameter> Parameters = new List<NotificationParameter>();

	/// <summary>
	/// The values of the parameters of that type, in order.
	/// </summary>
	public object[] GetParameters(NotificationsDB.ParameterType type)
	{
		return Parameters.Where(p => p.Type == type).SelectMany(p => p.Parameters).ToArray();
	}

	/// <summary>
	/// The same notification about the same things (the status does not count).
	/// </summary>
	public bool EqualTo(ActiveNotification other)
	{
		if (other == null || other.Notification != Notification || other.SpecialType != SpecialType
			|| other.Parameters.Count != Parameters.Count)
		{
			return false;
		}
		for (int i = 0; i < Parameters.Count; i++)
		{
			if (Parameters[i].Type != other.Parameters[i].Type
				|| !Parameters[i].Parameters.SequenceEqual(other.Parameters[i].Parameters))
			{
				return false;
			}
		}
		return true;
	}
}
