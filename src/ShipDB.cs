using System;
using System.Collections.Generic;
using UnityEngine;

// The player's ship as it is during a game: type, quality, hull, cargo, upgrades, researches,
// room and whaleboat assignments. Stored in GameDB.Ship; static ship data is in ShipsDB.
[Serializable]
public class ShipDB
{
	// Cargo kinds, one barrel per unit. The value is used as an index (ApplyResourceChanges).
	public enum ResourceType
	{
		Water = 0,
		Food,
		Grog,
		Wood,
		Blubber,
		Oil,
		Delivery
	}

	public string Name;
	public ShipsDB.ShipType Ship;
	public ShipsDB.ShipQualityType ShipQuality;
	public float Health;
	public TimeStamp LastDateHit = new TimeStamp();

	// Map position, kept as two floats so that it is written with the save data
	public float MapPositionX;
	public float MapPositionY;
	public Vector2 MapPosition {
		get { return new Vector2(MapPositionX, MapPositionY); }
		set { MapPositionX = value.x; MapPositionY = value.y; }
	}

	// Cargo
	public float Water;
	public float Food;
	public float Grog;
	public float Wood;
	public float Blubber;
	public float Oil;
	public float Delivery;

	public bool WaterRationed;
	public bool FoodRationed;
	public bool GrogRationed;

	// One level per ShipsDB.ShipUpgradeType, indexed by its value
	public int[] UpgradeLevels = new int[0];
	public List<ResearchingUpgrade> CurrentResearches = new List<ResearchingUpgrade>();

	public List<CrewRoomAssignment> Assignments = new List<CrewRoomAssignment>();
	public List<Whaleboat> Whaleboats = new List<Whaleboat>();
	public List<CrewWhaleboatAssignment> WhaleboatsAssignments = new List<CrewWhaleboatAssignment>();

	public ShipDB DeepCopy()
	{
		return Utils.DeepCopy<ShipDB>(this);
	}

	// Resources that are used up day by day at sea
	public static bool IsVitalResource(ResourceType resource)
	{
		return resource == ResourceType.Water || resource == ResourceType.Food ||
			resource == ResourceType.Grog || resource == ResourceType.Wood;
	}

	public float GetResource(ResourceType resource)
	{
		switch (resource)
		{
			case ResourceType.Water: return Water;
			case ResourceType.Food: return Food;
			case ResourceType.Grog: return Grog;
			case ResourceType.Wood: return Wood;
			case ResourceType.Blubber: return Blubber;
			case ResourceType.Oil: return Oil;
			case ResourceType.Delivery: return Delivery;
		}
		return 0;
	}

	public void SetResource(ResourceType resource, float value)
	{
		switch (resource)
		{
			case ResourceType.Water: Water = value; break;
			case ResourceType.Food: Food = value; break;
			case ResourceType.Grog: Grog = value; break;
			case ResourceType.Wood: Wood = value; break;
			case ResourceType.Blubber: Blubber = value; break;
			case ResourceType.Oil: Oil = value; break;
			case ResourceType.Delivery: Delivery = value; break;
		}
	}

	// Adds change to the resource, never going below zero. Returns the change really applied.
	public float ApplyResourceChange(ResourceType resource, float change)
	{
		float current = GetResource(resource);
		float next = Mathf.Max(0f, current + change);
		SetResource(resource, next);
		return next - current;
	}

	// changes[i] is the change of the resource whose value is i
	public void ApplyResourceChanges(int[] changes)
	{
		if (changes == null)
			return;
		for (int i = 0; i < changes.Length; i++)
		{
			if (changes[i] != 0 && Enum.IsDefined(typeof(ResourceType), i))
				ApplyResourceChange((ResourceType)i, changes[i]);
		}
	}

	// Barrels taken by one resource: a started barrel counts as a whole one
	public int GetBarrelsUsed(ResourceType resource)
	{
		return Mathf.CeilToInt(Mathf.Max(0f, GetResource(resource)));
	}

	// Barrels taken by all the cargo
	public int GetResourceBarrels()
	{
		int barrels = 0;
		foreach (ResourceType resource in Enum.GetValues(typeof(ResourceType)))
			barrels += GetBarrelsUsed(resource);
		return barrels;
	}

	public bool IsResourceRationed(ResourceType resource)
	{
		switch (resource)
		{
			case ResourceType.Water: return WaterRationed;
			case ResourceType.Food: return FoodRationed;
			case ResourceType.Grog: return GrogRationed;
		}
		return false;
	}

	public void ToggleRationing(ResourceType resource)
	{
		switch (resource)
		{
			case ResourceType.Water: WaterRationed = !WaterRationed; break;
			case ResourceType.Food: FoodRationed = !FoodRationed; break;
			case ResourceType.Grog: GrogRationed = !GrogRationed; break;
		}
	}

	// Rooms. The captain's CrewIndex is -1.
	public CrewRoomAssignment GetAssignmentFromCrewIndex(int crewIndex)
	{
		for (int i = 0; i < Assignments.Count; i++)
			if (Assignments[i].CrewIndex == crewIndex)
				return Assignments[i];
		return null;
	}

	public CrewRoomAssignment GetCaptainAssignment()
	{
		return GetAssignmentFromCrewIndex(-1);
	}

	public CrewRoomAssignment GetAssignmentFromCompartment(ShipsDB.ShipCompartmentType compartment, int slot)
	{
		for (int i = 0; i < Assignments.Count; i++)
			if (Assignments[i].Compartment == compartment && Assignments[i].Slot == slot)
				return Assignments[i];
		return null;
	}

	// Moves the assignment to the given room slot; whoever was there takes the old place.
	public void DoAssignment(CrewRoomAssignment assignment, ShipsDB.ShipCompartmentType compartment, int slot)
	{
		if (assignment == null)
			return;
		CrewRoomAssignment other = GetAssignmentFromCompartment(compartment, slot);
		if (other != null && other != assignment)
		{
			other.Compartment = assignment.Compartment;
			other.Slot = assignment.Slot;
		}
		assignment.Compartment = compartment;
		assignment.Slot = slot;
	}

	// Removes the member from rooms and whaleboats
	public void RemoveAssigment(int crewIndex)
	{
		Assignments.RemoveAll(a => a.CrewIndex == crewIndex);
		WhaleboatsAssignments.RemoveAll(a => a.CrewIndex == crewIndex);
	}

	// Whaleboats
	public Whaleboat GetWhaleboat(int id)
	{
		for (int i = 0; i < Whaleboats.Count; i++)
			if (Whaleboats[i].ID == id)
				return Whaleboats[i];
		return null;
	}

	public CrewWhaleboatAssignment GetAssigment(Whaleboat whaleboat, CrewMember member)
	{
		int crewIndex = member == null ? -1 : member.ID;
		for (int i = 0; i < WhaleboatsAssignments.Count; i++)
		{
			var a = WhaleboatsAssignments[i];
			if (a.WhaleboatID == whaleboat.ID && a.CrewIndex == crewIndex)
				return a;
		}
		return null;
	}
}
