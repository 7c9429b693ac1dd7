/*
 * Serializable calendar settings: start date, day and month names, day length.
 */
using UnityEngine;

[System.Serializable]
public class CalendarInfoDB 
{
	public int StartDay;
	public int StartMonth;
	public int StartYear;

	public string [] DaySuffixes;
	public string [] MonthNames;

	public int GameSecondsPerDay;

}
