using System;
using UnityEngine;

/// <summary>
/// A point of a quest on the map (its mark number within the quest).
/// </summary>
[System.Serializable]
public class QuestMark
{
	public QuestsSpecsDB.QuestType QuestType;
	public int QuestNumber;
	public int MarkNumber;
	public Vector2 Position;
}
