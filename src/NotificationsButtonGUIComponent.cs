using UnityEngine;
using System;

/// <summary>
/// Defines a notification GUI button component
/// </summary>
public class NotificationsButtonGUIComponent : GUIComponent 
{
	public int UIIndex;
	public NotificationsGUIManager.NotificationsGUIType GUIType;
	
	public override int GetGuiID()
	{
		// The GUI type doubles as the GUI ID, so each GUIType value stands for one notification
		// bar.
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return this.UIIndex;
	}
	
	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			// The cast assumes this component's Manager is a NotificationsGUIManager.
			NotificationsGUIManager manager = (NotificationsGUIManager)Manager;
			return manager.OnClick(this);
		}

		// Secondary clicks are not consumed.
		return false;
	}
	
	public override bool OnHover()
	{
		NotificationsGUIManager manager = (NotificationsGUIManager)Manager;
		return manager.OnHover(this);
	}
}

/// <summary>
/// Defines a notification icon reference which will be used for initialization.
/// A tooltip index can be given if needed so the components can be extended with more functionality.
/// </summary>
[Serializable]
public class NotificationIcon
{
	public NotificationsDB.NotificationType Notification;
	public string Tooltip;
}
