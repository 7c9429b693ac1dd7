/*
 * Gathers crew-wide queries and progression rules on the DBUtils singleton: who has a class,
 * skill, trait or state, highest and average levels, compartment bonuses and their display text,
 * combat rewards, and XP gain. Members travel as integer IDs where -1 stands for the captain,
 * whose level, XP, skills, traits and states are read from gameDB.Captain rather than from crew
 * records. Crew skills are derived from level and active branch in GetMemberHasSkill, while the
 * captain's come from an explicit ActiveSkills list. Compartment helpers chain together: a
 * compartment maps to a working skill and a bonus object, which
 * GetMaxWorkingSkillLevelInCompartment combines to find the best worker. AddXP compares levels
 * before and after adding XP, so each level gained adds HP, refreshes combat dice and can raise a
 * level-up notification.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Slinq;

public partial class DBUtils : Singleton<DBUtils> {

    /// <summary>
    /// Asking for the Captain class yields exactly [-1] and never looks at the crew. Any other
    /// class is matched against hired members by integer value, because EventsData.ClassType and
    /// the member's class are different enum types that must share numeric values.
    /// </summary>
    public List<int> GetMembersWithClass(EventsData.ClassType Class) {
        CrewMember[] members = gameDB.GetHiredCrewMembers();
        List<int> Members = new List<int>();

        if (Class == EventsData.ClassType.Captain) {
            Members.Add(-1);
        }
        else {
            // The filtered list replaces the empty list created above, so a class with no hired
            // members gives an empty list.
            Members = members.Slinq().Where(m => (int)m.Class == (int)Class).Select(m => m.ID).ToList();
        }

        return Members;
    }

    /// <summary>
    /// Central ID dispatcher used by the other level helpers, so every overload that takes IDs
    /// accepts -1 for the captain.
    /// </summary>
    public int GetLevel(int memberIndex) {
        if (memberIndex == -1) {
            return GetCaptainLevel();
        }
        CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
        return GetCrewMemberLevel(member);
    }

    /// <summary>
    /// The seed int.MaxValue is only a placeholder for the ref overload; the chosen member is
    /// thrown away here.
    /// </summary>
    public int GetMaxLevel(bool includeCaptain) {
        int maxLevelMember = int.MaxValue;
        return GetMaxLevel(includeCaptain, ref maxLevelMember);
    }

    public int GetMaxLevel(bool includeCaptain, ref int maxLevelMember) {
        // Copies the hired IDs so that appending the captain never touches gameDB.HiredCrew
        // itself.
        List<int> members = new List<int>(gameDB.HiredCrew);
        if (includeCaptain) {
            members.Add(-1);
        }

        int maxLevel = int.MinValue;
        foreach (int m in members) {
            int level = GetLevel(m);
            // Strict comparison keeps the first member reaching the top level, and the captain is
            // appended last, so the captain wins only when strictly higher. With no members at
            // all, int.MinValue is returned and maxLevelMember keeps its incoming value.
            if (level > maxLevel) {
                maxLevelMember = m;
                maxLevel = level;
            }
        }
        return maxLevel;
    }

    /// <summary>
    /// Works on crew records directly, so the captain cannot be included; an empty list returns
    /// int.MinValue.
    /// </summary>
    public int GetMaxLevel(List<CrewMember> members) {
        int maxLevel = int.MinValue;
        foreach (CrewMember m in members) {
            int level = GetCrewMemberLevel(m);
            if (level > maxLevel) {
                maxLevel = level;
            }
        }
        return maxLevel;
    }

    /// <summary>
    /// Same scan as the bool overload, but the caller picks the IDs, including -1 for the captain.
    /// Ties keep the earliest ID in the list.
    /// </summary>
    public int GetMaxLevel(List<int> members, ref int maxLevelMember) {
        int maxLevel = int.MinValue;
        foreach (int m in members) {
            int level = GetLevel(m);
            if (level > maxLevel) {
                maxLevel = level;
                maxLevelMember = m;
            }
        }
        return maxLevel;
    }

    /// <summary>
    /// Stops at the first member with the skill; an empty list returns false.
    /// </summary>
    public bool IsSkillActiveInMembers(List<int> members, SkillsDB.SkillLevelType skill) {
        foreach (int m in members) {
            if (GetMemberHasSkill(m, skill)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// captainHasSkill is always filled from the captain's ActiveSkills before the crew scan,
    /// whether or not the crew has the skill. The return value covers the given crew only, so
    /// callers must check both results.
    /// </summary>
    public bool IsSkillActiveInMembers(CrewMember[] members, SkillsDB.SkillLevelType skill, out bool captainHasSkill) {
        captainHasSkill = gameDB.Captain.ActiveSkills.Slinq().Count(s => s.Skill == skill) > 0;
        foreach (CrewMember m in members) {
            if (GetMemberHasSkill(m, skill)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Captain goes first as -1 when present, then hired crew IDs in hired order. Captain skills
    /// come from the explicit list and crew skills from level and branch.
    /// </summary>
    public List<int> GetMembersWithSkill(SkillsDB.SkillLevelType skill) {
        List<int> members = new List<int>();

        if (gameDB.Captain.ActiveSkills.Slinq().Count(s => s.Skill == skill) > 0) {
			members.Add(-1);
		}

        CrewMember[] crew = gameDB.GetHiredCrewMembers();
        foreach (CrewMember m in crew) {
            if (GetMemberHasSkill(m, skill)) {
                members.Add(m.ID);
            }
        }
        return members;
    }

    /// <summary>
    /// Array form of the query above: the captain is reported separately through the out flag and
    /// never appears in the returned array.
    /// </summary>
    public CrewMember[] GetMembersWithSkill(SkillsDB.SkillLevelType skill, out bool captainHasSkill) {
        captainHasSkill = gameDB.Captain.ActiveSkills.Slinq().Count(s => s.Skill == skill) > 0;

        List<CrewMember> members = new List<CrewMember>();
        CrewMember[] crew = gameDB.GetHiredCrewMembers();
        foreach (CrewMember m in crew) {
			if (GetMemberHasSkill(m, skill)) {
				members.Add(m);
			}
		}
		return members.ToArray();
    }

    /// <summary>
    /// Traits, unlike skills, are stored lists on both the captain and the crew, so each side is
    /// checked the same way.
    /// </summary>
    public CrewMember[] GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType trait, out bool captainHasTrait) {
        captainHasTrait = gameDB.Captain.Traits.Slinq().Count(t => t.Trait == trait) > 0;

        List<CrewMember> members = new List<CrewMember>();
        CrewMember[] crew = gameDB.GetHiredCrewMembers();
        foreach (CrewMember m in crew) {
            if (m.Traits.Slinq().Count(t => t.Trait == trait) > 0) {
                members.Add(m);
            }
        }
        return members.ToArray();
    }

    /// <summary>
    /// Captain first as -1, then matching hired crew IDs in hired order.
    /// </summary>
    public List<int> GetMembersWithState(CrewStateSpecsDB.CrewStateType state) {
        List<int> members = new List<int>();

        if (gameDB.Captain.States.Slinq().Count(s => s.State == state) > 0) {
            members.Add(-1);
        }

        CrewMember[] crew = gameDB.GetHiredCrewMembers();
        foreach (CrewMember m in crew) {
            if (m.States.Slinq().Count(s => s.State == state) > 0) {
                members.Add(m.ID);
            }
        }
        return members;
    }

    /// <summary>
    /// Record-based variant: the captain's state is reported only through captainHasState.
    /// </summary>
    public CrewMember[] GetMembersWithState(CrewStateSpecsDB.CrewStateType state, out bool captainHasState) {
        captainHasState = gameDB.Captain.States.Slinq().Count(s => s.State == state) > 0;

        List<CrewMember> members = new List<CrewMember>();
        CrewMember[] crew = gameDB.GetHiredCrewMembers();
        foreach (CrewMember m in crew) {
            if (m.States.Slinq().Count(s => s.State == state) > 0) {
                members.Add(m);
            }
        }
        return members.ToArray();
    }

    /// <summary>
    /// The best level starts at 0, so a member is picked only with a level of at least 1. If nobody
    /// exceeds 0, the result is 0 and maxSkillMember keeps the caller's value. Ties keep the
    /// earliest ID.
    /// </summary>
    public int GetMaxWorkingSkillLevel(List<int> members, CrewClassDB.WorkingSkillType skill, ref int maxSkillMember) {
        int maxSkillLevel = 0;
        foreach (int m in members) {
            int level = GetWorkingSkillLevel(m, skill);
            if (level > maxSkillLevel) {
                maxSkillMember = m;
                maxSkillLevel = level;
            }
        }
        return maxSkillLevel;
    }

    /// <summary>
    /// Builds the format parameters shown in a compartment's total-effect text, in the order the
    /// text expects. Hold yields two values (upgrade percentage, then daily repair); other listed
    /// compartments yield one; any other compartment yields an empty array.
    /// </summary>
    public string[] GetCompartmentTotalEffectTextParams(ShipsDB.ShipCompartmentType compartment) {
        List<string> parameters = new List<string>();
        switch (compartment) {
            case ShipsDB.ShipCompartmentType.CaptainsCabin:
                parameters.Add(GetBlubberOilIncomeBonusFromCaptainsCabin().ToStringSignedPerc());
                break;
            case ShipsDB.ShipCompartmentType.Forecastle:
                parameters.Add(GetForecastleHPRestoredPerDay().GetSignedNumber());
                break;
            case ShipsDB.ShipCompartmentType.Quarterdeck:
                parameters.Add(GetShipSpeedQuarterdeckBonus().ToStringSignedPerc());
                break;
            case ShipsDB.ShipCompartmentType.Hold:
                // Without the Hold upgrade its parameter is not read and 0% is shown in its place.
                if (GetUpgradeLevel(ShipsDB.ShipUpgradeType.Hold) > 0) {
                    parameters.Add(System.Convert.ToSingle(GetUpgradeParameter(ShipsDB.ShipUpgradeType.Hold)).ToStringSignedPerc());
                }
                else {
                    parameters.Add(0f.ToStringSignedPerc());
                }
                parameters.Add(GetShipRepairPerDay().ToStringSigned());
                break;
            case ShipsDB.ShipCompartmentType.Caboose:
                parameters.Add(GetMoraleCabooseBonus().GetSignedNumber());
                break;
            case ShipsDB.ShipCompartmentType.SickBayMedic:
            case ShipsDB.ShipCompartmentType.SickBaySick:
                parameters.Add(GetSickBayHPRestoredPerDay().GetSignedNumber());
                break;
            case ShipsDB.ShipCompartmentType.TryWorks:
                // TryWorks is the only percentage shown without a forced sign, since it is a
                // conversion factor rather than a bonus.
                parameters.Add(GetBlubberToOilConversionFactorInTryWorks().ToStringPerc());
                break;
            case ShipsDB.ShipCompartmentType.CrowsNest:
                parameters.Add(GetFogOfWarCrowsNestBonus().ToStringSignedPerc());
                break;
            case ShipsDB.ShipCompartmentType.Harpoons:
                // The Harpoons parameter is cast to int, so any fraction is dropped before
                // display, and 0 is shown when the upgrade is absent.
                if (GetUpgradeLevel(ShipsDB.ShipUpgradeType.Harpoons) > 0) {
                    parameters.Add(((int)GetUpgradeParameter(ShipsDB.ShipUpgradeType.Harpoons)).GetSignedNumber());
                }
                else {
                    parameters.Add(0.GetSignedNumber());
                }
                break;
            case ShipsDB.ShipCompartmentType.Cannon:
                parameters.Add(GetPirateShipSpeedCannonBonus().ToStringSignedPerc());
                break;
            default:
                break;
        }
        return parameters.ToArray();
    }

    /// <summary>
    /// Reports whether a compartment's effect is boosted by someone beyond its own workers.
    /// Forecastle and Quarterdeck look for the skill on the captain or any hired member,
    /// SickBaySick depends on the medic compartment having a worker with skill above 0, and
    /// TryWorks needs MasterBoiler among its own members.
    /// </summary>
    public bool IsCompartmentOtherCrewBonusActive(ShipsDB.ShipCompartmentType compartment) {
        switch (compartment) {
            case ShipsDB.ShipCompartmentType.Forecastle:
                return IsSkillActive(SkillsDB.SkillLevelType.HaveSomeRest);
            case ShipsDB.ShipCompartmentType.Quarterdeck:
                return IsSkillActive(SkillsDB.SkillLevelType.WindsRider);
            case ShipsDB.ShipCompartmentType.SickBaySick:
                return GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.SickBayMedic) > 0;
            case ShipsDB.ShipCompartmentType.TryWorks:
                return IsSkillActiveInMembers(GetMembersInComparment(ShipsDB.ShipCompartmentType.TryWorks), SkillsDB.SkillLevelType.MasterBoiler);
            default:
                return false;
        }
    }

    /// <summary>
    /// Turns one worker's level into the bonus text it contributes. Example for CrowsNest with
    /// manLevel 3 and SailingCrowsNestBonus 0.05: 3 * 0.05 * 100 = 15, shown as a signed 15
    /// followed by %. Compartments without a case get an empty string.
    /// </summary>
    public string GetCompartmentManBonusText(ShipsDB.ShipCompartmentType compartment, int manLevel) {
        switch (compartment) {
            case ShipsDB.ShipCompartmentType.Hold:
            case ShipsDB.ShipCompartmentType.Caboose:
            case ShipsDB.ShipCompartmentType.SickBayMedic: {
                int value = manLevel;
                return value.GetSignedNumber();
            }
            case ShipsDB.ShipCompartmentType.TryWorks: {
                int value = manLevel;
                // TryWorks counts one percent per level, so the level itself is the shown
                // percentage.
                return value.GetSignedNumber() + "%";
            }
            case ShipsDB.ShipCompartmentType.CrowsNest: {
                int value = Mathf.RoundToInt(manLevel * gameStaticDB.FogOfWar.SailingCrowsNestBonus * 100);
                return value.GetSignedNumber() + "%";
            }
            case ShipsDB.ShipCompartmentType.Cannon: {
                // Unlike CrowsNest and Quarterdeck, this factor is not multiplied by 100, so
                // CannonPirateSpeedBonusPerLevel is already in percent units: level 2 with 1.5 per
                // level gives 3, shown as 3%.
                int value = Mathf.RoundToInt((float)(manLevel * gameStaticDB.Ships.CannonPirateSpeedBonusPerLevel));
                return value.GetSignedNumber() + "%";
            }
            case ShipsDB.ShipCompartmentType.Quarterdeck: {
                int value = Mathf.RoundToInt(manLevel * gameStaticDB.Ships.QuarterdeckSpeedBonus * 100);
                return value.GetSignedNumber() + "%";
            }
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Lists the compartments a crew class can work in on the current ship. A compartment qualifies
    /// only if it takes members, its upgrade is installed, the ship type offers that upgrade, and
    /// its working skill equals the class by numeric value, so WorkingSkillType and ClassType must
    /// stay numerically aligned. CabinBoy always gets an empty list.
    /// </summary>
    public List<ShipsDB.ShipCompartmentType> GetCompartmentsRelatedToClass(CrewClassDB.ClassType Class) {
        ShipCompartmentDB[] shipCompartments = gameStaticDB.Ships.ShipCompartments;
        List<ShipsDB.ShipCompartmentType> Compartments = new List<ShipsDB.ShipCompartmentType>();

        if (Class != CrewClassDB.ClassType.CabinBoy) {
            foreach (ShipCompartmentDB shipCompartment in shipCompartments) {
                ShipTypeDB shipType = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);

                if (shipCompartment.AllowsMemberIn
                    && gameDB.Ship.UpgradeLevels[(int)shipCompartment.Upgrade] > 0
                    && shipType.AvailableUpgrades.Contains(shipCompartment.Upgrade)
                    && (int)GetWorkingSkillFromCompartment(shipCompartment.Compartment) == (int)Class) {
                    Compartments.Add(shipCompartment.Compartment);
                    continue;
                }
            }
        }

        return Compartments;
    }

    /// <summary>
    /// Maps a compartment to the working skill that drives it; CaptainsCabin, Forecastle,
    /// SickBaySick, Harpoons and any other compartment give NoSkill, and
    /// GetCompartmentsRelatedToClass then matches no class for them.
    /// </summary>
    public CrewClassDB.WorkingSkillType GetWorkingSkillFromCompartment(ShipsDB.ShipCompartmentType compartment) {
        switch (compartment) {
            case ShipsDB.ShipCompartmentType.Hold:
            case ShipsDB.ShipCompartmentType.Caboose:
            case ShipsDB.ShipCompartmentType.TryWorks: {
                return CrewClassDB.WorkingSkillType.Crafting;
            }
            case ShipsDB.ShipCompartmentType.Quarterdeck:
            case ShipsDB.ShipCompartmentType.CrowsNest: {
                return CrewClassDB.WorkingSkillType.Sailing;
            }
            case ShipsDB.ShipCompartmentType.SickBayMedic: {
                return CrewClassDB.WorkingSkillType.Science;
            }
            case ShipsDB.ShipCompartmentType.Cannon: {
                return CrewClassDB.WorkingSkillType.Hunting;
            }
            default: {
                return CrewClassDB.WorkingSkillType.NoSkill;
            }
        }
    }

    /// <summary>
    /// Maps a compartment to the object that lets a holder of another class work it with their own
    /// skill level; compartments without such an object give NoObject.
    /// </summary>
    public ObjectsDB.ObjectType GetObjectFromCompartment(ShipsDB.ShipCompartmentType compartment) {
        switch (compartment) {
            case ShipsDB.ShipCompartmentType.Caboose: {
                return ObjectsDB.ObjectType.RachelCookbook;
            }
            case ShipsDB.ShipCompartmentType.Hold: {
                return ObjectsDB.ObjectType.RachelBlueprint;
            }
            case ShipsDB.ShipCompartmentType.CrowsNest: {
                return ObjectsDB.ObjectType.GardinerSpyglass;
            }
            case ShipsDB.ShipCompartmentType.Quarterdeck: {
                return ObjectsDB.ObjectType.CookCompass;
            }
            case ShipsDB.ShipCompartmentType.SickBayMedic: {
                return ObjectsDB.ObjectType.BassCompendium;
            }
            default: {
                return ObjectsDB.ObjectType.NoObject;
            }
        }
    }

    /// <summary>
    /// The ref seed 0 is a placeholder; only the level is returned.
    /// </summary>
    public int GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType compartment) {
        int maxSkillMember = 0;
        return GetMaxWorkingSkillLevelInCompartment(compartment, ref maxSkillMember);
    }

    /// <summary>
    /// Best working skill level among a compartment's members, with one extension: the first member
    /// carrying the compartment's object may use their own class skill level if it differs from the
    /// compartment's skill. Example for Caboose (Crafting) with members 5 and 8, where 8 holds the
    /// object and is a level-4 Sailing worker, and the best Crafting level is 3 from member 5: the
    /// result is 4 and maxSkillMember becomes 8.
    /// </summary>
    public int GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType compartment, ref int maxSkillMember) {
        List<int> members = GetMembersInComparment(compartment);
        ObjectsDB.ObjectType objectType = GetObjectFromCompartment(compartment);
        CrewClassDB.WorkingSkillType skillType = GetWorkingSkillFromCompartment(compartment);

        List<int> memberWithObject = members.Slinq().Where(m => GetMemberHasObject(objectType, m)).ToList();

        int objectSkillLevel = 0;
        // Only the first object holder is considered, and the captain is excluded because a crew
        // record is needed to read the class.
        if (memberWithObject.Count > 0 && memberWithObject[0] != -1) {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberWithObject[0]);
            CrewClassDB memberClass = gameStaticDB.GetClassFromType(member.Class);
            // When the holder's class already uses this skill, the normal scan below counts them,
            // so the object adds nothing.
            if (skillType != memberClass.WorkingSkill) {
                objectSkillLevel = GetCrewMemberWorkingSkillLevel(member);
            }
        }

        int maxLevel = GetMaxWorkingSkillLevel(members, skillType, ref maxSkillMember);
        // Strict comparison lets the regular worker keep the spot on a tie with the object holder.
        if (objectSkillLevel > maxLevel) {
            maxLevel = objectSkillLevel;
            maxSkillMember = memberWithObject[0];
        }
        return maxLevel;
    }

    /// <summary>
    /// int.MaxValue is a placeholder; the chosen member is discarded.
    /// </summary>
    public int GetMaxWorkingSkillLevel(CrewMember[] members, CrewClassDB.WorkingSkillType skill, bool includeCaptain) {
        int maxSkillMember = int.MaxValue;
        return GetMaxWorkingSkillLevel(members, skill, includeCaptain, ref maxSkillMember);
    }

    /// <summary>
    /// With includeCaptain the captain's level seeds the search and maxSkillMember becomes -1, so a
    /// crew member replaces the captain only by being strictly better. Without it the search starts
    /// at 0 and maxSkillMember stays untouched when nobody is above 0.
    /// </summary>
    public int GetMaxWorkingSkillLevel(CrewMember[] members, CrewClassDB.WorkingSkillType skill, bool includeCaptain, ref int maxSkillMember) {
        int maxSkillLevel = 0;

        if (includeCaptain) {
            maxSkillLevel = GetCaptainWorkingSkillLevel(skill);
            maxSkillMember = -1;
        }

        foreach (CrewMember m in members) {
            int level = GetMemberWorkingSkillLevel(m, skill);
            if (level > maxSkillLevel) {
                maxSkillMember = m.ID;
                maxSkillLevel = level;
            }
        }
        return maxSkillLevel;
    }

    public int GetMaxWorkingSkillLevel(CrewClassDB.WorkingSkillType skill, bool includeCaptain) {
        int maxSkillMember = int.MaxValue;
        return GetMaxWorkingSkillLevel(skill, includeCaptain, ref maxSkillMember);
    }

    /// <summary>
    /// Runs the array overload over every hired member.
    /// </summary>
    public int GetMaxWorkingSkillLevel(CrewClassDB.WorkingSkillType skill, bool includeCaptain, ref int maxSkillMember) {
        return GetMaxWorkingSkillLevel(gameDB.GetHiredCrewMembers(), skill, includeCaptain, ref maxSkillMember);
    }

    /// <summary>
    /// A crew member's skills are not stored: level decides how many skill slots are open, and a
    /// skill counts if its level index is below that count and it belongs to the member's active
    /// branch. Example: if the level opens 2 slots, skill levels 0 and 1 of the active branch are
    /// active and level 2 is not.
    /// </summary>
    public bool GetMemberHasSkill(CrewMember member, SkillsDB.SkillLevelType skill) {
        int num_skills = gameStaticDB.CrewInfo.GetSkillsNumberFromLevel(Singleton<DBUtils>.Instance.GetCrewMemberLevel(member));
        SkillLevelInfo skillLevel = gameStaticDB.Skills.GetSkillLevel(skill);
        if (skillLevel.Level < num_skills && skillLevel.Skill == member.ActiveBranch) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// -1 reads the captain's stored skill list; any other ID goes through the level-based rule.
    /// </summary>
    public bool GetMemberHasSkill(int memberIndex, SkillsDB.SkillLevelType skill) {
        if (memberIndex == -1) {
            return gameDB.Captain.ActiveSkills.Slinq().Count(s => s.Skill == skill) > 0;
        }
        CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);

        return GetMemberHasSkill(member, skill);
    }

    /// <summary>
    /// Captain first, then each hired member by position; the first hit returns true.
    /// </summary>
    public bool IsSkillActive(SkillsDB.SkillLevelType skill) {
        if (gameDB.Captain.ActiveSkills.Slinq().Count(s => s.Skill == skill) > 0) {
            return true;
        }

        for (int i = 0; i < gameDB.HiredCrew.Count; ++i) {
            CrewMember member = gameDB.GetHiredMember(i);
            if (GetMemberHasSkill(member, skill)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same slot rule as GetMemberHasSkill, applied to every skill level of the active branch,
    /// keeping branch order.
    /// </summary>
    public SkillsDB.SkillLevelType[] GetActiveSkills(CrewMember member) {
        int num_skills = gameStaticDB.CrewInfo.GetSkillsNumberFromLevel(Singleton<DBUtils>.Instance.GetCrewMemberLevel(member));
        SkillLevelInfo[] levels = gameStaticDB.Skills.GetSkillLevels(member.ActiveBranch);

        List<SkillsDB.SkillLevelType> activeSkills = new List<SkillsDB.SkillLevelType>();
        foreach (SkillLevelInfo skillLevel in levels) {
            if (skillLevel.Level < num_skills) {
                activeSkills.Add(skillLevel.SkillLevel);
            }
        }

        return activeSkills.ToArray();
    }

    /// <summary>
    /// Entities whose IDDB is -1 have no crew record, and null is returned for them.
    /// </summary>
    public CrewMember GetCrewMemberFromCombatEntity(CombatEntity entity) {
        if (entity.IDDB != -1) {
            return gameDB.Crew.GetCrewMemberFromID(entity.IDDB);
        }
        return null;
    }

    /// <summary>
    /// Plain mean of entity levels; with an empty list the float division is 0/0 and yields NaN,
    /// which flows into the combat reward formulas below.
    /// </summary>
    public float GetCrewAverageLevel(List<CombatEntity> entities) {
        float level = 0;
        foreach (CombatEntity entity in entities) {
            level += entity.GetLevel();
        }
        return level / entities.Count;
    }

    /// <summary>
    /// Returns 0 for an empty list. Example: levels 2, 4 and 6 give 12 / 3 = 4.
    /// </summary>
    public float GetMembersAverageLevel(List<int> memberIndexes) {
        if (memberIndexes.Count == 0) {
            return 0f;
        }

        float level = 0;
        foreach (int m in memberIndexes) {
            level += GetLevel(m);
        }
        return level / memberIndexes.Count;
    }

    /// <summary>
    /// Averages all hired crew plus the captain, so the list is never empty.
    /// </summary>
    public float GetMembersAverageLevel() {
        List<int> members = new List<int>(gameDB.HiredCrew);
        members.Add(-1);
        return GetMembersAverageLevel(members);
    }

    /// <summary>
    /// Keeps the captain's working skills whose level is strictly above minLevel; a skill exactly
    /// at minLevel is left out.
    /// </summary>
    public List<CrewClassDB.WorkingSkillType> GetCaptainWorkingSkillsWithMinLevel(int minLevel) {
        CrewClassDB.WorkingSkillType[] skills = CrewClassDB.GetAllSkills();
        List<CrewClassDB.WorkingSkillType> selectedSkills = new List<CrewClassDB.WorkingSkillType>();
        foreach (CrewClassDB.WorkingSkillType skill in skills) {
            if (GetCaptainWorkingSkillLevel(skill) > minLevel) {
                selectedSkills.Add(skill);
            }
        }
        return selectedSkills;
    }

    /// <summary>
    /// GetCombatMorale does not add this value; it only reports LegendaryKilled, so the bonus has
    /// to be applied separately.
    /// </summary>
    public int GetLegendaryKilledMoraleBonus() {
        return gameStaticDB.CrewInfo.MoraleLegendaryKilledFactor;
    }

    /// <summary>
    /// Morale for one crew member after a fight: a per-death factor times crew deaths, plus crew
    /// average level over enemy level for each dead whale, plus a fixed amount if this member
    /// landed the last shot on a dead whale. Example with death factor -5, one death, average level
    /// 3, one whale of EL 4 and last-shot factor 2: -5 + round(0.75) + 2 = -2. Non-whale enemies
    /// are ignored.
    /// </summary>
    public int GetCombatMorale(CombatEntity member, List<CombatEntity> allMen, List<CombatEntity> deadMen, List<CombatEntity> deadEnemies, out bool LegendaryKilled) {
        int baseMorale = gameStaticDB.CrewInfo.MoraleDeadInCombatFactor * deadMen.Count;

        float EnemiesMorale = 0f;
        float CrewAverageLevel = GetCrewAverageLevel(allMen);
        foreach (CombatEntity entity in deadEnemies) {
            if (entity.GetEntityType() != CombatManager.Entity.Whale)
                continue;

            WhaleCombatEntity whale = (WhaleCombatEntity)entity;
            float EnemyPower = gameStaticDB.Enemies.GetAge(whale.WhaleAge).EL;
            EnemiesMorale += CrewAverageLevel / EnemyPower;
        }

        int LastShotMorale = 0;
        foreach (CombatEntity entity in deadEnemies) {
            if (entity.GetEntityType() != CombatManager.Entity.Whale)
                continue;

            WhaleCombatEntity whale = (WhaleCombatEntity)entity;
            // The last-shot bonus is set, not summed, so killing several whales still adds it
            // once.
            if (member == whale.LastShotMan)
                LastShotMorale = gameStaticDB.CrewInfo.MoraleLastShotInCombatFactor;
        }

        CrewMember crewmember = gameDB.Crew.GetCrewMemberFromID(member.IDDB);

        LegendaryKilled = false;

        // LegendaryKilled is true only for a member who has not killed a legendary before and only
        // if a dead whale is Legendary. It does not change the returned morale, and
        // HasKilledLegendary is not updated here.
        if (!crewmember.HasKilledLegendary) {
            foreach (CombatEntity entity in deadEnemies) {
                if (entity.GetEntityType() != CombatManager.Entity.Whale)
                    continue;

                WhaleCombatEntity whale = (WhaleCombatEntity)entity;
                if (whale.WhaleAge == EnemiesDB.EnemyAge.Legendary) {
                    LegendaryKilled = true;
                    break;
                }
            }
        }

        return baseMorale + Mathf.RoundToInt(EnemiesMorale) + LastShotMorale;
    }

    /// <summary>
    /// Sums, over dead whales, category factor times age factor times enemy level over crew average
    /// level, so stronger enemies relative to the crew pay more. Example: EP 10, EA 1.5, EL 4,
    /// average 5 gives 10 * 1.5 * 0.8 = 12.
    /// </summary>
    public int GetCombatXPBonus(List<CombatEntity> allMen, List<CombatEntity> deadEnemies) {
        float CrewAverageLevel = GetCrewAverageLevel(allMen);

        float bonus = 0f;
        foreach (CombatEntity entity in deadEnemies) {
            if (entity.GetEntityType() != CombatManager.Entity.Whale)
                continue;

            WhaleCombatEntity whale = (WhaleCombatEntity)entity;
            float EnemyLevel = gameStaticDB.Enemies.GetAge(whale.WhaleAge).EL;
            float age_factor = gameStaticDB.Enemies.GetAge(whale.WhaleAge).EA;
            float whaletype_factor = gameStaticDB.Enemies.GetCategory(whale.WhaleType).EP;
            bonus += whaletype_factor * age_factor * (EnemyLevel / CrewAverageLevel);
        }
        return Mathf.RoundToInt(bonus);
    }

    /// <summary>
    /// Each dead whale adds the square root of enemy level over crew average level, so prestige
    /// grows slower than the ratio. Example: EL 8 against average 2 adds sqrt(4) = 2.
    /// </summary>
    public int GetCombatPrestigeBonus(List<CombatEntity> allMen, List<CombatEntity> deadEnemies) {
        float CrewAverageLevel = GetCrewAverageLevel(allMen);

        float bonus = 0f;
        foreach (CombatEntity entity in deadEnemies) {
            if (entity.GetEntityType() != CombatManager.Entity.Whale)
                continue;

            WhaleCombatEntity whale = (WhaleCombatEntity)entity;
            float EnemyLevel = gameStaticDB.Enemies.GetAge(whale.WhaleAge).EL;
            bonus += Mathf.Sqrt(EnemyLevel / CrewAverageLevel);
        }
        return Mathf.RoundToInt(bonus);
    }

    public int GetXP(int memberIndex) {
        if (memberIndex == -1) {
            return gameDB.Captain.XP;
        }

        CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
        return member.XP;
    }

    /// <summary>
    /// percAdded is a fraction: base 20 with an InVivoTesting bonus of 0.25 gives 20 * 1.25 = 25.
    /// The bonus applies only when a creature was killed and the member, or the captain via -1, has
    /// the skill.
    /// </summary>
    public int GetXPBonus(int memberIndex, int baseXPBonus, bool killedCreature) {
        float percAdded = 0f;
        if (killedCreature && GetMemberHasSkill(memberIndex, SkillsDB.SkillLevelType.InVivoTesting)) {
            percAdded = gameStaticDB.Skills.InVivoTestingXpBonus;
        }

        float bonus = baseXPBonus * (1f + percAdded);
        return Mathf.RoundToInt(bonus);
    }

    /// <summary>
    /// Levels are read before and after adding XP so a jump of several levels is detected at once;
    /// HP grows by the per-level bonus times the number of levels gained.
    /// </summary>
    public void AddXP(int memberIndex, int xp) {
        if (memberIndex == -1) {
            int currLevel = GetCaptainLevel();
            gameDB.Captain.XP += xp;
            int newLevel = GetCaptainLevel();
            if (newLevel > currLevel) {
                Stats.AddCaptainStat(CaptainEventStat.CaptainEventType.LevelUp);
                gameDB.Captain.HP += gameStaticDB.CaptainInfo.HPMaxBonusLevel1Plus * (newLevel - currLevel);
				popupManager.OnCaptainLevelUp(false);
                UpdateCaptainCombatDices();

                // The sailing level-up event fires only while a navigation level is loaded;
                // elsewhere only stats, HP, popup and dice change.
                if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
                    Singleton<NavigationGUICoordinator>.Instance.EventManager.Fire((int)SimulationEventManager.Slot.SailingCaptainLevelUp);
                }
            }

        }
        else {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            int currLevel = GetCrewMemberLevel(member);
            member.XP += xp;
            int newLevel = GetCrewMemberLevel(member);
            if (newLevel > currLevel) {
                Stats.AddCrewMemberStat(CrewEventStat.CrewEventType.LevelUp, member);
                // HP per level comes from the member's class entry in the static class table.
                CrewClassDB classParams = gameStaticDB.Classes.Slinq().First(c => c.Class == member.Class);
                member.HP += classParams.Level2OrMoreHPMax * (newLevel - currLevel);
                UpdateCrewMemberCombatDice(member);
                UpdateCrewMemberCombatDice2(member);
                UpdateCrewMemberCombatDices(member);

                if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
                    Singleton<NavigationGUICoordinator>.Instance.EventManager.Fire((int)SimulationEventManager.Slot.SailingCrewMemberLevelUp);
                }
            }
        }
    }

    /// <summary>
    /// Every listed ID, including -1, gets the same XP in list order, each with its own level-up
    /// handling.
    /// </summary>
    public void AddXP(List<int> membersIndex, int xp) {
        membersIndex.Slinq().ForEach(m => AddXP(m, xp));
    }

    /// <summary>
    /// Daily base gain adjusted by the OpenMinded or CloseMinded trait parameter, which takes a
    /// captain flag. OpenMinded is checked first, so a member with both traits gets only its value;
    /// the parameter is truncated to int.
    /// </summary>
    public int GetNavigationXPGain(int member) {
        int bonus = gameStaticDB.Ships.DailyCrewXPGain; ;

        int trait_value = 0;
        if (HasTrait(member, CrewTraitSpecsDB.CrewTraitType.OpenMinded)) {
            trait_value = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.OpenMinded, member==-1);
        } else if (HasTrait(member, CrewTraitSpecsDB.CrewTraitType.CloseMinded)) {
            trait_value = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.CloseMinded, member==-1);
        }
        return bonus + trait_value;
    }

    /// <summary>
    /// Hired crew plus the captain each gain XP computed for them individually, so trait
    /// differences apply per member.
    /// </summary>
    public void AddDailyXPGain() {
        List<int> members = new List<int>(gameDB.HiredCrew);
        members.Add(-1);
        members.ForEach(m => AddXP(m, GetNavigationXPGain(m)));
    }

    /// <summary>
    /// Zero unless the Caboose upgrade is installed and someone, crew or captain, works there.
    /// Otherwise it is the upgrade parameter, truncated to int, plus the best Crafting level in the
    /// Caboose including the object rule. Example: parameter 3 and best cook level 2 give 5.
    /// </summary>
    public int GetMoraleCabooseBonus() {
        int bonus = 0;
        if (gameDB.Ship.UpgradeLevels[(int)ShipsDB.ShipUpgradeType.Caboose] > 0) {
            bool captainIsMember;
            CrewMember[] cooks = GetMembersInComparment(ShipsDB.ShipCompartmentType.Caboose, out captainIsMember);
            if (cooks.Length > 0 || captainIsMember) {
                bonus += (int)GetUpgradeParameter(ShipsDB.ShipUpgradeType.Caboose);
                int cookSkillLevel = 0;
                cookSkillLevel = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.Caboose);
                bonus += cookSkillLevel;
            }
        }
        return bonus;
    }
}
