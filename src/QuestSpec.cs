using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A quest of a type and number: its category, name and strings.
/// </summary>
[System.Serializable]
public class QuestSpec
{
	public QuestsSpecsDB.QuestType Type;
	public QuestsSpecsDB.QuestCategoryType Category;
	public string Name;
	public int Number;
	public List<QuestString> Strings;
}
