using System;
using UnityEngine;

/// <summary>
/// A sea area: the name the calendar shows, the prefixes of its whales' names, and whether a
/// legendary creature may appear in it.
/// </summary>
[System.Serializable]
public class SeaArea
{
	public SeaAreasDB.SeaAreaType Area;
	public string CalendarName;
	public string[] WhaleNamePrefixes;
	public bool AvailableForLegendaryCreature;
}
