using System;

// A quest of this game: its type and number (which pick its spec in QuestsSpecsDB), its status and
// step, the city it belongs to, and IDRef, the ID of the record it refers to (a delivery, a
// whaling area discovery, a trivial quest, a creature). Stored in QuestsDB.Quests.
[Serializable]
public class Quest
{
	public int ID;
	public QuestsSpecsDB.QuestType Type;
	public int Number;
	public QuestsSpecsDB.QuestStatusType Status;
	public CityDB.CityID City;
	public int Step;
	public int IDRef;
	public string Title;
	public string Description;
	public QuestsSpecsDB.QuestReadType ReadStatus;
}
