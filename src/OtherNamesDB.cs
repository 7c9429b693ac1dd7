using System;
using UnityEngine;

/// <summary>
/// Names that are not crew names: pirate first and second parts, and shipwreck names.
/// </summary>
[System.Serializable]
public class OtherNamesDB
{
	public NameDB[] PiratePrefixes;
	public NameDB[] PiratePostfixes;
	public NameDB[] ShipwreckNames;
}
