using System;
using UnityEngine;

/// <summary>
/// A kind of notification: its name, category, display order and the parameters it carries.
/// </summary>
[System.Serializable]
public class Notification
{
	public NotificationsDB.NotificationType Type;
	public string Name;
	public NotificationsDB.CategoryType Category;
	public int Order;
	public NotificationsDB.ParameterType[] Parameters;
}
