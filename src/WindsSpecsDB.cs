using System;
using UnityEngine;

/// <summary>
/// The winds of the map: each wind area's spec, the sailing speed bonuses by intensity and
/// heading, and the daily chances that a wind turns or changes strength.
/// </summary>
[System.Serializable]
public class WindsSpecsDB
{
	public WindSpec[] Specs;
	public WindSpeedBonus[] SpeedBonuses;
	public int DirectionChangeDailyChance;
	public int IntensityChangeDailyChanceDefault;
	public int IntensityChangeBackDailyChance;
}
