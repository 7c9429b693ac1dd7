using System;
using UnityEngine;

/// <summary>
/// A pirate that a quest places at one of its marks, with the events a collision with it fires.
/// </summary>
[System.Serializable]
public class QuestPirate
{
	public int ID;
	public QuestsSpecsDB.QuestType QuestType;
	public int QuestNumber;
	public int MarkNumber;
	public string Name;
	public string[] CollisionEvents;
}
