using System;
using System.Collections.Generic;
using UnityEngine;

// A wrecked ship on the map and the city it was sailing to; IDModifier is its map modifier
// (-1 until placed). Stored in ModifierDB.Shipwrecks.Shipwrecks.
[Serializable]
public class ShipwreckOnModifier
{
	public int ID;
	public string Name;
	public CityDB.CityID Destination;
	public int IDModifier = -1;

	// The wrecked ship's route, kept as two float lists so that it is written with the save data
	public List<float> PathX = new List<float>();
	public List<float> PathY = new List<float>();

	public List<Vector2> Path {
		get {
			var path = new List<Vector2>(PathX.Count);
			for (int i = 0; i < PathX.Count && i < PathY.Count; i++)
				path.Add(new Vector2(PathX[i], PathY[i]));
			return path;
		}
		set {
			PathX = new List<float>();
			PathY = new List<float>();
			if (value == null)
				return;
			foreach (Vector2 p in value)
			{
				PathX.Add(p.x);
				PathY.Add(p.y);
			}
		}
	}
}
