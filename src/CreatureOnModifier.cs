using System;

// A legendary creature roaming a sea area; IDModifier is its map modifier (-1 until placed).
// Stored in ModifierDB.LegendaryCreature.Creatures.
[Serializable]
public class CreatureOnModifier
{
	public int ID;
	public string Name;
	public EnemiesDB.EnemyCategory CreatureType;
	public SeaAreasDB.SeaAreaType SeaArea;
	public MapTileDB Cell;
	public int IDModifier = -1;
}
