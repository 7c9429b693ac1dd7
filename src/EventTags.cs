/*
 * Serializable data records for events. They cover targets with an index or value, option and
 * member index pairs, and per-option chance lists. They also pair prerequisite, effect and target
 * enum values with UnityEvent callbacks. ForcedDateEvent and ForcedQuestEvent pair an event name
 * with a date or a quest type and lack the Serializable attribute.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable()]
public class EventTag
{
	public EventsData.EventTarget Target;
	public int IndexOrValue; // Index for castes, Value for credits
}

[System.Serializable()]
public class EventOptionTag
{
	public int OptionIndex;
	public int MemberIndex;
}

[System.Serializable()]
public class EventOptionChances
{
	public int OptionIndex; // Index of the option (starting with 0)

	public List<int> Chances; // List of success chances for each option..
}

[System.Serializable()]
public class EventPrerequisiteCallback
{
	public EventsData.EventPrerequisiteType Prerequisite;
	public UnityEngine.Events.UnityEvent Callback;
}

[System.Serializable()]
public class EventEffectCallback
{
	public EventsData.EventEffectType Effect;
	public UnityEngine.Events.UnityEvent Callback;
	public UnityEngine.Events.UnityEvent StringCallback;
}

[System.Serializable()]
public class EventTargetCallback
{
	public EventsData.EventTarget Target;
	public UnityEngine.Events.UnityEvent Callback;
}
///////////////////////////////////////////////////////////////////////////////////////////

public class ForcedDateEvent
{
	public string EventToForce;
	public TimeStamp Date;
}

public class ForcedQuestEvent
{
	public string EventToForce;
	public QuestsSpecsDB.QuestType Quest;
}
