/*
 * Holds scene-assigned sprites, colours and notification entries that the nav report manager reads
 * through Singleton<NavReportGUISingleton>.Instance for close button and news backgrounds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a notification type with its base text and priority flag; Serializable so that the list is
/// editable in the inspector.
/// </summary>
[System.Serializable]
public class HarborNotificationGUIElements
{
	public HarborNotification.HarborNotificationType Type;
	public string BaseText; 
	public bool HighPriority;
}

public class NavReportGUISingleton : Singleton<NavReportGUISingleton>
{
	public Sprite CloseActiveBackground;
	public Sprite CloseInactiveBackground;
	public Color CloseActiveColor;
	public Color CloseInactiveColor;

	public Sprite HighPriorityNewsBackground;
	public Sprite LowPriorityNewsBackground;
	public Sprite CrewPositiveNewsBackground;
	public Sprite CrewNegativeNewsBackground;

	public List<HarborNotificationGUIElements> NotificationGUIElements;

	protected NavReportGUISingleton()
	{
	}
}
