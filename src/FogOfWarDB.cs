using System;
using System.Collections.Generic;

// What the ship has explored of the map: the fog mask (one alpha byte per mask pixel) and the
// explored and sailed tiles. Stored in GameDB.FogOfWar.
[Serializable]
public class FogOfWarDB
{
	public byte[] ExploredMask;
	public List<MapTileDB> ExploredTiles = new List<MapTileDB>();
	public List<MapTileDB> SailingTiles = new List<MapTileDB>();
}
