/*
 * Gathers game-state helpers: captain skill points and the rules for unlocking and slotting
 * skills, crew names and classes, creating legendary creatures, shipwrecks, map modifiers and
 * trivial quests, merchant and shipwright prices, date strings, compartment bonus values and dice
 * point totals. Each method reads fixed data from gameStaticDB and reads or changes the saved game
 * in gameDB. The creature and shipwreck makers share one pattern: they pick from static tables,
 * leave out entries already listed as used, and clear the used list once every entry has been
 * taken. Most member-based methods treat an index or ID of -1 as the captain.
 */
using UnityEngine;
using Smooth.Delegates;
using System;
using System.Linq;
using System.Collections.Generic;
using Smooth.Slinq;

public partial class DBUtils : Singleton<DBUtils>
{
	/// <summary>
	/// Adds the cost of every skill the captain has unlocked; CanSkillBeUnlocked compares this
	/// total plus the next skill's cost against GetCaptainMaxSkillPoints.
	/// </summary>
	public int GetCaptainSkillPointsSpent()
	{
		int points = 0;
		foreach (SkillsDB.SkillLevelType skill in gameDB.Captain.UnlockedSkills)
		{
			points += GetSkillCost(skill);
		}
		return points;
	}

	/// <summary>
	/// One point per level after the first: level 1 gives 0 points, level 5 gives 4.
	/// </summary>
	public int GetCaptainMaxSkillPoints()
	{
		return GetCaptainLevel() - 1;
	}

	public int GetCaptainSkillSlots()
	{
		// Gives the same count as GetPersonTotalSkillNumber(-1), which CanSkillBeActivated uses as
		// the upper bound for slot indexes.
		return gameStaticDB.CaptainInfo.GetSkillsNumberFromLevel(DBUtils.Instance.GetCaptainLevel());
	}

	/// <summary>
	/// memberIndex is a crew member ID passed to GetCrewMemberFromID, not a position in HiredCrew;
	/// -1 returns the captain's class name from static data.
	/// </summary>
	public string GetMemberClass(int memberIndex)
	{
		if (memberIndex == -1)
		{
			return gameStaticDB.CaptainInfo.ClassName;
		}
		else
		{
			CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
			CrewClassDB classDB = gameStaticDB.GetClassFromType(member.Class);
			return classDB.ClassName;
		}
	}

	/// <summary>
	/// As in GetMemberClass, the argument is a crew member ID and -1 selects the captain.
	/// </summary>
	public string GetMemberName(int memberIndex)
	{
		if (memberIndex == -1)
		{
			return gameDB.Captain.Name;
		}
		else
		{
			CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
			return member.Name;
		}
	}

	public void OnEnterHarbor()
	{
		// Only the harbor crew update is skipped in the tutorial; the visit time, visited city and
		// morale reset run in every case.
		if (!gameDB.Tutorial)
		{
			UpdateCrewInHarbor();
		}
		gameDB.LastCityVisitedTime = new TimeStamp(gameDB.CurrentTime);
		SetCityAsVisited(gameDB.CurrentCity);
		gameDB.Crew.ResetMoraleModifiers();
	}

