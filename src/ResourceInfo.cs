using System;
using UnityEngine;

/// <summary>
/// A ship resource sold by merchants: its buy price at each merchant level and its description.
/// </summary>
[System.Serializable]
public class ResourceInfo
{
	public ShipDB.ResourceType ResourceType;
	public int[] BuyPrices;
	public string Description;
}
