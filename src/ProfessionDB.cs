/*
 * Serializable row linking a tavern level and profession to crew bounds.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ProfessionDB
{
	public int TavernLevel;

	public CrewClassDB.ClassType Profession;
	public int MinCrew;
	public int MaxCrew;
	public int MaxLevel;
}
