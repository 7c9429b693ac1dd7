using System;
using UnityEngine;

/// <summary>
/// A minor quest type's newspaper slot and monthly chance to be offered.
/// </summary>
[System.Serializable]
public class QuestCreationParams
{
	public QuestsSpecsDB.QuestType QuestType;
	public int NewspaperSlot;
	public int MonthlyChance;
}
