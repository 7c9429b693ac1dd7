/*
 * Answers gameplay queries and applies small state changes for the DBUtils singleton, reading the
 * save state in gameDB and the static specs in gameStaticDB. Object ownership uses member indices:
 * -1 is the captain, any other value is a crew ID, and int.MaxValue means nobody. The assignment
 * methods clear the previous holder when an object moves and recompute combat dice for every
 * member whose object changed. Quest helpers keep active quests near the ship and apply rewards.
 * The remaining helpers cover ship upgrades, safe dock slots, fog radius, VIP status, winds and
 * stored events.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;
using Smooth.Slinq;
using Smooth.Slinq.PriorityQueue;
using Smooth.Algebraics;
using Smooth.Pools;
using Smooth.Collections;

public partial class DBUtils : Singleton<DBUtils> {

    /// <summary>
    /// Keeps each unlocked object for which IsObjectOwned is false, so the list is what can still
    /// be handed out.
    /// </summary>
    public List<ObjectsDB.ObjectType> GetUnassignedObjects() {
        return gameDB.Captain.UnlockedObjects.Slinq().Where(o => !IsObjectOwned(o)).ToList();
    }

    public bool IsObjectOwned(ObjectsDB.ObjectType objType) {
        // int.MaxValue is the no-owner value returned by the ownership lookup.
        return GetMemberOwningObject(objType) != int.MaxValue;
    }
    /// <summary>
    /// The rejection checks run before any member lookup, so NoObject, locked objects and the
    /// no-owner index all give false. Index -1 reads the captain's slot.
    /// </summary>
    public bool GetMemberHasObject(ObjectsDB.ObjectType objType, int memberIndex) {
        if (objType == ObjectsDB.ObjectType.NoObject) {
            return false;
        }
        if (!gameDB.Captain.UnlockedObjects.Contains(objType)) {
            return false;
        }
        if (memberIndex == int.MaxValue) {
            return false;
        }
        if (memberIndex == -1) {
            return gameDB.Captain.OwnedObject == objType;
        } else {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            return member.OwnedObject == objType;
        }
    }
    /// <summary>
    /// Rejects NoObject, locked objects, the no-owner index, and moves to the current holder. For
    /// example, an object held by crew 3 can go to the captain (-1), but an object the captain
    /// already holds cannot be assigned to -1.
    /// </summary>
    public bool CanAssignObject(ObjectsDB.ObjectType objType, int memberIndex) {
        if (objType == ObjectsDB.ObjectType.NoObject) {
            return false;
        }
        if (!gameDB.Captain.UnlockedObjects.Contains(objType)) {
            return false;
        }
        if (memberIndex == int.MaxValue) {
            return false;
        }
        int alreadyOwnedBy = GetMemberOwningObject(objType);
        // does not make sense to assign to same owner
        if (alreadyOwnedBy == memberIndex) {
            return false;
        }
        return true;
    }
    public bool AssignObject(ObjectsDB.ObjectType objType, int memberIndex) {
        // pre-conditions
        if (!CanAssignObject(objType, memberIndex)) {
            return false;
        }
        // This is read before the new owner is written, so it still names the previous holder.
        // After the write, the lookup could find two members holding the object.
        int alreadyOwnedBy = GetMemberOwningObject(objType);

        // set object owner
        if (memberIndex == -1) {
            gameDB.Captain.OwnedObject = objType;
            // Combat dice depend on the held object, so they are recomputed right after the
            // change.
            UpdateCaptainCombatDices();
        } else {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            member.OwnedObject = objType;
            UpdateCrewMemberCombatDices(member);
        }
        // The previous holder is cleared only after the new one is set. CanAssignObject has
        // already rejected alreadyOwnedBy == memberIndex, so this never clears the member just
        // assigned.
        if (alreadyOwnedBy != int.MaxValue) {
            if (alreadyOwnedBy == -1) {
                gameDB.Captain.OwnedObject = ObjectsDB.ObjectType.NoObject;
                UpdateCaptainCombatDices();
            } else {
                CrewMember member = gameDB.Crew.GetCrewMemberFromID(alreadyOwnedBy);
                member.OwnedObject = ObjectsDB.ObjectType.NoObject;
                UpdateCrewMemberCombatDices(member);
            }
        }
        return true;
    }
    /// <summary>
    /// Clears whoever holds the given object. Returns false when nobody holds it.
    /// </summary>
    public bool UnassignObject(ObjectsDB.ObjectType objType) {
        int owningMember = GetMemberOwningObject(objType);
        // only makes sense if object is actually owned by someone
        if (owningMember == int.MaxValue) {
            return false;
        }
        if (owningMember == -1) {
            gameDB.Captain.OwnedObject = ObjectsDB.ObjectType.NoObject;
            UpdateCaptainCombatDices();
        } else {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(owningMember);
            member.OwnedObject = ObjectsDB.ObjectType.NoObject;
            UpdateCrewMemberCombatDices(member);
        }
        return true;
    }
    /// <summary>
    /// Clears the given member's object. Returns false for the no-owner index or when the member
    /// holds nothing. Index -1 targets the captain.
    /// </summary>
    public bool UnassignObject(int memberIndex) {
        if (memberIndex == int.MaxValue) {
            return false;
        }
        if (memberIndex == -1) {
            if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.NoObject) {
                return false;
            } else {
                gameDB.Captain.OwnedObject = ObjectsDB.ObjectType.NoObject;
                UpdateCaptainCombatDices();
            }
        } else {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            if (member.OwnedObject == ObjectsDB.ObjectType.NoObject) {
                return false;
            } else {
                member.OwnedObject = ObjectsDB.ObjectType.NoObject;
                UpdateCrewMemberCombatDices(member);
            }
        }
        return true;
    }
    /// <summary>
    /// Every prerequisite must pass, and the loop returns on the first failure. An empty list
    /// returns true, and prerequisite types with no case here count as passed. For example, a Level
    /// prerequisite of 5 with a captain at level 4 gives false.
    /// </summary>
    public bool AreQuestPrerequisitesSatisfied(List<QuestPrerequisite> prereqs) {
        foreach (QuestPrerequisite prereq in prereqs) {
            switch (prereq.Prerequisite) {
                case QuestsSpecsDB.QuestPrerequisiteType.Cargo:
                    if (GetShipCargoBarrelsLeft() < prereq.Amount) {
                        return false;
                    }
                    break;
                case QuestsSpecsDB.QuestPrerequisiteType.Level:
                    if (GetCaptainLevel() < prereq.Amount) {
                        return false;
                    }
                    break;
                case QuestsSpecsDB.QuestPrerequisiteType.Prestige:
                    if (GetPrestige() < prereq.Amount) {
                        return false;
                    }
                    break;
            }
        }
        return true;
    }
    /// <summary>
    /// Wraps the single prerequisite in a list so the same checks apply.
    /// </summary>
    public bool IsQuestPrerequisiteSatisfied(QuestPrerequisite prereq) {
        List<QuestPrerequisite> prereqs = new List<QuestPrerequisite>();
        prereqs.Add(prereq);
        return AreQuestPrerequisitesSatisfied(prereqs);
    }
    /// <summary>
    /// Applies the rewards in list order. Reward types with no case are skipped.
    /// </summary>
    public void GetRewards(List<QuestReward> rewards) {
        foreach (QuestReward reward in rewards) {
            switch (reward.Reward) {
                case QuestsSpecsDB.QuestRewardType.Money:
                    AddCash(reward.Amount);
                    break;
                case QuestsSpecsDB.QuestRewardType.Prestige:
                    AddQuestsPrestige(reward.Amount);
                    break;
                case QuestsSpecsDB.QuestRewardType.XP:
                    // -1 is the captain index used throughout this file.
                    AddXP(-1, reward.Amount);
                    break;
            }
        }
    }
    /// <summary>
    /// Keeps Going quests that have at least one position within range of the stored ship map
    /// position. Main quests use the larger bigQuestRadius. This uses gameDB.Ship.MapPosition,
    /// unlike the visibility check, which uses the navigation transform.
    /// </summary>
    public List<Quest> GetQuestsOnShip() {
        List<Quest> quests = gameDB.ActiveQuests.Quests.Slinq().Where(q => q.Status == QuestsSpecsDB.QuestStatusType.Going).ToList();
        Vector2 shipPos = gameDB.Ship.MapPosition;
        quests.RemoveAll(q => questManager.GetPositions(q).Slinq().Count(p => Vector2.Distance(p, shipPos) < (q.Type == QuestsSpecsDB.QuestType.MainQuest ?
            ShipNavigation.bigQuestRadius : ShipNavigation.questRadius)) == 0);
        return quests;
    }
    public List<Quest> GetVisibleQuests() {
        List<Quest> quests = gameDB.ActiveQuests.Quests.Slinq().Where(q => q.Status == QuestsSpecsDB.QuestStatusType.Going).ToList();
        Vector2 shipPos = ShipNavigation.transform.localPosition;
        // GetFogOfWarRadius is re-evaluated for every position tested. A quest stays if any of its
        // positions is inside the fog radius.
        quests.RemoveAll(q => questManager.GetPositions(q).Slinq().Count(p => Vector2.Distance(p, shipPos) < GetFogOfWarRadius()) == 0);
        return quests;
    }
    public bool IsQuestVisibleInNotifications(Quest quest) {
        // First throws if no spec matches the quest type.
        QuestSpec spec = gameStaticDB.QuestSpecs.Specs.First(s => s.Type == quest.Type);
        // Shown when the quest is Going or Success. Side-category quests are hidden for Number 1
        // and shown from Number 2 on.
        return (quest.Status == QuestsSpecsDB.QuestStatusType.Going || quest.Status == QuestsSpecsDB.QuestStatusType.Success) &&
            (spec.Category != QuestsSpecsDB.QuestCategoryType.Side || quest.Number > 1);
    }

    // ships related
    //////////////////////////////////////////
    public float GetCannonRange() {
        // Range is zero while the cannon upgrade level is 0. Any higher level gives the same base
        // range.
        if (gameDB.Ship.UpgradeLevels[(int)ShipsDB.ShipUpgradeType.Cannon] == 0) {
            return 0f;
        }
        return gameStaticDB.Ships.BaseCannonRange;
    }
    public int GetCannonHitChance() {
        // Hit chance is zero when nobody works in the cannon compartment.
        if (GetMembersInComparment(ShipsDB.ShipCompartmentType.Cannon).Count == 0) {
            return 0;
        }
        int cannonLevel = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.Cannon);
        int hitChanceUpgrade = (int)GetUpgradeParameter(ShipsDB.ShipUpgradeType.Cannon);
        // For example, a bonus of 5 per level, a best skill level of 3 and an upgrade value of 10
        // give 5*3+10 = 25.
        return gameStaticDB.Ships.CannonPirateSpeedBonusPerLevel * cannonLevel + hitChanceUpgrade;
    }
    public bool IsShipHitToday() {
        // True when the ship's last hit date is the same date as the current game time.
        return gameDB.CurrentTime.IsSameDate(gameDB.Ship.LastDateHit);
    }
    // /ships related

    // pirates related
    //////////////////////////////////////////
    public void SetPirateStatus(ActivePirate pirate, PiratesDB.PirateStatus status) {
        pirate.Status = status;
        // Records the game time at which the status changed.
        pirate.StatusDate = new TimeStamp(gameDB.CurrentTime);
    }
    // /pirates related

    // captain character related
    /////////////////////////
    public bool IsUniqueCharacter(int memberID) {
        CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberID);
        // An ID with no crew member counts as not unique.
        if (member == null) {
            return false;
        }
        return IsUniqueCharacter(member);
    }
    public bool IsUniqueCharacter(CrewMember member) {
        // IDUnique -1 marks a member with no unique character. Otherwise First throws if no static
        // character has that ID, and the result is that character's Vip flag.
        if (member.IDUnique == -1) {
            return false;
        }
        UniqueCharacter crewer = gameStaticDB.UniqueCharacters.Characters.Slinq().First(c => c.ID == member.IDUnique);
        return crewer.Vip;
    }
    /// <summary>
    /// True if any of three things is left: attribute points to assign, skill points below the
    /// maximum, or free skill slots.
    /// </summary>
    public bool HasCaptainPointsUnassigned() {
        if (GetCaptainPointsLeftToAssign() > 0) {
            return true;
        }
        if (GetCaptainSkillPointsSpent() < GetCaptainMaxSkillPoints()) {
            return true;
        }
        if (gameDB.Captain.ActiveSkills.Count < GetCaptainSkillSlots()) {
            return true;
        }
        return false;
    }
    // /captain character related

    public bool IsShipPurchasable(ShipsDB.ShipType ship) {
        // First throws if the ship type is missing from the specs. A ship with no prerequisites is
        // always purchasable.
        UpgradePrerequisite[] prereqs = gameStaticDB.Ships.ShipTypes.Slinq().First(s => s.Ship == ship).Prerequisites;
        foreach (UpgradePrerequisite prereq in prereqs) {
            // Each prerequisite compares against the current ship's upgrade level at that
            // upgrade's index.
            if (gameDB.Ship.UpgradeLevels[(int)prereq.Upgrade] < prereq.Level) {
                return false;
            }
        }
        return true;
    }
    // Harbours related
    ///////////////////

    /**
        gets a safe dock slot IF believed to be empty
        and within range of current ship location
    */
    public SafeDockSlot GetAvailableSafeDockSlot() {
        // IDs of slots that already have a built safe dock.
        List<int> curSlots = gameDB.NonCityHarbors.Harbors.Where(d => d.City == CityDB.CityID.CustomSafeDock).Select(d => d.IDSafeDock).ToList();
        List<SafeDockSlot> freeSpots = gameStaticDB.SafeDocks.Slots.Slinq().Where(s => !curSlots.Contains(s.ID)).ToList();
        Vector2 shipPos = ShipNavigation.transform.localPosition;
        // Returns the first free slot, in static list order, that lies within the distance
        // threshold. This is not necessarily the nearest one, and the result is the default value
        // when none qualifies.
        return freeSpots.Slinq().FirstOrDefault(s => Vector2.Distance(shipPos, s.Position) < gameStaticDB.SafeDocks.ShipDistanceThreshold);
    }

    public SafeDockSlot GetClosestSafeDockSlot() {
        Vector2 shipPos = ShipNavigation.transform.localPosition;
        // Ignores occupancy and also picks the first slot within the threshold in list order, not
        // the nearest.
        return gameStaticDB.SafeDocks.Slots.Slinq().FirstOrDefault(s => Vector2.Distance(shipPos, s.Position) < gameStaticDB.SafeDocks.ShipDistanceThreshold);
    }

    public SafeDockSlot GetClosestSafeDockSlotOccupied() {
        List<int> curSlots = gameDB.NonCityHarbors.Harbors.Where(d => d.City == CityDB.CityID.CustomSafeDock).Select(d => d.IDSafeDock).ToList();
        // The mirror of GetAvailableSafeDockSlot: only slots that already hold a built safe dock.
        List<SafeDockSlot> occupiedSpots = gameStaticDB.SafeDocks.Slots.Slinq().Where(s => curSlots.Contains(s.ID)).ToList();
        Vector2 shipPos = ShipNavigation.transform.localPosition;
        return occupiedSpots.Slinq().FirstOrDefault(s => Vector2.Distance(shipPos, s.Position) < gameStaticDB.SafeDocks.ShipDistanceThreshold);
    }

    public string GetRandomSafeDockName() {
        List<string> usedNames = gameDB.NonCityHarbors.Harbors.Slinq().Where(h => h.City == CityDB.CityID.CustomSafeDock).Select(h => h.Name).ToList();
        List<string> freeNames = gameStaticDB.SafeDocks.Names.Slinq().Where(n => !usedNames.Contains(n)).ToList();
        // Once every name is used, any name may be picked again, so duplicate dock names are
        // possible.
        if (freeNames.Count == 0) {
            return Utils.GetRandomArrayElement(gameStaticDB.SafeDocks.Names);
        } else {
            return Utils.GetRandomListElement(freeNames);
        }
    }
    // /Harbours related

    public float GetFogOfWarCrowsNestBonus() {
        // The bonus is the sum of three fractions: best crow's nest skill level times the
        // per-level bonus, a flat bonus when the Fog modifier is active, and the crow's nest
        // upgrade value.
        float skillChanceBonus = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.CrowsNest) * gameStaticDB.FogOfWar.SailingCrowsNestBonus;
        float upgradeChanceBonus = GetShipModifiers().Contains(ModifierInfo.ModifierType.Fog) ? gameStaticDB.Ships.FogCrowsNestSailingBonus : 0f;
        float upgradeBonus = Convert.ToSingle(GetUpgradeParameter(ShipsDB.ShipUpgradeType.CrowsNest));
        return skillChanceBonus + upgradeBonus + upgradeChanceBonus;
    }
    public float GetFogOfWarRadius() {
        float baseRadius = gameStaticDB.FogOfWar.BaseRadius;
        float crowsNestBonus = GetFogOfWarCrowsNestBonus();
        // For example, a base of 10 with a bonus of 0.5 gives 10 * 1.5 = 15.
        return baseRadius * (1f + crowsNestBonus);
    }

    public List<ShipsDB.ShipUpgradeType> GetNotInstalledUpgrades(ShipsDB.ShipType ship) {
        List<ShipsDB.ShipUpgradeType> upgrades = new List<ShipsDB.ShipUpgradeType>();
        ShipTypeDB spec = gameStaticDB.Ships.GetShipType(ship);
        // Walks the current ship's upgrade indices. An upgrade is listed if its level is 0 or if
        // the given ship type does not offer it.
        for (int i = 0; i < gameDB.Ship.UpgradeLevels.Length; ++i) {
            if (gameDB.Ship.UpgradeLevels[i] == 0 || !spec.AvailableUpgrades.Contains((ShipsDB.ShipUpgradeType)i)) {
                upgrades.Add((ShipsDB.ShipUpgradeType)i);
            }
        }
        // Whaleboats are always left out of the result.
        return upgrades.Where(u => u != ShipsDB.ShipUpgradeType.Whaleboats).ToList();
    }
    public List<ShipsDB.ShipUpgradeType> GetGainedUpgrades(ShipsDB.ShipType curShip, ShipsDB.ShipType nextShip) {
        ShipTypeDB curShipSpec = gameStaticDB.Ships.GetShipType(curShip);
        ShipTypeDB nextShipSpec = gameStaticDB.Ships.GetShipType(nextShip);
        // Upgrades the next ship offers that the current ship does not.
        return nextShipSpec.AvailableUpgrades.Where(u => !curShipSpec.AvailableUpgrades.Contains(u)).ToList();
    }
    public List<ShipsDB.ShipUpgradeType> GetLostUpgrades(ShipsDB.ShipType curShip, ShipsDB.ShipType nextShip) {
        ShipTypeDB curShipSpec = gameStaticDB.Ships.GetShipType(curShip);
        ShipTypeDB nextShipSpec = gameStaticDB.Ships.GetShipType(nextShip);
        // Upgrades the current ship offers that the next ship does not.
        return curShipSpec.AvailableUpgrades.Where(u => !nextShipSpec.AvailableUpgrades.Contains(u)).ToList();
    }

    // cities/harbours related
    //////////////////////////
    public void SetCityAsVisited(CityDB.CityID city) {
        // First throws if the city is not in the harbor list.
        CityHarbor cityHarbor = gameDB.CityHarbors.Cities.First(c => c.City == city);
        cityHarbor.Visited = true;
    }

    public bool HasCaptainToLevelUp() {
        // Uses the same three checks as HasCaptainPointsUnassigned but always returns false during
        // the tutorial.
        return !gameDB.Tutorial && (GetCaptainPointsLeftToAssign() > 0 || GetCaptainSkillPointsSpent() < GetCaptainMaxSkillPoints() || gameDB.Captain.ActiveSkills.Count < GetCaptainSkillSlots());
    }

    // Select Name Screen
    ////////////////////////
    public bool IsCaptainNameSet() {
        // A null or empty name counts as not set.
        return !String.IsNullOrEmpty(gameDB.Captain.Name);
    }

    public bool CanCrewMemberChooseClass(CrewMember member) {
        // Only cabin boys above level 0 may choose a class.
        return member.Class == CrewClassDB.ClassType.CabinBoy && DBUtils.Instance.GetCrewMemberLevel(member) > 0;
    }
    public bool CanCrewMemberChooseSkillBranch(CrewMember member) {
        // Requires that no branch has been chosen yet, that the member is not a cabin boy, and
        // that the level is above 1.
        return member.ActiveBranch == SkillsDB.SkillType.NoSkill && member.Class != CrewClassDB.ClassType.CabinBoy && DBUtils.Instance.GetCrewMemberLevel(member) > 1;
    }
    public bool IsCrewMemberWithoutObject(CrewMember member) {
        // True only when the member holds nothing and at least one unlocked object is free to
        // give.
        return member.OwnedObject == ObjectsDB.ObjectType.NoObject && DBUtils.Instance.GetUnassignedObjects().Count > 0;
    }

    // Naval Battle utils
    public List<Vector2> GetCountryLandSpots(CrewMember member) {
        // Positions of the safe dock slots whose nation list includes the member's nationality.
        return gameStaticDB.SafeDocks.Slots.Slinq().Where(s => s.Nations.Contains(member.Nationality)).Select(s => s.Position).ToList();
    }
    public List<Vector2> GetRandomLandSpots() {
        return gameStaticDB.SafeDocks.Slots.Slinq().Select(s => s.Position).ToList();
    }
    public List<Vector2> GetRandomSeaSpots() {
        // The center of every sea cell from the sea areas manager.
        return seaAreasManager.GetSeaCells().Select(s => GraphData.Grid.GetCellCenter(s)).ToList();
    }
    public List<CrewMember> GetMemberOfNationality(NationDB.NationType nation) {
        return gameDB.GetHiredCrewMembers().Slinq().Where(m => m.Nationality == nation).ToList();
    }
    public List<int> GetMemberOfVipStatus(CrewMember.VipType vipStatus) {
        // Crew IDs with the given status. The captain is added as -1 when it matches too.
        List<int> memberIds = gameDB.GetHiredCrewMembers().Slinq().Where(m => m.VipStatus == vipStatus).Select(m => m.ID).ToList();
        if (gameDB.Captain.VipStatus == vipStatus) {
            memberIds.Add(-1);
        }
        return memberIds;
    }

    public void SetMemberVipStatus(int memberID, CrewMember.VipType vipStatus) {
        // Index -1 targets the captain.
        if (memberID == -1) {
            gameDB.Captain.VipStatus = vipStatus;
        } else {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberID);
            member.VipStatus = vipStatus;
        }
    }
    public void SetMembersVipStatus(List<int> memberID, CrewMember.VipType vipStatus) {
        memberID.ForEach(m => SetMemberVipStatus(m, vipStatus));
    }

    public string GetVipName() {
        // Hired crew are checked before the captain, so a VIP crew member's name wins. An empty
        // string comes back when nobody is VIP.
        CrewMember vipCrewer = gameDB.GetHiredCrewMembers().FirstOrDefault(m => m.VipStatus == CrewMember.VipType.Vip);
        if (vipCrewer != null) {
            return vipCrewer.Name;
        }
        if (gameDB.Captain.VipStatus == CrewMember.VipType.Vip) {
            return gameDB.Captain.Name;
        }
        // this is a data error
        return String.Empty;
    }

    // winds
    public WindsManager.Intensity GetCurrentWindIntensity() {
        // Falls back to normal intensity before any wind exists.
        if (windsManager.LastWind == null) {
            return WindsManager.Intensity.NormalWind;
        }
        return windsManager.LastWind.Intensity;
    }
    public WindsManager.SailingStatus GetCurrentWindSailingStatus() {
        if (windsManager.LastWind == null) {
            // Falls back to windward before any wind exists. Otherwise the ship's heading vector
            // is turned into a wind direction and compared with the wind.
            return WindsManager.SailingStatus.Windward;
        }
        WindsManager.Direction shipDir = windsManager.GetDirectionFromVector(ShipNavigation.GetDirection());
        return windsManager.GetSailingStatus(windsManager.LastWind.Direction, shipDir);
    }
    public void ChangeCurrentWindIntensity(WindsManager.Intensity intensity, int days) {
        // Does nothing when there is no current wind to override.
        if (windsManager.LastWind == null) {
            return;
        }
        windsManager.LastWind.Intensity = intensity;
        ForcedWind forced = new ForcedWind();
        forced.IDWind = windsManager.LastWind.IDWind;
        forced.Intensity = intensity;
        // The forced wind lasts until the start of the day that is days after now. For example,
        // with days = 2 at midday, it ends at second 0 two days later.
        TimeStamp end = Utils.AddDays(gameDB.CurrentTime, days);
        end.DaySeconds = 0f;
        forced.DateEnd = end;
        windsManager.ForcedWinds.Add(forced);
    }

    // visibility graph utils
    ////////////////

    public bool GetCityFromPosition(Vector2 pos, out CityDB.CityID city, out int index) {
        float distance;
        // The IDs of built safe docks are passed along so the nearest-node search can consider
        // them as well.
        List<int> cityIndices = gameDB.NonCityHarbors.Harbors.Slinq().Where(h => h.City == CityDB.CityID.CustomSafeDock).Select(h => h.IDSafeDock).ToList();
        CityNode minNode = GraphData.GetCloserCityNode(pos, cityIndices, out distance);
        // A node counts only when it is closer than MaxDistanceFromCity. Otherwise the out values
        // are NoCity and 0.
        if (distance < GraphData.MaxDistanceFromCity) {
            city = minNode.City;
            index = minNode.IDSafeDock;
            return true;
        }
        city = CityDB.CityID.NoCity;
        index = 0;
        return false;
    }

    public Vector2 GetCityPosition(CityDB.CityID city, int safeDockID = -1) {
        // The default safeDockID of -1 is passed through as is.
        return GraphData.GetCityPosition(city, safeDockID);
    }

    public bool IsGameFinished() {
        // The game ends when main quest number 10 is Completed. First throws if that quest is not
        // among the active quests.
        return gameDB.ActiveQuests.Quests.First(q => q.Type == QuestsSpecsDB.QuestType.MainQuest && q.Number == 10).Status == QuestsSpecsDB.QuestStatusType.Completed;
    }

    public StoredEventInstance GetEventHappened(EventsData.StoredEvent eventType, int IDRef) {
        // Keeps events of this type and reference whose day difference from the current time is
        // under 4.0. The first such event is returned, or null if there is none.
        List<StoredEventInstance> eventsEncountered = gameDB.GameplayEventsHappened.EventsHappened
            .Where(e => e.EventType == eventType && e.IDRef == IDRef && Utils.GetDaysDifference(gameDB.CurrentTime, e.Time) < 4.0f).ToList();
        if (eventsEncountered.Count > 0) {
            return eventsEncountered[0];
        }
        return null;
    }

    public List<StoredEventInstance> GetEventHappened(EventsData.StoredEvent eventType) {
        // Returns every stored event of the type, with no age limit.
        return gameDB.GameplayEventsHappened.EventsHappened.Where(e => e.EventType == eventType).ToList();
    }
}
