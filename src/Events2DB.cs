/*
 * Defines the serializable data that describes events and their saved state. An event holds
 * prerequisites, actor marks and options. Each option holds its own prerequisites, a chance spec,
 * outcomes with effects, per-prerequisite targets and two tooltips. Marks and targets point at
 * prerequisites by array index, so the ValidateMarks methods drop entries whose index no longer
 * exists. AreMarksValid and AreTooltipsValid check that actor references and tooltip tags point at
 * marks, outcomes and effects that are present. The remaining classes hold lists of activated and
 * stored events with their dates, and localized texts keyed by effect or target.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

#region General DB classes
/// <summary>
/// Adds EditorHeaders, an array of header texts, to the generic parameter spec; the enum constraint
/// lets each spec below be keyed by one of the EventsData enums.
/// </summary>
[Serializable]
public class DBEditorParamsSpec<T> : DBParamsSpec<T> where T : struct, IConvertible
{
    public string[] EditorHeaders;
}
#endregion

#region Events DB classes
/// <summary>
/// Ties a subcategory to its parent category, an image and a count of sleeping days.
/// </summary>
[Serializable]
public class EventSubCategory
{
	public enum SubCategoryType
	{
		MainStoryQuest,
		SpecialCreature,
		Piracy,
		Whale,
		Shipwreck,
		SeaExploration,
		WeatherSeaCondition,
		ShipCondition,
		Food,
		Water,
		Grog,
		CrewMorale,
		CrewTraits,
		CrewModifiers,
		RandomEncounter,
		RandomEvent,
		OutFood,
		OutWater,
		OutHPCrew,
		OutHPShip,
		ShipPiracy,
		Delivery,
        WhalingArea,
		Story,
		SideQuest,
        Demo,
		Money,
		TrivialQuest
	}

	public SubCategoryType Type;
	public EventCategory.CategoryType Category;
	public Sprite Image;
	public int SleepingDays;
}

// prerequisite specification
[Serializable]
public class EventPrerequisiteSpec2 : DBEditorParamsSpec<EventsData.EventPrerequisiteType>
{ }

// prerequisite
[Serializable]
// Type: EventPrerequisiteType
public class EventPrerequisite2 : DBParams<EventPrerequisiteSpec2, EventsData.EventPrerequisiteType>
{ }

[Serializable]
public class EventChanceSpec : DBEditorParamsSpec<EventsData.EventChanceType>
{ }

[Serializable]
public class EventChance : DBParams<EventChanceSpec, EventsData.EventChanceType>
{ }

// effect specification
[Serializable]
public class EventEffectSpec2 : DBEditorParamsSpec<EventsData.EventEffectType>
{ }

// effect instance
[Serializable]
// Type: EventEffectType
public class EventEffect2 : DBParams<EventEffectSpec2, EventsData.EventEffectType>
{ 
    public EventsData.EventTarget Target;
}

// mark
[Serializable]
public class EventMark
{
    public enum ActorMarkType
    {
        NoMark,
        Actor1,
        Actor2,
        Option_Actor
    }

    public ActorMarkType Actor;
    /// <summary>
    /// Index into the Prerequisites array of the event or option that owns the mark.
    /// </summary>
    public int PrerequisiteNum;

    /// <summary>
    /// A new mark points at no actor and at prerequisite int.MaxValue, which is never below a
    /// prerequisite count, so the ValidateMarks methods discard it unless it is given a real index.
    /// </summary>
    public EventMark()
    {
        Actor = ActorMarkType.NoMark;
        PrerequisiteNum = int.MaxValue;
    }
}

// targets
[Serializable]
public class EventPrerequisiteTarget
{
    /// <summary>
    /// Target used for the option prerequisite at index PrerequisiteNum.
    /// </summary>
    public EventsData.EventOptionTarget Target;
    public int PrerequisiteNum;
}

// single-outcome
[Serializable]
public class EventOutcome
{
    public string Popup2Description;
    public EventEffect2[] Effects;

    public EventOutcome()
    {
        Popup2Description = string.Empty;
        Effects = new EventEffect2[0];
    }
}

// option
[Serializable]
public class EventOption2
{
	public string Description;
	public EventPrerequisite2[] Prerequisites;

    public EventChance Chance;
	public EventOutcome[] Outcomes;

    public EventMark[] Marks;
    public EventPrerequisiteTarget[] Targets;

    public string ActiveTooltip;
    public string InactiveTooltip;

	/// <summary>
	/// Every array starts empty rather than null, so the validation methods below can enumerate a
	/// freshly created option.
	/// </summary>
	public EventOption2()
	{
		Description = String.Empty;
		Prerequisites = new EventPrerequisite2[0];
        Chance = new EventChance();
		Outcomes = new EventOutcome[0];
        ActiveTooltip = String.Empty;
        InactiveTooltip = String.Empty;
        Marks = new EventMark[0];
        Targets = new EventPrerequisiteTarget[0];
	}

    /// <summary>
    /// Keeps only Option_Actor marks that point at an existing prerequisite, then trims
    /// out-of-range targets and gives each prerequisite still lacking one a default AllCharacters
    /// target, so afterwards every prerequisite index has at least one entry in Targets.
    /// </summary>
    public void ValidateMarks()
    {
        Marks = Marks.Where(m => m.PrerequisiteNum < Prerequisites.Length && m.Actor == EventMark.ActorMarkType.Option_Actor).ToArray();

        Targets = Targets.Where(m => m.PrerequisiteNum < Prerequisites.Length).ToArray();
        for (int i = 0; i < Prerequisites.Length; i++)
        {
            // Example: with three prerequisites and a single target for index 1, targets for 0 and
            // then 2 are appended, each append rebuilding the array.
            if (Targets.Where(m => m.PrerequisiteNum == i).Count() == 0)
            {
                EventPrerequisiteTarget prTarget = new EventPrerequisiteTarget();
                prTarget.PrerequisiteNum = i;
                prTarget.Target = EventsData.EventOptionTarget.AllCharacters;
                List<EventPrerequisiteTarget> list = new List<EventPrerequisiteTarget>(Targets);
                list.Add(prTarget);
                Targets = list.ToArray();
            }
        }
    }

    /// <summary>
    /// A tooltip passes when its % signs pair up and every tag from Utils.GetTags starts with
    /// %CHANCE, %TARGET or %EFFECT and carries indices that fit this option's chance and outcomes.
    /// </summary>
    private bool IsTooltipValid(string tooltip)
    {
        if (tooltip.IndexOfAll('%').Count % 2 == 1) // Uneven number of % means no closing
            return false;

        List<string> tags = Utils.GetTags(tooltip);
        foreach (string tag in tags)
        {
            if (!tag.StartsWith("%CHANCE") && !tag.StartsWith("%TARGET") && !tag.StartsWith("%EFFECT"))
                return false;

            // Only the first two single digits are read: %EFFECT1_0 yields 1 and 0, %EFFECT12
            // yields 1 and 2, and a missing digit yields -1, which fails every range check below.
            int index1 =  tag.IndexOfAny("0123456789".ToCharArray());
            int index2 = tag.IndexOfAny("0123456789".ToCharArray(), index1 + 1);
            int param1 = index1 != -1 ? int.Parse(tag[index1].ToString()) : -1;
            int param2 = index2 != -1 ? int.Parse(tag[index2].ToString()) : -1;

            // Chance tags name an outcome slot: 0 to 2 for Random3, 0 to 1 for other chance types,
            // and none at all for UseStateChance.
            if (tag.StartsWith("%CHANCE"))
            {
                if (Chance.Type == EventsData.EventChanceType.UseStateChance)
                    return false;

                if (Chance.Type == EventsData.EventChanceType.Random3)
                {
                    if (param1 > 2 || param1 < 0)
                        return false;
                }
                else
                {
                    if (param1 > 1 || param1 < 0)
                        return false;
                }
            }
            else // Effect
            {
                // %TARGET tags land here as well, so both kinds need param1 to index Outcomes and
                // param2 to index that outcome's Effects; %EFFECT1_0 passes only with at least two
                // outcomes and an effect in outcome 1.
                if (param1 >= Outcomes.Length || param1 < 0)
                    return false;
                // param1 has been range-checked just above, which keeps Outcomes[param1] in
                // bounds.
                if (param2 >= Outcomes[param1].Effects.Length || param2 < 0)
                    return false;
            }
        }

        return true;
    }

    public bool AreTooltipsValid()
    {
        // The inactive tooltip is only checked when the active one passes.
        return IsTooltipValid(ActiveTooltip) && IsTooltipValid(InactiveTooltip);
    }
}

// event-info
[Serializable]
public class EventInfo2
{
	public string ID;
	public string Description;
    public EventSubCategory.SubCategoryType SubCategory;

	public EventPrerequisite2[] Prerequisites;
    public EventMark[] Marks;
	public EventOption2[] Options;
    public bool OnlyInChains;

	public EventInfo2()
	{
		ID = String.Empty;
		Description = String.Empty;
        // The default is enum value 0, the first listed subcategory.
        SubCategory = (EventSubCategory.SubCategoryType)Enum.ToObject(typeof(EventSubCategory.SubCategoryType), 0);

		Prerequisites = new EventPrerequisite2[0];
        Marks = new EventMark[0];
		Options = new EventOption2[0];
        OnlyInChains = false;
	}

	public EventInfo2(string id, EventSubCategory.SubCategoryType subCat)
	{
		ID = id;
		Description = String.Empty;
        SubCategory = subCat;

		Prerequisites = new EventPrerequisite2[0];
        Marks = new EventMark[0];
		Options = new EventOption2[0];
        OnlyInChains = false;
	}

    /// <summary>
    /// Unlike the option version, marks of every actor type are kept; only those whose prerequisite
    /// index is out of range are dropped.
    /// </summary>
    public void ValidateMarks()
    {
        Marks = Marks.Where(m => m.PrerequisiteNum < Prerequisites.Length).ToArray();
    }

    #region Marks functions
    /// <summary>
    /// Returns the actor of the first mark on that prerequisite, or NoMark when none exists.
    /// </summary>
    public EventMark.ActorMarkType GetMark(int prereqIndex)
    {
        foreach (EventMark mark in Marks)
        {
            if (mark.PrerequisiteNum == prereqIndex)
                return mark.Actor;
        }
        return EventMark.ActorMarkType.NoMark;
    }

    /// <summary>
    /// Changes an existing mark for the prerequisite in place, otherwise appends one, so this
    /// method never creates a second mark for an index that already has one.
    /// </summary>
    public void SetMark(EventMark.ActorMarkType mark, int prereqIndex)
    {
        foreach (EventMark eMark in Marks)
        {
            if (eMark.PrerequisiteNum == prereqIndex)
            {
                eMark.Actor = mark;
                return;
            }
        }

        EventMark newMark = new EventMark();
        newMark.Actor = mark;
        newMark.PrerequisiteNum = prereqIndex;

        List<EventMark> newMarks = Marks.ToList();
        newMarks.Add(newMark);
        Marks = newMarks.ToArray();
    }

    /// <summary>
    /// Checks that every Actor1 or Actor2 reference in an option's chance or effects is backed by
    /// such a mark on the event, and each Option_Actor effect by an Option_Actor mark on that
    /// option.
    /// </summary>
    public bool AreMarksValid()
    {
        bool hasActor1 = Marks.Count(m => m.Actor == EventMark.ActorMarkType.Actor1) > 0;
        bool hasActor2 = Marks.Count(m => m.Actor == EventMark.ActorMarkType.Actor2) > 0;

        foreach (EventOption2 option in Options)
        {
            bool hasOptionActor = option.Marks.Count(m => m.Actor == EventMark.ActorMarkType.Option_Actor) > 0;

            // Chance types not listed, CharacterPresence included, leave the target at Ship, which
            // never fails the checks below.
            EventsData.EventTarget chanceTarget = EventsData.EventTarget.Ship;
            switch (option.Chance.Type)
            {
                case EventsData.EventChanceType.SkillBased:
                case EventsData.EventChanceType.LevelBased:
                    // sourceParams holds a target name as text, read from index 0 here and index 1
                    // for the Random-plus types; Enum.Parse throws if it is not an EventTarget
                    // member name.
                    chanceTarget = (EventsData.EventTarget)Enum.Parse(typeof(EventsData.EventTarget), option.Chance.sourceParams[0]);
                    break;
                case EventsData.EventChanceType.RandomPlusSkillBased:
                case EventsData.EventChanceType.RandomPlusLevelBased:
                    chanceTarget = (EventsData.EventTarget)Enum.Parse(typeof(EventsData.EventTarget), option.Chance.sourceParams[1]);
                    break;
                case EventsData.EventChanceType.CharacterPresence:
                    break;
            }
            if (chanceTarget == EventsData.EventTarget.Actor1 && !hasActor1)
                return false;
            if (chanceTarget == EventsData.EventTarget.Actor2 && !hasActor2)
                return false;

            foreach (EventOutcome outcome in option.Outcomes)
            {
                foreach (EventEffect2 effect in outcome.Effects)
                {
                    if (effect.Target == EventsData.EventTarget.Actor1 && !hasActor1)
                        return false;
                    if (effect.Target == EventsData.EventTarget.Actor2 && !hasActor2)
                        return false;
                    if (effect.Target == EventsData.EventTarget.Option_Actor && !hasOptionActor)
                        return false;
                }
            }
        }
        return true;
    }
    #endregion
}

#endregion

#region Events2DB Serialization data
[Serializable]
public class StoredEventInstance
{
    public EventsData.StoredEvent EventType;
    public int IDRef;
    public TimeStamp Time;

    /// <summary>
    /// DateTime's constructor throws for a month or day out of range, so Time must hold a real
    /// calendar date.
    /// </summary>
    public DateTime GetDateTime()
    {
        return new DateTime(Time.Year, Time.Month, Time.Day);
    }
}
[Serializable]
public class ActiveEvents2DB
{
	public List<ActiveEvent2> ActiveEvents;

    public bool IsEventHappened(string ID)
    {
        // A null list counts as no event having happened.
        return ActiveEvents != null && ActiveEvents.Count(e => e.EventID == ID) > 0;
    }

    /// <summary>
    /// Scans from the end so the last entry with the event's ID supplies the date; when the ID is
    /// absent, false is returned and activationDate keeps its incoming value. A null list is first
    /// replaced by an empty one.
    /// </summary>
    public bool GetEventActivationTime(EventInfo2 ev, ref DateTime activationDate)
    {
        if (ActiveEvents == null)
            ActiveEvents = new List<ActiveEvent2>();
        for (int i=ActiveEvents.Count-1; i>=0; i--)
        {
			if(ActiveEvents[i].EventID == ev.ID)
			{
                activationDate = ActiveEvents[i].GetDateTime();
				return true;
			}
        }

        return false;
    }
}

[Serializable]
public class StoredEventsDB
{
    public List<StoredEventInstance> EventsHappened;
}
#endregion

#region Localization Strings Serialization data
[Serializable]
public class EffectString
{
    public enum SpecialCaseType
    {
        Default,
        AllCharacters,
        AllCrew,
        Random1,
        Random1Except,
        RandomMultiple,
        RandomMultipleExcept,
        Special,
        Stop
    }

    /// <summary>
    /// Text is looked up by effect type together with the special case.
    /// </summary>
    public EventsData.EventEffectType Effect;
    public SpecialCaseType SpecialCase;
    public string Text;
}
[Serializable]
public class TargetString
{
    public EventsData.EventTarget Target;
    public string Text;
}
#endregion
