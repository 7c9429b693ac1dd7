using System;
using UnityEngine;

/// <summary>
/// A historical story of one issue (month and year) at one position on the page.
/// </summary>
[System.Serializable]
public class HistoricalNews
{
	public int ID;
	public NewsDB.NewsCategory Category;
	public int Month;
	public int Year;
	public string Title;
	public int PositionIndex;
}
