using System;
using UnityEngine;

/// <summary>
/// The sailing speed bonus, in percent, for a wind intensity and the ship's heading to it.
/// </summary>
[System.Serializable]
public class WindSpeedBonus
{
	public WindsManager.Intensity Intensity;
	public WindsManager.SailingStatus Status;
	public int SpeedBonus;
}
