using System;
using UnityEngine;

// An event category (EventsData.Categories): the sub-categories point at it, and Events2Manager
// rolls over the categories of the triggerable events by BaseChance (out of 100), unless the
// category's SpecialCase says otherwise: OverwritableChance takes the chance from the encounter
// modifiers under the ship, HighPriority fires before any roll.
[Serializable]
public class EventCategory
{
	public enum CategoryType
	{
		Quest,
		Encounter,
		Sea,
		Ship,
		Supplies,
		Crew,
		Random,
		Out
	}

	public enum SpecialCaseType
	{
		Default,
		OverwritableChance,
		HighPriority
	}

	public CategoryType Type;
	public SpecialCaseType SpecialCase;
	public int BaseChance;
	public Sprite Image;
}
