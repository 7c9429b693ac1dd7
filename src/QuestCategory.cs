using System;
using UnityEngine;

/// <summary>
/// A quest category of the older quest table, its quest type and display name.
/// </summary>
[System.Serializable]
public class QuestCategory
{
	public QuestsInfoDB.QuestCategoryType Category;
	public QuestsInfoDB.QuestType Type;
	public string Name;
}
