using System;

// One piece (a migration route modifier) of the route between a feeding and a mating area,
// RouteOrder giving its place along the route. Stored in ModifierDB.WhaleRoutes.
[Serializable]
public class WhaleRouteInfo
{
	public enum RoutePieceSize
	{
		Small = 0,
		Medium,
		Big
	}

	public int IDModifier;
	public int IDFeedingModifier;
	public int IDMatingModifier;
	public int RouteOrder;
	public RoutePieceSize Size;
	public int ZRotation;
}
