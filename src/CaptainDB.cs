using System;
using System.Linq;
using System.Collections.Generic;

// Describes a skill unlocked, and which slot is it in the skills ui
[Serializable]
public class AssignedSkill {
	public SkillsDB.SkillLevelType Skill;
	public int Slot;
}

[Serializable]
public class CaptainDiceFace {
	public CombatAttackDiceFace DiceFace;
	public int Slot;
}

[Serializable]
public class CaptainDiceFace2 {
	public NewCombatDiceFace DiceFace;
	public int Slot;
}

// Contains all captain informations (only the ones that are not stored in GameScenarioDB and that can be modified between scenarii)
// Reference to this is stored in GameDB
[Serializable]
public class CaptainDB {

	public string Name;
	public int XP; // Global XP
	public int HuntingPrestige;
	public int LegendaryKilledPrestige;
	public int EventsPrestige;
	public int QuestsPrestige;
	public int Cash;
	public float HP;
	public int Hunting; // Hunting skill level
	public int Sailing;
	public int Science;
	public int Crafting;
	public List<SkillsDB.SkillLevelType> UnlockedSkills; // New structure used to save skills unlocked
	public List<AssignedSkill> ActiveSkills; // New structure used to save active skills and corresponding slot
	public List<AssignedTrait> Traits; // Holds all traits the captain has
	public List<AssignedState> States; // Holds all States the captain has
	public List<CaptainDiceFace> CombatDiceFaces;
	public List<CaptainDiceFace2> CombatDiceFaces2;
	public List<NewCombatDice> CombatDices;
	public List<ObjectsDB.ObjectType> UnlockedObjects;
	public ObjectsDB.ObjectType OwnedObject;
	public CrewMember.VipType VipStatus;

	public CrewClassDB.WorkingSkillType GetMaxWorkingSkill() {
		var max = CrewClassDB.WorkingSkillType.NoSkill;
		int maxVal = int.MinValue;
		// Only the first four enum values are checked. The loop uses a strict greater-than, so on
		// a tie the lowest value wins. For example, with Hunting 3 and Sailing 3, Hunting is
		// returned if it is value 0.
		for (int i = 0; i < 4; ++i) {
			int val = GetWorkingSkill((CrewClassDB.WorkingSkillType)i);
			if (val > maxVal) {
				maxVal = val;
				max = (CrewClassDB.WorkingSkillType)i;
			}
		}
		return max;
	}

	// Returns the captain's specified working skill level 
	public int GetWorkingSkill(CrewClassDB.WorkingSkillType skill) {
		switch (skill) {
			case CrewClassDB.WorkingSkillType.Hunting: return Hunting;
			case CrewClassDB.WorkingSkillType.Sailing: return Sailing;
			case CrewClassDB.WorkingSkillType.Science: return Science;
			case CrewClassDB.WorkingSkillType.Crafting: return Crafting;
		}
		// Any other skill type, including NoSkill, counts as level 0.
		return 0;
	}

	// Change the cash of the captain. Use a negative argument to substract cash.
	// Returns the change applied to the cash
	public int ApplyCashChange(int change) { // Applies a change to the cash of the captain. Use negative to decrement
		// There is no clamp, so cash can go negative. The return value always equals change unless
		// the addition overflows.
		int prevCash = Cash;
		Cash += change;
		return Cash - prevCash;
	}

	// Returns the CombatDice generated using the current dice faces / skills which are unlocked, using their slot
	public CombatAttackDice GetCombatDice() {
		var dice = new CombatAttackDice();
		// The dice always has six faces. A slot with no saved face gets a default face, and if
		// several saved faces share a slot, the first one in the list is used.
		for (int i = 0; i < 6; ++i) {
			var diceFace = CombatDiceFaces.FirstOrDefault(f => f.Slot == i);
			if (diceFace == null)
				dice.Faces[i] = new CombatAttackDiceFace();
			else
				dice.Faces[i] = new CombatAttackDiceFace(diceFace.DiceFace);
		}
		return dice;
	}

	public NewCombatDice GetCombatDice2() {
		var dice = new NewCombatDice();
		// The same rule applies to the newer dice format: six slots, default faces for empty
		// slots, and the first match wins.
		for (int i = 0; i < 6; ++i) {
			var diceFace = CombatDiceFaces2.FirstOrDefault(f => f.Slot == i);
			if (diceFace == null)
				dice.Faces[i] = new NewCombatDiceFace();
			else
				dice.Faces[i] = new NewCombatDiceFace(diceFace.DiceFace);
		}
		return dice;
	}
}
