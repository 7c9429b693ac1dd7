using System;
using UnityEngine;

/// <summary>
/// The pirates at sea: speed, ranges, cannon, when they give up or are destroyed, the events a
/// collision fires, their languages and how often they appear.
/// </summary>
[System.Serializable]
public class PiratesSpecsDB
{
	public int Speed;
	public float MaxDistanceFromArea;
	public float ViewRange;
	public float CannonRange;
	public float CollisionRange;
	public float Thickness;
	public int HitChance;
	public int CannonDamage;
	public int ShipHPStopAttackThreshold;
	public int HitsStopChasingThreshold;
	public int HitsDestroyThreshold;
	public string[] CollisionEvents;
	public int UpdateFrequency;
	public LanguageDB.LanguageType[] Languages;
	public int BaseMonthlyApperanceChance;
	public int BonusOtherPiratesMonthlyAppearanceChance;
	public int MonthlyCaptureChance;
	public int PassiveDays;
}
