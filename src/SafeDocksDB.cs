using System;
using UnityEngine;

/// <summary>
/// The safe docks: how near the ship must be, the wood one costs, their names and the slots on
/// the map where they can be built.
/// </summary>
[System.Serializable]
public class SafeDocksDB
{
	public float ShipDistanceThreshold;
	public int SafeDockWoodCost;
	public string[] Names;
	public SafeDockSlot[] Slots;
}
