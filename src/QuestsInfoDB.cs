using System;
using UnityEngine;

/// <summary>
/// The older quest table (event-driven quests): each quest's category, texts and success
/// condition, and the categories grouped into quest types.
/// </summary>
[System.Serializable]
public class QuestsInfoDB
{
	public enum QuestCategoryType
	{
		WhalingArea = 0,
		Shipwreck,
		Delivery,
		Hunting
	}

	public enum QuestType
	{
		Main = 0,
		Side
	}

	public enum SuccessCondition
	{
		None = 0,
		ShipwreckEventHappened
	}

	public QuestInfo[] Quests;
	public QuestCategory[] Categories;
}
