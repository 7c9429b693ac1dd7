using System;
using System.Collections.Generic;
using UnityEngine;

// The cargo of a delivery quest: Amount barrels to bring to Destination. Quest.IDRef refers to
// its ID. Redeemed is set once the barrels have left the ship. Stored in QuestsDB.Deliveries.
[Serializable]
public class Delivery
{
	public int ID;
	public int Amount;
	public CityDB.CityID Destination;
	public bool Redeemed;

	// The route drawn on the map, kept as two float lists so that it is written with the save
	// data; empty until the route is planned.
	public List<float> RouteX = new List<float>();
	public List<float> RouteY = new List<float>();

	public List<Vector2> Route {
		get {
			var route = new List<Vector2>(RouteX.Count);
			for (int i = 0; i < RouteX.Count && i < RouteY.Count; i++)
				route.Add(new Vector2(RouteX[i], RouteY[i]));
			return route;
		}
		set {
			RouteX = new List<float>();
			RouteY = new List<float>();
			if (value == null)
				return;
			foreach (Vector2 p in value)
			{
				RouteX.Add(p.x);
				RouteY.Add(p.y);
			}
		}
	}
}
