using System;
using UnityEngine;

/// <summary>
/// The radius the ship sees through the fog and the crow's nest bonuses to it.
/// </summary>
[System.Serializable]
public class FogOfWarSettingsDB
{
	public float BaseRadius;
	public float SailingCrowsNestBonus;
	public float CrowsNestLevelBonus;
}
