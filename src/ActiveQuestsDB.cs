using System;
using System.Collections.Generic;

// Quests of the older quest table (QuestsInfoDB) that are in progress. Stored in GameDB.Quests.
[Serializable]
public class ActiveQuestsDB
{
	public List<ActiveQuest> ActiveQuests = new List<ActiveQuest>();
}
