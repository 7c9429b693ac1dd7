/*
 * Records which crew member each tavern GUI component shows, grouped as available, fired and hired
 * crew, and can look up an entry by its component.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CrewUIData
{
	public int CrewMember;
	public TaggedGUIComponent GUIComp;

	public CrewUIData(TaggedGUIComponent comp, int n)
	{
		GUIComp = comp;
		CrewMember = n;
	}

	/// <summary>
	/// Copies the index and the component reference, so both entries point at the same component.
	/// </summary>
	public CrewUIData(CrewUIData other)
	{
		CrewMember = other.CrewMember;
		GUIComp = other.GUIComp;
	}
}

[Serializable]
public class UIData
{
	public List<CrewUIData> AvailableCrew;
	public List<CrewUIData> FiredCrew;
	public List<CrewUIData> HiredCrew;

	public UIData()
	{
		AvailableCrew = new List<CrewUIData>();
		HiredCrew = new List<CrewUIData>();
		FiredCrew = new List<CrewUIData>();
	}

	/// <summary>
	/// Builds new lists of new entries, so later edits to one UIData's lists or CrewMember values
	/// do not reach the other.
	/// </summary>
	public void CopyFrom(UIData other)
	{
		AvailableCrew = new List<CrewUIData>();
		HiredCrew = new List<CrewUIData>();
		FiredCrew = new List<CrewUIData>();

		foreach (var crew in other.AvailableCrew)
		{
			AvailableCrew.Add(new CrewUIData(crew));
		}

		foreach (var crew in other.HiredCrew)
		{
			HiredCrew.Add(new CrewUIData(crew));
		}

		foreach (var crew in other.FiredCrew)
		{
			FiredCrew.Add(new CrewUIData(crew));
		}
	}

	/// <summary>
	/// Searches the available list first, then fired, then hired, and returns the first match, or
	/// null when there is none.
	/// </summary>
	public CrewUIData GetCrewUIDataFromGUIComponent(TaggedGUIComponent comp)
	{
		foreach (var available in AvailableCrew)
		{
			if (comp == available.GUIComp)
			{
				return available;
			}
		}

		foreach (var fired in FiredCrew)
		{
			if (comp == fired.GUIComp)
			{
				return fired;
			}
		}

		foreach (var hired in HiredCrew)
		{
			if (comp == hired.GUIComp)
			{
				return hired;
			}
		}

		return null;
	}
}
