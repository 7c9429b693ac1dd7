using System;
using UnityEngine;

/// <summary>
/// The sea areas of the map with their calendar names and whale name prefixes.
/// </summary>
[System.Serializable]
public class SeaAreasDB
{
	public enum SeaAreaType
	{
		NorthAtlanticOcean = 0,
		SouthAtlanticOcean,
		CaribbeanSea,
		NorthPacificOcean,
		SouthPacificOcean,
		IndianOcean,
		SouthernOcean,
		TasmanSea,
		BeringSea,
		ChukchiSea,
		ArcticOcean
	}

	public SeaArea[] SeaAreas;
}
