using System;
using UnityEngine;

/// <summary>
/// A wind area: its ID, whether a prevailing wind blows there and from where, and the map tiles
/// it covers.
/// </summary>
[System.Serializable]
public class WindSpec
{
	[System.Serializable]
	public class Tile
	{
		public int X;
		public int Y;
	}

	public int ID;
	public WindsManager.PrevailingWindType Prevailing;
	public WindsManager.Direction Direction;
	public Tile[] AffectedTiles;
}
