/*
 * Serializable holder for the factor that converts miles to units.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ConfigDB 
{
	public float MilesToUnits;
}
