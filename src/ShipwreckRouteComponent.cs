using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A route drawn on the sea map for a quest (a shipwreck's, a delivery's or the main quest's),
/// claimed by the quest whose ID is OwnerID. The map holds a few of these; a free one has
/// OwnerID -1.
/// </summary>
public class ShipwreckRouteComponent : MonoBehaviour
{
	public enum NonShipRouteType
	{
		Shipwreck,
		Delivery,
		MainQuest
	}

	[NonSerialized]
	public int OwnerID = -1;
	[NonSerialized]
	public NonShipRouteType RouteType;
	[NonSerialized]
	public List<Vector2> Route = new List<Vector2>();

	private Sprite routeSprite;
	private Sprite routeHighlightSprite;

	public bool IsAvailable()
	{
		return OwnerID == -1;
	}

	public void SetBaseRouteSprites(Sprite route, Sprite highlight)
	{
		routeSprite = route;
		routeHighlightSprite = highlight;
	}

	public void SetRoute(List<Vector2> path, int ownerID, NonShipRouteType type)
	{
		Route = new List<Vector2>(path);
		OwnerID = ownerID;
		RouteType = type;
	}

	/// <summary>
	/// Clears the route and frees this component for another quest.
	/// </summary>
	public void ResetRoute()
	{
		Route.Clear();
		OwnerID = -1;
	}
}
