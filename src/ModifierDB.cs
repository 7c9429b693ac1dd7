using System;
using System.Collections.Generic;

// All the sea map modifiers of one game and the records tied to them (which whale lives in
// which area, migration routes, legendary creatures, pirates, shipwrecks). Stored in GameDB.Modifiers.
[Serializable]
public class ModifierDB
{
	public List<Modifier> Modifiers = new List<Modifier>();
	public List<WhaleTypeInArea> WhalesInAreas = new List<WhaleTypeInArea>();
	public List<WhaleRouteInfo> WhaleRoutes = new List<WhaleRouteInfo>();
	public List<NonWhalingArea> NonWhalingAreas = new List<NonWhalingArea>();
	public LegendaryCreaturesDB LegendaryCreature = new LegendaryCreaturesDB();
	public PiratesOnModifiersDB Pirates = new PiratesOnModifiersDB();
	public ShipwrecksDB Shipwrecks = new ShipwrecksDB();

	// Null when no modifier has that ID
	public Modifier GetModifierFromID(int ID)
	{
		for (int i = 0; i < Modifiers.Count; i++)
			if (Modifiers[i].ID == ID)
				return Modifiers[i];
		return null;
	}

	// Whale kind living in a feeding or mating area modifier; an area with no record of its own
	// (one spawned at the ship by the cheats panel) holds the first kind
	public EnemiesDB.EnemyCategory GetWhaleTypeInModifier(int IDModifier)
	{
		for (int i = 0; i < WhalesInAreas.Count; i++)
			if (WhalesInAreas[i].IDModifier == IDModifier)
				return WhalesInAreas[i].WhaleType;
		return default(EnemiesDB.EnemyCategory);
	}

	// Whale kind travelling on a migration route piece: the one of the route's feeding area
	public EnemiesDB.EnemyCategory GetWhaleTypeInMigrationRoute(int IDModifier)
	{
		for (int i = 0; i < WhaleRoutes.Count; i++)
			if (WhaleRoutes[i].IDModifier == IDModifier)
				return GetWhaleTypeInModifier(WhaleRoutes[i].IDFeedingModifier);
		throw new InvalidOperationException("No whale route for modifier " + IDModifier);
	}

	// The mating area linked to a feeding area by a route, or the other way round; -1 if none
	public int GetWhaleModifierOfOppositeArea(int IDModifier)
	{
		for (int i = 0; i < WhaleRoutes.Count; i++)
		{
			if (WhaleRoutes[i].IDFeedingModifier == IDModifier)
				return WhaleRoutes[i].IDMatingModifier;
			if (WhaleRoutes[i].IDMatingModifier == IDModifier)
				return WhaleRoutes[i].IDFeedingModifier;
		}
		return -1;
	}
}

// Legendary creatures on the map and the names and sea areas already used for them
[Serializable]
public class LegendaryCreaturesDB
{
	public List<CreatureOnModifier> Creatures = new List<CreatureOnModifier>();
	public List<int> UsedNames = new List<int>();
	public List<SeaAreasDB.SeaAreaType> UsedSeaAreas = new List<SeaAreasDB.SeaAreaType>();
}

// Pirates tied to map modifiers and the name parts already used (NameDB IDs)
[Serializable]
public class PiratesOnModifiersDB
{
	public List<PirateOnModifier> Pirates = new List<PirateOnModifier>();
	public List<int> UsedPrefixes = new List<int>();
	public List<int> UsedPostfixes = new List<int>();
}

// Shipwrecks on the map and the ship names already used (NameDB IDs)
[Serializable]
public class ShipwrecksDB
{
	public List<ShipwreckOnModifier> Shipwrecks = new List<ShipwreckOnModifier>();
	public List<int> UsedNames = new List<int>();
}
