using System;
using UnityEngine;

/// <summary>
/// One quest of the older quest table.
/// </summary>
[System.Serializable]
public class QuestInfo
{
	public int ID;
	public QuestsInfoDB.QuestCategoryType Category;
	public string Title;
	public string Description;
	public QuestsInfoDB.SuccessCondition SuccessCondition;
}
