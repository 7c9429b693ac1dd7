using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Looking up the spec of a running quest (kept apart from the tables, as it names the game's Quest).
/// </summary>
public partial class QuestsSpecsDB
{
	/// <summary>
	/// The spec of a quest: its type's spec with the quest's number, or the type's shared spec
	/// (Number -1).
	/// </summary>
	public QuestSpec GetSpec(Quest quest)
	{
		QuestSpec spec = Specs.FirstOrDefault(s => s.Type == quest.Type && s.Number == quest.Number);
		if (spec == null)
			spec = Specs.FirstOrDefault(s => s.Type == quest.Type && s.Number == -1);
		return spec;
	}
}