	public CreatureOnModifier AddLegendaryCreature()
	{
		//ARE PLACE
		List<SeaArea> allowedSeaAreas = gameStaticDB.SeaAreas.SeaAreas.Where(s => s.AvailableForLegendaryCreature).ToList();
		// Compares counts only: once the used list is as long as the allowed list it is cleared,
		// so every allowed area can be picked again.
		if (allowedSeaAreas.Count == gameDB.Modifiers.LegendaryCreature.UsedSeaAreas.Count)
		{
			gameDB.Modifiers.LegendaryCreature.UsedSeaAreas.Clear();
		}
		// Drops areas used by earlier creatures, so areas repeat only after a full rotation.
		allowedSeaAreas.RemoveAll(a => gameDB.Modifiers.LegendaryCreature.UsedSeaAreas.Contains(a.Area));
		SeaArea seaArea = Utils.GetRandomListElement(allowedSeaAreas);

		//NAME
		string firstName = Utils.GetRandomArrayElement(seaArea.WhaleNamePrefixes);
		// Last names always come from the English language entry, whatever language is in use.
		string[] allowedLastNames = gameStaticDB.Languages.Slinq().First(l => l.Language == LanguageDB.LanguageType.English).Names;
		List<string> availableNames = allowedLastNames.ToList();
		// Used names are stored as indexes into allowedLastNames, not as strings. With 5 names and
		// UsedNames {0, 3}, the candidates are the names at indexes 1, 2 and 4; with all 5 used,
		// the list is cleared and all 5 stay candidates.
		if (allowedLastNames.Length == gameDB.Modifiers.LegendaryCreature.UsedNames.Count)
		{
			gameDB.Modifiers.LegendaryCreature.UsedNames.Clear();
		}
		else
		{
			// IndexOf returns the first match, so duplicate names in the table share one index.
			availableNames = availableNames.Slinq().Where(n => !gameDB.Modifiers.LegendaryCreature.UsedNames.Contains(availableNames.IndexOf(n))).ToList();
		}
		string lastName = Utils.GetRandomListElement(availableNames);
		CreatureOnModifier newCreature = new CreatureOnModifier();
		newCreature.ID = Utils.GetFirstAvailableInt(gameDB.Modifiers.LegendaryCreature.Creatures.Select(c => c.ID).ToArray());
		newCreature.Name = firstName + " " + lastName;

		//TYPE
		List<EnemiesDB.EnemyCategory> allowedTypes = Enum.GetValues(typeof(EnemiesDB.EnemyCategory)).Cast<EnemiesDB.EnemyCategory>().Slinq().Where(w => DBUtils.Instance.IsWhale(w)).ToList();
		newCreature.CreatureType = Utils.GetRandomListElement(allowedTypes);

		//POSITION
		newCreature.SeaArea = seaArea.Area;
		// Looks up the navigation area that matches the chosen sea area and places the creature on
		// a random Sea cell inside it.
		AreaNavigationInfo areaInfo = seaAreasManager.Areas.Slinq().First(a => a.SeaArea == newCreature.SeaArea);
		GridCell pos = Utils.GetRandomListElement(areaInfo.Cells.Slinq().Where(t => t.CellType == GridCell.GridCellType.Sea).ToList());
		newCreature.Cell = pos.ToMapTileDB();

		// -1 means no map modifier yet; CreateLegendaryCreatureModifier replaces it with the
		// modifier's ID.
		newCreature.IDModifier = -1;

		gameDB.Modifiers.LegendaryCreature.Creatures.Add(newCreature);
		// The name index and area are recorded only after the creature is stored, so the next call
		// leaves out both.
		gameDB.Modifiers.LegendaryCreature.UsedNames.Add(System.Array.IndexOf(allowedLastNames, lastName));
		gameDB.Modifiers.LegendaryCreature.UsedSeaAreas.Add(seaArea.Area);

		return newCreature;
	}

	/// <summary>
	/// Rotates shipwreck names by NameDB.ID, in the same way as creature names. When all 3 of 3
	/// names are used, the list is cleared, any of the 3 can be picked, and the used list becomes
	/// just the one picked.
	/// </summary>
	public string GetAvailableShipName()
	{
		List<NameDB> allowed = new List<NameDB>(gameStaticDB.OtherNames.ShipwreckNames);
		if (gameStaticDB.OtherNames.ShipwreckNames.Length == gameDB.Modifiers.Shipwrecks.UsedNames.Count)
		{
			gameDB.Modifiers.Shipwrecks.UsedNames.Clear();
		}
		else
		{
			allowed.RemoveAll(p => gameDB.Modifiers.Shipwrecks.UsedNames.Contains(p.ID));
		}
		NameDB randomName = Utils.GetRandomListElement(allowed);
		gameDB.Modifiers.Shipwrecks.UsedNames.Add(randomName.ID);
		return randomName.Name;
	}

