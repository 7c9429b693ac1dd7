using System;
using UnityEngine;

/// <summary>
/// The prestige and money rewards of a quest type.
/// </summary>
[System.Serializable]
public class QuestSpecParams
{
	public QuestsSpecsDB.QuestType Type;
	public int PrestigeReward;
	public int MoneyReward;
}
