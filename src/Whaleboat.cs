using System;

// One whaleboat of the player's ship and its hull points. Stored in ShipDB.Whaleboats.
[Serializable]
public class Whaleboat
{
	public int ID;
	public int HP;
}
