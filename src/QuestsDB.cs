using System;
using System.Collections.Generic;

// The quests of this game (all of them, with their status) and the records they refer to
// through IDRef (deliveries, whaling area discoveries, trivial quests). Stored in GameDB.ActiveQuests.
[Serializable]
public class QuestsDB
{
	public List<Quest> Quests = new List<Quest>();
	public List<int> AcceptedQuests = new List<int>();	// IDs of quests the player accepted
	public List<int> RewardedQuests = new List<int>();	// IDs of quests whose reward was given
	public List<Delivery> Deliveries = new List<Delivery>();
	public List<WhalingAreaDiscovery> WhalingAreas = new List<WhalingAreaDiscovery>();
	public List<TrivialQuest> TrivialQuests = new List<TrivialQuest>();
	public List<int> ExploredChiefKoyahPositions = new List<int>();	// quest mark numbers already explored
	// When the minor quests were last created
	public int MinorQuestCreationMonth;
	public int MinorQuestCreationYear;
}
