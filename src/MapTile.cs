/*
 * Holds a map tile's grid coordinates and walkability type, and converts them to a coordinate-only
 * MapTileDB.
 */
using UnityEngine;

public class MapTile: MonoBehaviour
{
	public enum TileType {
		Walkable = 0,
		Hybrid,
		NonWalkable,
		
		TileType_Count
	};
	
	/// <summary>
	/// int.MaxValue and TileType_Count mark coordinates and type that were never set;
	/// TileType_Count is not a real tile type.
	/// </summary>
	public int x = int.MaxValue;
	public int y = int.MaxValue;
	public TileType type = TileType.TileType_Count;
	
	public MapTileDB ToMapTileDB()
	{
		return new MapTileDB(x, y);
	}
	
	public bool IsWalkable()
	{
		// Hybrid tiles count as walkable too.
		return type == TileType.Walkable || type == TileType.Hybrid;
	}

	public bool IsHybrid()
	{
		return type == TileType.Hybrid;
	}

	public void GetCoords(out int x, out int y)
	{
		x = this.x;
		y = this.y;
	}
}
