using System;
using UnityEngine;

// A map grid cell by its column X and row Y, as saved in the game state
[Serializable]
public class MapTileDB
{
	public int X;
	public int Y;

	public MapTileDB() {}

	public MapTileDB(int x, int y)
	{
		X = x;
		Y = y;
	}

	// True when the other tile is closer than distance (in tiles, straight line)
	public bool IsLessDistantThan(MapTileDB other, float distance)
	{
		float dx = other.X - X;
		float dy = other.Y - Y;
		return Mathf.Sqrt(dx * dx + dy * dy) < distance;
	}
}
