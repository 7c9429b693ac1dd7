/*
 * Holds the event database as serialized arrays: parameter specs for prerequisites, effects and
 * chances, categories, sub-categories, events and display strings, plus the enums their entries
 * are keyed by. Lookups scan an array and return the first match or null. Init parses each spec's
 * parameters first, then each event's prerequisites, option chances, outcome effects and option
 * prerequisites against the spec of the same type; Awake calls it. The create and delete methods
 * replace the Events array instead of editing it in place, and GetNewEventID picks IDs no other
 * event holds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EventsData : MonoBehaviour 
{
	public EventPrerequisiteSpec2[] PrerequisiteSpecs;
	public EventEffectSpec2[] EffectSpecs;
	public EventChanceSpec[] ChanceSpecs;
	
	public EventCategory[] Categories;
	public EventSubCategory[] SubCategories;
	
	public EventInfo2[] Events;
	
	public EffectString[] Popup2EffectStrings;
	public EffectString[] TooltipEffectStrings;
	public TargetString[] TooltipTargetStrings;
	
	public enum ClassType
	{
		Harpooner,
		Sailor,
		Scientist,
		Craftsman,
		CabinBoy,
		Captain
	}
	
	/// <summary>
	/// Unity stores enum fields by integer value, so inserting or reordering members changes what
	/// saved data means; EventsDataDescriptor parses these names case-insensitively from its
	/// tables.
	/// </summary>
	public enum EventEffectType
	{
		Morale,
		HP,
		Trait,
		State,
		Prestige,
		Death,
		Money,
		ShipHP,
		Resource,
		RandomResources,
		ResourceInterval,
		RandomResourcesInterval,
		Combat,
		GameOver,
		CombatSpecial,
		FireEvent,
		ChangeQuestStatus,
		ChangeQuestStep,
		ChangeAnotherQuestStatus,
		ChangeAnotherQuestStep,
		HireCharacter,
		CombatQuest,
		AutoCombat,
		PirateBecomePassive,
		XP,
		SetVipStatus,
		CreateTrivialQuest,
		ChangeWindStrength
	};

	public enum EventPrerequisiteType
	{
		Class,
		WorkingSkillValue,
		Skill,
		HPRatio,
		HP,
		Trait,
		State,
		Morale,
		Prestige,
		Money,
		CrewMorale,
		CrewSize,
		ShipHPRatio,
		ShipHP,
		Whaleboats,
		Resource,
		RandomResources,
		ShipUpgrade,
		ShipInModifier,
		GameplayHappened,
		EventHappened,
		CharacterPosition,
		ShipOnQuest,
		QuestInStatus,
		QuestOnStep,
		Level,
		UniqueCharacter,
		CrewMaxed,
		Nationality,
		VipStatus,
		WindStrength,
		WindDirection,
		Date
	}
	
	public enum EventChanceType
	{
		NoChance,
		Random2,
		Random3,
		SkillBased,
		LevelBased,
		RandomPlusSkillBased,
		RandomPlusLevelBased,
		RandomPlusUpgradeBased,
		UseStateChance,
		CharacterPresence
	}

	/// <summary>
	/// The targets an option's EventPrerequisiteTarget can name; effects use the wider EventTarget
	/// instead.
	/// </summary>
	public enum EventOptionTarget
	{
		AllCharacters,
		AllCrew,
		Actor1,
		Actor2,
		Captain
	}
	
	public enum EventTarget
	{
		Actor1,
		Actor2,
		Option_Actor,
		Captain,
		RandomCrew,
		RandomCharacter,
		AllCrew,
		AllCharacters,
		HighestValue,
		Ship
	}
	
	public enum RandomChoice
	{
		All,
		Random1,
		RandomMultiple,
		Random1Except,
		RandomMultipleExcept
	}
	
	public enum RelationalOperator
	{
		EqualTo,
		NotEqualTo,
		GreaterThan,
		LessThan
	}
	
	public enum StoredEvent
	{
		WhaleKilled,
		CharacterDead
	}
	
	public StoredEventsDB GameplayEventsHappened;
	
	/// <summary>
	/// The three actor marks map one to one; any other mark type falls back to AllCrew.
	/// </summary>
	public static EventTarget EventMarkToEventTarget(EventMark.ActorMarkType markType)
	{
		switch (markType)
		{
			case EventMark.ActorMarkType.Actor1:
				return EventsData.EventTarget.Actor1;			
			case EventMark.ActorMarkType.Actor2:
				return EventsData.EventTarget.Actor2;
			case EventMark.ActorMarkType.Option_Actor:
				return EventsData.EventTarget.Option_Actor;
		}
		return EventsData.EventTarget.AllCrew;
	}
	
	// DB Query methods
	
	public EventPrerequisiteSpec2 GetPrerequisiteSpec(EventPrerequisiteType Type)
	{
		// Returns the first spec of that type, or null when none matches; Init passes that result
		// straight on to ParseParams.
		foreach (var spec in PrerequisiteSpecs)
		{
			if (spec.Type == Type)
				return spec;
		}
		return null;
	}
	
	public EventChanceSpec GetChanceSpec(EventChanceType Type)
	{
		foreach (var spec in ChanceSpecs)
		{
			if (spec.Type == Type)
				return spec;
		}
		return null;
	}
	
	public EventEffectSpec2 GetEffectSpec(EventEffectType Type)
	{
		foreach (var spec in EffectSpecs)
		{
			if (spec.Type == Type)
				return spec;
		}
		return null;
	}
	
	public EventCategory GetEventCategory(EventCategory.CategoryType type)
	{
		foreach (EventCategory category in Categories)
		{
			if (category.Type == type)
			{
				return category;	
			}
		}
		return null;
	}

	public EventSubCategory GetEventSubCategory(EventSubCategory.SubCategoryType type)
	{
		foreach (EventSubCategory subCategory in SubCategories)
		{
			if (subCategory.Type == type)
			{
				return subCategory;	
			}
		}
		return null;
	}
	
	/// <summary>
	/// Two scans; null when either the sub-category or its parent category is missing.
	/// </summary>
	public EventCategory GetEventCategoryBySubCategory(EventSubCategory.SubCategoryType type)
	{
		EventSubCategory subCategory = GetEventSubCategory(type);
		if (subCategory != null)
		{
			return GetEventCategory(subCategory.Category);
		}
		return null;
	}
	
	/// <summary>
	/// IDs match by string equality; with duplicate IDs the earlier event wins.
	/// </summary>
	public EventInfo2 GetEvent(string eventID)
	{
		foreach (var eventEntry in Events)
		{
			if (eventEntry.ID == eventID)
				return eventEntry;
		}
		return null;
	}
	
	// DB Extension methods
	
	public string GetNewEventID(EventSubCategory.SubCategoryType subCategory, EventInfo2 eventToExclude = null)
	{
		// Counts up from 1 and returns the first generated ID no event other than eventToExclude
		// holds; e.g. if counters 1 and 2 give taken IDs, counter 3's ID is returned. Excluding an
		// event lets it keep its own current ID.
		int idInt = 1;
		string newID = string.Empty;
		do
		{
			newID = Utils.CreateEventID(subCategory, idInt++);
		} while (Events.Count(e => (e.ID == newID  && e != eventToExclude)) > 0);
		return newID;
	}
	
	public EventInfo2 CreateEvent(EventSubCategory.SubCategoryType subCategory)
	{
		EventInfo2 newEvent = new EventInfo2(GetNewEventID(subCategory), subCategory);		
		// Arrays have fixed length, so the event is appended by copying into a list and assigning
		// a new array; holders of the old array do not see it.
		List<EventInfo2> eventList = Events.ToList();
		eventList.Add(newEvent);
		Events = eventList.ToArray();
		return newEvent;
	}
	
	public EventInfo2 CreateEvent(EventInfo2 otherEvent)
	{
		// The copy keeps the source's ID, so a fresh one from the same sub-category replaces it;
		// the source event is not changed.
		EventInfo2 newEvent = Utils.DeepCopy(otherEvent);
		newEvent.ID = GetNewEventID(otherEvent.SubCategory);
		List<EventInfo2> eventList = Events.ToList();
		eventList.Add(newEvent);
		Events = eventList.ToArray();
		return newEvent;	
	}
	
	public void DeleteEvent(string ID)
	{
		// Removes every event with that ID; an unknown ID leaves the contents as they were.
		Events = Events.Where(e => e.ID != ID).ToArray();
	}
	
	[ContextMenu("Initialize database")]
	public void Init()
	{
		// Spec params
		foreach (var spec in PrerequisiteSpecs)
		{
			// Specs are parsed before any event item, since each item parses against its spec.
			spec.ParseParams();
		}
		
		foreach (var spec in EffectSpecs)
		{
			spec.ParseParams();
		}

		foreach (var spec in ChanceSpecs)
		{
			spec.ParseParams();
		}
		
		foreach (var evnt in Events)
		{
			// Var params
			foreach (var prerequisite in evnt.Prerequisites)
			{
				// Only event-level prerequisites here; the event's marks are not parsed.
				prerequisite.ParseParams(GetPrerequisiteSpec(prerequisite.Type));
			}
			
			foreach (var option in evnt.Options)
			{
				option.Chance.ParseParams(GetChanceSpec(option.Chance.Type));
				
				foreach (var outcome in option.Outcomes)
				{
					foreach (var effect in outcome.Effects)
					{
						effect.ParseParams(GetEffectSpec(effect.Type));
					}
				}
				
				foreach (var prerequisite in option.Prerequisites)
				{
					prerequisite.ParseParams(GetPrerequisiteSpec(prerequisite.Type));
				}
			}
		}
	}
	
	#region editor-only
	/// <summary>
	/// Editor context-menu action rewriting every event's ID through Utils.FixEventID.
	/// </summary>
	[ContextMenu("Fix Event IDs")]
	private void FixEventIDs()
	{
		foreach (var evnt in Events)
		{
			evnt.ID = Utils.FixEventID(evnt);
		}
	}
	#endregion
		
	void Awake()
	{
		// Parses at load so events read after Awake carry parsed parameters.
		Init();
	}
}
