using System;
using UnityEngine;

/// <summary>
/// The delivery quests' amounts, money rewards, XP factor and city distance factors.
/// </summary>
[System.Serializable]
public class DeliveriesQuestsParams
{
	public int[] PossibleResourceAmounts;
	public int[] MoneyRewards;
	public int ExperienceRewardFactor;
	public CitiesDistanceFactor[] CityDistanceFactors;
}
