using System;
using System.Linq;
using System.Collections.Generic;

// Describes the trait of a captain
[Serializable]
public class AssignedTrait {
	public CrewTraitSpecsDB.CrewTraitType Trait;
	public int Day;
	public int Month;
	public int Year;
	public List<int> Parameters;
}

// Describes the state of a captain
[Serializable]
public class AssignedState {
	public CrewStateSpecsDB.CrewStateType State;
	public List<CrewClassDB.WorkingSkillType> SkillsInvolved;
	public int Day;
	public int Month;
	public int Year;
}

// Contains all captain/crew informations (only the ones that are not stored in GameScenarioDB and that can be modified between scenarii)
// Reference to this are stored in GameDB
[Serializable]
public class CrewDB {

	// Index of a class's (or the captain's) icon in its Icons array, by size.
	public enum ClassIconSizes {
		Small,
		Medium,
		Big
	}

	// Class copy constructor
	public CrewDB(CrewDB other) {
		// The member list is deep copied so that edits to this copy do not change the source
		// database.
		Members = Utils.DeepCopy<List<CrewMember>>(other.Members);
	}

	public CrewDB() {}

	// Retrieve a crewMember depending on its ID
	public CrewMember GetCrewMemberFromID(int ID) {
		for (int i = 0; i < Members.Count; ++i) {
			var member = Members[i];
			if (member.ID == ID)
				return member;
		}

		return null;
	}

	// Gets all different crew members by class, sorted by experience level. Ownership gives a category of crew in the service offers area (on the right of the Captain Quarters).
	// The continent is taken into account to know which crew is visible.
	public CrewMember[] GetCrewMembersByClassAndOwnershipSortedByXP(CrewClassDB.ClassType Class, CrewMember.OwnershipType ownership, CityDB.CityID city) {
		List<CrewMember> l = new List<CrewMember>();
		for (int i = 0; i < Members.Count; ++i) {
			var crew = Members[i];
			if (crew.Class == Class && crew.Ownership == ownership && crew.City == city) {
				l.Add(crew);
			}
		}

		// The sort is ascending, so the lowest XP comes first. An empty array is returned when
		// nothing matches.
		var a = l.OrderBy(c => c.XP);
		return a.ToArray();
	}

	// Fire all crew members that need to be fired (happens on continent change)
	public void RemoveFiredCrew() {
		for (int i = 0; i < Members.Count; ++i) {
			var crew = Members[i];
			// Fired members are kept in the list and only marked Inactive, so their IDs still
			// resolve through GetCrewMemberFromID.
			if (crew.Ownership == CrewMember.OwnershipType.Fired) {
				crew.Ownership = CrewMember.OwnershipType.Inactive;
			}
		}
	}

	// Should be done when starting a new scenario
	public void ResetMoraleModifiers() {
		for (int i = 0; i < Members.Count; ++i) {
			var crew = Members[i];
			crew.LastCombatMorale = 0;
			crew.EventsMorale = 0;
		}
	}

	// Comprehension of all crew
	public List<CrewMember> Members;
}
