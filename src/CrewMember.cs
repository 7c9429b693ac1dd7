using System;
using System.Collections.Generic;

// One crew member of the game (hired, available in a tavern, fired or gone): everything about the
// member that can change during a game. Static data of the class is in CrewClassDB.
// Stored in CrewDB.Members; GameDB.HiredCrew holds the IDs of the hired ones.
[Serializable]
public class CrewMember
{
	// Where the member stands with the player's ship
	public enum OwnershipType
	{
		Available = 0,	// can be hired in the tavern of City
		Hired,			// on board
		Fired,			// fired in the current harbor, becomes Inactive when the ship leaves
		Inactive,		// kept in the list only so that its ID still resolves
		Gone			// left the game (dead, deserted)
	}

	// VIP passenger status used by quests
	public enum VipType
	{
		NoVip = 0,
		Vip,
		WasVip
	}

	public int ID;
	public int IDUnique = -1;	// ID of the unique character, -1 for a generated recruit
	public string Name;
	public CrewClassDB.ClassType Class;
	public NationDB.NationType Nationality;
	public CityDB.CityID City;	// tavern where an available member can be hired
	public OwnershipType Ownership;
	public VipType VipStatus;

	public int XP;
	public float HP;
	public float CurrentLay;	// share of the voyage's earnings
	public int LastCombatMorale;
	public int EventsMorale;
	public bool HasKilledLegendary;

	public SkillsDB.SkillType ActiveBranch;
	public List<AssignedTrait> Traits = new List<AssignedTrait>();
	public List<AssignedState> States = new List<AssignedState>();
	public ObjectsDB.ObjectType OwnedObject;

	public CombatAttackDice CombatDice;
	public NewCombatDice CombatDice2;
	public NewCombatDice[] CombatDices = new NewCombatDice[0];
}
