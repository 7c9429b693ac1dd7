using System;
using System.Collections.Generic;

// One quest of the older quest table in progress: IDQuest is the QuestInfo ID, IDRef the record
// it is about (a modifier...), Tags the %TAG% replacements of its texts. Stored in ActiveQuestsDB.
[Serializable]
public class ActiveQuest
{
	public int IDQuest;
	public int IDRef;
	public List<TagReplace> Tags = new List<TagReplace>();
}