	public ShipwreckOnModifier AddShipwreck(CityDB.CityID startCity)
	{
		ShipwreckOnModifier newShipwreck = new ShipwreckOnModifier();
		newShipwreck.ID = Utils.GetFirstAvailableInt(gameDB.Modifiers.Shipwrecks.Shipwrecks.Select(s => s.ID).ToArray());
		// The name is chosen and marked as used before the destination check, so a call that
		// returns null still takes a name from the rotation.
		newShipwreck.Name = GetAvailableShipName();
		// The destination is always a city other than the start city; with no other harbor city
		// no shipwreck is made.
		List<CityDB.CityID> destAvailableCities = gameDB.CityHarbors.Cities.Slinq().Where(c => c.City != startCity).Select(c => c.City).ToList();
		if (destAvailableCities.Count == 0)
			return null;
		newShipwreck.Destination = Utils.GetRandomListElement(destAvailableCities);
		
		// IDModifier stays -1 here; CreateShipwreckModifier does not set it.
		newShipwreck.IDModifier = -1;
		
		gameDB.Modifiers.Shipwrecks.Shipwrecks.Add(newShipwreck);

		return newShipwreck;
	}

	/// <summary>
	/// The caller supplies the name and destination, so this does not touch the shipwreck name
	/// rotation or the harbor list.
	/// </summary>
	public ShipwreckOnModifier AddQuestShipwreck(CityDB.CityID startCity, CityDB.CityID endCity, string name)
	{
		ShipwreckOnModifier newShipwreck = new ShipwreckOnModifier();
		newShipwreck.ID = Utils.GetFirstAvailableInt(gameDB.Modifiers.Shipwrecks.Shipwrecks.Select(s => s.ID).ToArray());
		newShipwreck.Name = name;
		newShipwreck.IDModifier = -1;
		newShipwreck.Destination = endCity;
		gameDB.Modifiers.Shipwrecks.Shipwrecks.Add(newShipwreck);
		return newShipwreck;
	}

	/// <summary>
	/// Stores a new modifier at the centre of the cell with zero direction. It is visible, but not
	/// yet visible or spotted through fog of war.
	/// </summary>
	public Modifier CreateModifierDB(GridCell modCell, ModifierInfo.ModifierType modType)
	{
		Modifier newMod = new Modifier();
		newMod.ID = Utils.GetFirstAvailableInt(gameDB.Modifiers.Modifiers.Slinq().Select(m => m.ID).ToList().ToArray());
		newMod.Type = modType;
		newMod.Position = GraphData.Grid.GetCellCenter(modCell);
		newMod.Direction = Vector2.zero;
		newMod.Visible = true;
		newMod.FogOfWarVisible = false;
		newMod.FogOfWarSpotted = false;
		gameDB.Modifiers.Modifiers.Add(newMod);
		return newMod;
	}
	
	public Modifier CreateLegendaryCreatureModifier(CreatureOnModifier creature)
	{
		// Goes through ModifiersManager, then links the creature to the new modifier by storing
		// its ID in the creature record.
		Modifier newMod = ModifiersManager.CreateModifier(GraphData.Grid.GetCellFromMapTile(creature.Cell), ModifierInfo.ModifierType.SpecialCreatureArea);
		
		creature.IDModifier = newMod.ID;
		
		return newMod;
	}
	
	public Modifier CreateShipwreckModifier(GridCell cell)
	{
		Modifier newMod = ModifiersManager.CreateModifier(cell, ModifierInfo.ModifierType.Shipwreck);
		
		return newMod;
	}

	public Modifier CreateQuestShipwreckModifier(GridCell cell)
	{
		Modifier newMod = ModifiersManager.CreateModifier(cell, ModifierInfo.ModifierType.QuestShipwreck);

		return newMod;
	}

	/// <summary>
	/// eventID must be an integer string, because int.Parse throws on anything else. The Quest and
	/// TrivialQuest get separate IDs, and quest.IDRef links the two.
	/// </summary>
	public void CreateTrivialQuest(CrewMember member, TrivialQuest.TrivialQuestType questType, string eventID)
	{
		Quest quest = new Quest();
		quest.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.Quests.Select(q => q.ID).ToArray());
		quest.Type = QuestsSpecsDB.QuestType.Trivial;
		quest.Status = QuestsSpecsDB.QuestStatusType.Available;
		quest.City = CityDB.CityID.NoCity;
		quest.Step = 0;
		quest.Number = int.Parse(eventID);

