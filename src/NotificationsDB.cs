using System;
using UnityEngine;

/// <summary>
/// The notifications: each kind's name, category, order and parameters, their strings, and the
/// thresholds that raise the alerts.
/// </summary>
[System.Serializable]
public class NotificationsDB
{
	public enum NotificationType
	{
		LowHP = 0,
		ShipLowHP,
		LowMorale,
		LowResource,
		MemberState,
		States,
		LevelUp,
		CrewUpgrade,
		UpgradeReady,
		Quarterdeck,
		Quests
	}

	public enum CategoryType
	{
		Alert = 0,
		News
	}

	/// <summary>
	/// The name some callers give to CategoryType.
	/// </summary>
	public static class NotificationCategory
	{
		public const CategoryType Alert = CategoryType.Alert;
		public const CategoryType News = CategoryType.News;
	}

	public enum ParameterType
	{
		MemberIndex = 0,
		State,
		Resource,
		Upgrade,
		City
	}

	public Notification[] Notifications;
	public NotificationParameterSpec[] Parameters;
	public NotificationString[] Strings;
	public int MaxHPRatioForLowHP;
	public float MaxMoraleForLowMorale;
	public int MaxHPRatioForShipLowHP;
	public int MaxDaysForLowResource;
}
