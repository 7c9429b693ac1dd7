using System;

// A crew member (CrewIndex = member ID, -1 for the captain) placed in a slot of a ship room.
// Stored in ShipDB.Assignments.
[Serializable]
public class CrewRoomAssignment
{
	public ShipsDB.ShipCompartmentType Compartment;
	public int CrewIndex;
	public int Slot;
}
