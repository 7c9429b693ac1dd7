using System;
using UnityEngine;

/// <summary>
/// A quest text (title or description) for one acceptance state of the quest.
/// </summary>
[System.Serializable]
public class QuestString
{
	public QuestsSpecsDB.QuestStringType Type;
	public QuestsSpecsDB.QuestAcceptType AcceptType;
	public string Text;
}
