using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works out on a background thread which loaded events can fire now. EventChoice hands over the
/// event data and the prerequisite checker, then starts the job, but only when the previous run has
/// finished. Choice then rebuilds three result lists that callers read once the job is done.
/// </summary>
public class EventsChoiceMT : MultithreadedJob
{
	private EventsData Manager;

	private EventsPrerequisitesHandler PrerequisitesHandler;

	public List<EventInfo2> triggerableEvents;

	public List<EventInfo2> triggerableHighPriorityEvents;

	public List<EventCategory> triggerableCategories;

	protected override void ThreadFunction()
	{
		Choice();
	}

	private void Choice()
	{
		// New lists are made on each run, so results never carry over from a previous job.
		triggerableEvents = new List<EventInfo2>();
		triggerableHighPriorityEvents = new List<EventInfo2>();
		triggerableCategories = new List<EventCategory>();
		foreach (EventInfo2 item in Manager.Events)
		{
			try
			{
				if (Singleton<DBUtils>.Instance.IsEventSleeping(item) || item.OnlyInChains || !PrerequisitesHandler.AreEventPrerequisitesSatisfied(item.Prerequisites, item.Marks))
				{
					continue;
				}
				EventCategory eventCategoryBySubCategory = Manager.GetEventCategoryBySubCategory(item.SubCategory);
				// Overwritable-chance categories are skipped when their stored chance is zero.
				if (eventCategoryBySubCategory.SpecialCase != EventCategory.SpecialCaseType.OverwritableChance || Singleton<DBUtils>.Instance.GetSpecialCaseEventChance(item.SubCategory) != 0)
				{
					if (eventCategoryBySubCategory.SpecialCase == EventCategory.SpecialCaseType.HighPriority)
					{
						triggerableHighPriorityEvents.Add(item);
						// High-priority events never add their category to triggerableCategories.
						continue;
					}
					triggerableEvents.Add(item);
					if (!triggerableCategories.Contains(eventCategoryBySubCategory))
					{
						triggerableCategories.Add(eventCategoryBySubCategory);
					}
				}
			}
			catch (Exception ex)
			{
				// An event that throws is logged and skipped, and the remaining events are still
				// checked.
				Debug.LogError("Error checking prerequisites of event " + item.ID + ": " + ex.GetType().ToString() + " " + ex.Message + " " + ex.StackTrace);
			}
		}
	}

	public bool EventChoice(EventsData man, EventsPrerequisitesHandler prereqHandler)
	{
		if (IsDone)
		{
			Manager = man;
			PrerequisitesHandler = prereqHandler;
			StartJob();
			return true;
		}
		return false;
	}
}