		TrivialQuest trivialQuest = new TrivialQuest();
		trivialQuest.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.TrivialQuests.Select(q => q.ID).ToArray());

		List<Vector2> allowedSpots = null;
		// The quest type picks the pool of candidate positions: land tied to the member for
		// CountryLand, random land, or random sea.
		switch (questType)
		{
			case TrivialQuest.TrivialQuestType.CountryLand:
				allowedSpots = GetCountryLandSpots(member);
				break;
			case TrivialQuest.TrivialQuestType.RandomLand:
				allowedSpots = GetRandomLandSpots();
				break;
			case TrivialQuest.TrivialQuestType.RandomSea:
				allowedSpots = GetRandomSeaSpots();
				break;
		}
		trivialQuest.Position = Utils.GetRandomListElement(allowedSpots);
		quest.IDRef = trivialQuest.ID;
		// Title and description come from the first Trivial quest spec, using its NotCompleted
		// strings. When a string holds format placeholders, they are filled with the VIP name.
		string title = gameStaticDB.QuestSpecs.Specs.First(s => s.Type == QuestsSpecsDB.QuestType.Trivial).Strings.First(s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
		if (title.GetParameterCount() > 0)
		{
			title = string.Format(title, DBUtils.Instance.GetVipName());
		}
		quest.Title = title;
		string description = gameStaticDB.QuestSpecs.Specs.First(s => s.Type == QuestsSpecsDB.QuestType.Trivial).Strings.First(s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		if (description.GetParameterCount() > 0)
		{
			description = string.Format(description, DBUtils.Instance.GetVipName());
		}
		quest.Description = description;
		
		// Both records are stored before the status is changed to Going and the acceptance stat is
		// recorded.
		gameDB.ActiveQuests.Quests.Add(quest);
		gameDB.ActiveQuests.TrivialQuests.Add(trivialQuest);
		
		questManager.ChangeQuestStatus(quest, QuestsSpecsDB.QuestStatusType.Going);

		Stats.AddQuestStat(QuestEventStat.QuestEventType.Accepted, quest);
	}

	public void RemoveAllTrivialQuests()
	{
		// Matching quests are collected into a separate list first, so the removal loop does not
		// walk ActiveQuests.Quests itself, which RemoveQuest may change.
		List<Quest> questsToRemove = gameDB.ActiveQuests.Quests.Slinq().Where(q => q.Type == QuestsSpecsDB.QuestType.Trivial).ToList();
		questsToRemove.ForEach(q => { questManager.RemoveQuest(q); });
	}

	public int GetHiredCrewIndexFromID(int ID)
	{
		// Turns a crew ID into its position in HiredCrew, the index type that GetHiredMember and
		// the skill methods expect.
		return gameDB.HiredCrew.IndexOf(ID);
	}

	public int GetMerchantResourceBaseBuyPrice(ShipDB.ResourceType resource, CityDB.CityID city)
	{
		CityDB cityDB = gameStaticDB.Cities.Slinq().First(c => c.City == city);
		ResourceInfo resourceInfo = gameStaticDB.Resources.Resources.Slinq().First(r => r.ResourceType == resource);
		// MerchantLevel counts from 1 while BuyPrices counts from 0: a level-1 merchant reads
		// BuyPrices[0].
		int basePrice = resourceInfo.BuyPrices[cityDB.MerchantLevel - 1];
		return basePrice;
	}

	public int GetMerchantResourceBuyPrice(ShipDB.ResourceType resource, CityDB.CityID city)
	{
		float blackMarketBonus = IsSkillActive(SkillsDB.SkillLevelType.BlackMarket) ? gameStaticDB.Skills.BlackMarketPriceBonus : 0.0f;
		// The BlackMarket skill raises the price: a base of 100 with a bonus of 0.2 rounds to 120.
		return Mathf.RoundToInt(GetMerchantResourceBaseBuyPrice(resource, city) * (1.0f + blackMarketBonus));
	}

	public int GetMerchantResourceSellPrice(ShipDB.ResourceType resource, CityDB.CityID city)
	{
		// The sell price is built on the buy price, black market markup included: 120 times a
		// ratio of 0.5 gives 60.
		return Mathf.RoundToInt(GetMerchantResourceBuyPrice(resource, city) * gameStaticDB.Ships.BuySellResourcesPriceRatio);
	}

	public int GetMerchantResourcePrice(int barrelsBought, ShipDB.ResourceType resource, CityDB.CityID city)
	{
		// The sign of barrelsBought picks the price. Buying 4 at 120 gives 480, selling (-3) at 60
		// gives -180, and 0 gives 0.
		if (barrelsBought >= 0)
		{
			return GetMerchantResourceBuyPrice(resource, city) * barrelsBought;
		}
		else
		{
			return GetMerchantResourceSellPrice(resource, city) * barrelsBought;
		}
	}
	
	/// <summary>
	/// index points into Shipwright.Ships. The cost is the new ship's marked-up price minus a share
	/// of the current ship's price: 1000 * 1.2 - 400 * 0.5 = 1000. The result goes negative when
	/// the refund is larger.
	/// </summary>
	public int GetAvailableShipCost(int index)
	{
		List<AvailableShip> ships = gameDB.Shipwright.Ships;
		ShipTypeDB type = gameStaticDB.Ships.GetShipType(ships[index].Ship);
		float blackMarketBonus = IsSkillActive(SkillsDB.SkillLevelType.BlackMarket) ? gameStaticDB.Skills.BlackMarketPriceBonus : 0.0f;
		ShipTypeDB playerShipType = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
		float refund = playerShipType.BasePrice * gameStaticDB.Ships.SellingShipPriceRatio;
		return Mathf.RoundToInt(type.BasePrice * (1.0f + blackMarketBonus) - refund);
	}

	public void RemoveSickStates(int memberIndex)
	{
		// Every state type that IsSickState accepts is set to false for the member, whether or not
		// it was set.
		CrewStateSpecsDB.CrewStateType[] states = (CrewStateSpecsDB.CrewStateType[])Enum.GetValues(typeof(CrewStateSpecsDB.CrewStateType));
		List<CrewStateSpecsDB.CrewStateType> sickStates = states.Slinq().Where(s => CrewStateSpecsDB.IsSickState(s)).ToList();
		sickStates.ForEach(s => {
			SetState(memberIndex, s, false);
		});
	}
	
	/// <summary>
	/// Works only for hired crew and only once. A member who already has a branch, or the captain
	/// (-1), gets false and nothing changes.
	/// </summary>
	public bool UnlockBranch(int hiredMemberIndex, SkillInfo branchToUnlock)
	{
		if (hiredMemberIndex != -1)
		{
			CrewMember crewMember = gameDB.GetHiredMember(hiredMemberIndex);
			if (crewMember.ActiveBranch == SkillsDB.SkillType.NoSkill)
			{
				crewMember.ActiveBranch = branchToUnlock.Skill;
				
				UpdateCrewMemberCombatDices(crewMember);
				
				return true;
			}
		}
		
		return false;
	}

	public bool UnlockSkill(int hiredMemberIndex, SkillLevelInfo skillToUnlock)
	{
		// Only the captain can unlock here. unlockedSkills is the captain's live list, so adding
		// to it changes the saved game directly.
		if (hiredMemberIndex == -1)
		{
			List<SkillsDB.SkillLevelType> unlockedSkills = GetPersonUnlockedSkills(hiredMemberIndex);
			if (skillToUnlock == null)
			{
				return false;
			}
			else if (CanSkillBeUnlocked(hiredMemberIndex, skillToUnlock))
			{
				unlockedSkills.Add(skillToUnlock.SkillLevel);
				return true;
			}
		}
		
		return false;
	}

	public bool AssignSkill(int hiredMemberIndex, int slotIndex, SkillLevelInfo skillToActivate)
	{
		// Only the captain (-1) has slots, and slot -1 is refused before any other check.
		if (hiredMemberIndex != -1 || slotIndex == -1)
		{
			return false;
		}
		
		if (skillToActivate != null && CanSkillBeActivated(hiredMemberIndex, skillToActivate, slotIndex))
		{
			// Reuses the entry already in the slot, overwriting its skill, or creates one. Sick
			// states are cleared only when a new entry is created.
			AssignedSkill assignment = gameDB.Captain.ActiveSkills.Slinq().FirstOrDefault(s => s.Slot == slotIndex);
			if (assignment == null)
			{
				assignment = new AssignedSkill();
				gameDB.Captain.ActiveSkills.Add(assignment);
				RemoveSickStates(hiredMemberIndex == -1 ? -1 : gameDB.HiredCrew[hiredMemberIndex]);
			}
			assignment.Slot = slotIndex;
			assignment.Skill = skillToActivate.SkillLevel;
			
			UpdateCaptainCombatDices();
			
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// A crew member passes whenever no branch is chosen, and skillLevel is not looked at. The
	/// captain must also pass the popup check, have enough points, not own the skill yet, and keep
	/// tree order.
	/// </summary>
	public bool CanSkillBeUnlocked(int hiredMemberIndex, SkillLevelInfo skillLevel)
	{
		if (hiredMemberIndex != -1)
		{
			CrewMember crewMember = gameDB.GetHiredMember(hiredMemberIndex);
			//has the crew member unlocked a special skill?
			return crewMember.ActiveBranch == SkillsDB.SkillType.NoSkill;
		}
		
		if (!popupManager.CanLevelUpCaptain())
		{
			return false;
		}
		
		List<SkillsDB.SkillLevelType> unlockedSkills = GetPersonUnlockedSkills(hiredMemberIndex);
		int available = GetCaptainMaxSkillPoints();
		//does the person have skill points to spend?
		if (GetCaptainSkillPointsSpent() + GetSkillCost(skillLevel.SkillLevel) > available)
		{
			return false;
		}
		//is the skill already unlocked?
		if (unlockedSkills.Contains(skillLevel.SkillLevel))
		{
			return false;
		}
		//are the previous skills unlocked?
		for (int i=0;i<3;i++)
		{
			SkillLevelInfo skillLevelInfo = gameStaticDB.Skills.GetSkillLevel(skillLevel.Skill, i);
			if (i < skillLevel.Level && !unlockedSkills.Contains(skillLevelInfo.SkillLevel))
			{
				return false;
			}
			//is skill deeper in branch unlocked? (don't allow unlocking something lower in a tree, where deeper levels are already unlocked)
			if (i > skillLevel.Level && unlockedSkills.Contains(skillLevelInfo.SkillLevel))
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Captain only. The slot must fall in [0, slot count), and the skill must be unlocked and not
	/// sit in any slot, including the slot being filled.
	/// </summary>
	public bool CanSkillBeActivated(int hiredMemberIndex, SkillLevelInfo skillLevel, int slotIndex)
	{
		if (hiredMemberIndex != -1)
		{
			return false;
		}
		
		if (!popupManager.CanLevelUpCaptain())
		{
			return false;
		}
		
		if (slotIndex == -1 || slotIndex >= GetPersonTotalSkillNumber(hiredMemberIndex))
		{
			return false;
		}
		
		List<SkillsDB.SkillLevelType> unlockedSkills = GetPersonUnlockedSkills(hiredMemberIndex);
		List<SkillsDB.SkillLevelType> activeSkills = GetCaptainActiveSkills();
		
		//has the person unlocked the skill?
		if (!unlockedSkills.Contains(skillLevel.SkillLevel))
		{
			return false;
		}
		//is the skill already active?
		if (activeSkills.Contains(skillLevel.SkillLevel))
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Refuses the captain and any member who already has a branch. The branch's class must equal
	/// the Class argument.
	/// </summary>
	public bool CanBranchBeUnlocked(int hiredMemberIndex, SkillsDB.SkillType branch, CrewClassDB.ClassType Class)
	{
		if (hiredMemberIndex == -1)
		{
			return false;
		}
		
		CrewMember crewMember = gameDB.GetHiredMember(hiredMemberIndex);
		//has the crew member unlocked a special skill?
		if (crewMember.ActiveBranch != SkillsDB.SkillType.NoSkill)
		{
			return false;
		}
		
		SkillInfo specifiedSkill = gameStaticDB.Skills.GetSkill(branch);
		//is the skill of the right class?
		if (specifiedSkill.Class != Class)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// The captain's result is the saved list itself, so changes persist, which UnlockSkill relies
	/// on. A crew member's result is a new list built from GetActiveSkills, so changing it leaves
	/// the member unchanged.
	/// </summary>
	public List<SkillsDB.SkillLevelType> GetPersonUnlockedSkills(int hiredMemberIndex)
	{
		List<SkillsDB.SkillLevelType> unlockedSkills;
		
		if (hiredMemberIndex == -1)
		{
			unlockedSkills = gameDB.Captain.UnlockedSkills;
		}
		else
		{
			CrewMember member = gameDB.GetHiredMember(hiredMemberIndex);
			unlockedSkills = new List<SkillsDB.SkillLevelType>(GetActiveSkills(member));
		}
		
		return unlockedSkills;
	}

	/// <summary>
	/// The argument is a crew member ID, unlike GetPersonUnlockedSkills, which takes a HiredCrew
	/// index.
	/// </summary>
	public List<SkillsDB.SkillLevelType> GetMemberActiveSkills(int ID)
	{
		if (ID == -1)
		{
			return GetCaptainActiveSkills();
		}
		else
		{
			return GetActiveSkills(gameDB.Crew.GetCrewMemberFromID(ID)).ToList();
		}
	}

	public List<SkillsDB.SkillLevelType> GetCaptainActiveSkills()
	{
		return gameDB.Captain.ActiveSkills.Select(s => s.Skill).ToList();
	}

	/// <summary>
	/// The slot count depends on level, read from the captain table or the crew table.
	/// </summary>
	public int GetPersonTotalSkillNumber(int hiredMemberIndex)
	{
		if (hiredMemberIndex == -1)
		{
			return gameStaticDB.CaptainInfo.GetSkillsNumberFromLevel(DBUtils.Instance.GetCaptainLevel());
		}
		else
		{
			CrewMember member = gameDB.GetHiredMember(hiredMemberIndex);
			return gameStaticDB.CrewInfo.GetSkillsNumberFromLevel(DBUtils.Instance.GetCrewMemberLevel(member));
		}
	}

	public bool IsSkillUnlocked(int hiredMemberIndex, SkillsDB.SkillLevelType skillLevel)
	{
		return GetPersonUnlockedSkills(hiredMemberIndex).Contains(skillLevel);
	}

	public bool IsCaptainSkillActive(SkillsDB.SkillLevelType skillLevel)
	{
		return GetCaptainActiveSkills().Contains(skillLevel);
	}

	public string GetFullDateString(TimeStamp date)
	{
		// MonthNames is indexed by date.Month and DaySuffixes by date.Day as given, so both tables
		// must cover every value these fields take.
		return gameStaticDB.CalendarInfo.MonthNames[date.Month] + " " + date.Day + gameStaticDB.CalendarInfo.DaySuffixes[date.Day] + ", " + date.Year;
	}

	public string GetShortDateString(TimeStamp date)
	{
		// Uses the first three letters of the month name; Substring throws for a name shorter than
		// three characters.
		return gameStaticDB.CalendarInfo.MonthNames[date.Month].Substring(0, 3) + " - " + date.Day + gameStaticDB.CalendarInfo.DaySuffixes[date.Day] + " - " + date.Year;
	}

	/// <summary>
	/// Returns a boxed bonus, or int.MaxValue when the condition fails or the compartment is not
	/// listed. The sick bay returns the medic level only when it is above 0.
	/// </summary>
	public object GetCompartmentOptionalParameterValue(ShipsDB.ShipCompartmentType compartment)
	{
		switch (compartment)
		{
			case ShipsDB.ShipCompartmentType.SickBaySick:
				int medicLevel = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.SickBayMedic);
				if (medicLevel > 0)
				{
					return medicLevel;
				}
				break;
			case ShipsDB.ShipCompartmentType.Forecastle:
				if (IsSkillActive(SkillsDB.SkillLevelType.HaveSomeRest))
				{
					return gameStaticDB.Skills.HaveSomeRestForecastleHealthBonus;
				}
				break;
			case ShipsDB.ShipCompartmentType.Quarterdeck:
				if (IsSkillActive(SkillsDB.SkillLevelType.WindsRider))
				{
					return gameStaticDB.Skills.WindsRiderNavigationSpeedBonus;
				}
				break;
			case ShipsDB.ShipCompartmentType.TryWorks:
				if (IsSkillActiveInMembers(GetMembersInComparment(ShipsDB.ShipCompartmentType.TryWorks), SkillsDB.SkillLevelType.MasterBoiler))
				{
					return gameStaticDB.Skills.MasterBoilerOilBonus;
				}
				break;
		}

		return int.MaxValue;
	}

	/// <summary>
	/// Multiplies the best working skill level by a factor for each compartment. The crow's nest
	/// uses a fixed 0.01, so level 3 gives 0.03, and the cannon factor is scaled by 0.01. Unlisted
	/// compartments get int.MaxValue.
	/// </summary>
	public object GetCompartmentMannedParameterValue(ShipsDB.ShipCompartmentType compartment)
	{
		int level = GetMaxWorkingSkillLevelInCompartment(compartment);

		switch (compartment)
		{
			case ShipsDB.ShipCompartmentType.CaptainsCabin:
				return gameStaticDB.Ships.CaptainsCabinOilSellBonus * level;
			case ShipsDB.ShipCompartmentType.Quarterdeck:
				return gameStaticDB.Ships.QuarterdeckSpeedBonus * level;
			case ShipsDB.ShipCompartmentType.Hold:
				return gameStaticDB.Ships.HoldBaseShipHealthRegen * level;
			case ShipsDB.ShipCompartmentType.Caboose:
				return gameStaticDB.Ships.CabooseBaseMoraleBonus * level;
			case ShipsDB.ShipCompartmentType.TryWorks:
				return gameStaticDB.Ships.TryWorksOilBonus * level;
			case ShipsDB.ShipCompartmentType.CrowsNest:
				return 0.01f * level;
			case ShipsDB.ShipCompartmentType.Cannon:
				return 0.01f * gameStaticDB.Ships.CannonPirateSpeedBonusPerLevel * level;
		}

		return int.MaxValue;
	}

	/// <summary>
	/// The captain's dice comes from GetCombatDice2 and a crew member's from CombatDice2, both
	/// keyed by crew ID with -1 for the captain.
	/// </summary>
	public NewCombatDice GetMemberAttackDice(int ID)
	{
		if (ID == -1)
		{
			return gameDB.Captain.GetCombatDice2();
		}
		else
		{
			return gameDB.Crew.GetCrewMemberFromID(ID).CombatDice2;
		}
	}

	public int GetDicePointsToAssign(CrewMember member)
	{
		int level = GetCrewMemberLevel(member);
		CrewClassDB classDB = gameStaticDB.Classes.Slinq().First(c => c.Class == member.Class);
		return classDB.GetDicePointsFromLevel(level);
	}

	/// <summary>
	/// Matches GetDicePointsToAssign but reads the second level table, GetDicePointsFromLevel2.
	/// </summary>
	public int GetDicePointsToAssign2(CrewMember member)
	{
		int level = GetCrewMemberLevel(member);
		CrewClassDB classDB = gameStaticDB.Classes.Slinq().First(c => c.Class == member.Class);
		return classDB.GetDicePointsFromLevel2(level);
	}

	/// <summary>
	/// Counts only Hunting and Sailing faces: faces of Hunting 2, Sailing 1 and another type 3 give
	/// 3.
	/// </summary>
	public int GetDicePoints(CombatAttackDiceFace[] faces)
	{
		int newDicePointsInFaces = 0;
		foreach (CombatAttackDiceFace face in faces)
		{
			//Assign only Hunting (weapon) and Sailing types of faces
			if (face.Face == CombatAttackDice.FaceType.Hunting || face.Face == CombatAttackDice.FaceType.Sailing)
			{
				newDicePointsInFaces += face.Value;
			}
		}
		return newDicePointsInFaces;
	}

	public int GetDicePoints(NewCombatDice dice)
	{
		return GetDicePoints(dice.Faces);
	}

	/// <summary>
	/// For the new dice every face except Empty counts, so faces of 2, 1 and Empty 5 give 3.
	/// </summary>
	public int GetDicePoints(NewCombatDiceFace[] faces)
	{
		int newDicePointsInFaces = 0;
		foreach (NewCombatDiceFace face in faces)
		{
			if (face.Face != NewCombatDice.FaceType.Empty)
			{
				newDicePointsInFaces += face.Value;
			}
		}
		return newDicePointsInFaces;
	}

	public int GetDicePoints(CombatAttackDice dice)
	{
		return GetDicePoints(dice.Faces);
	}
}
