using System;

// A crew member (CrewIndex = member ID, -1 for the captain) seated in a slot of a whaleboat.
// Stored in ShipDB.WhaleboatsAssignments.
[Serializable]
public class CrewWhaleboatAssignment
{
	public int CrewIndex;
	public int WhaleboatID;
	public int Slot;
}
