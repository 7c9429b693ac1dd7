#if !UNITY_FLASH

using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Cheats : MonoBehaviour
{
	#region Crew methods

	[CheatParameters(typeof(CrewClassDB.ClassType))]
	public static string HireMember(string Class)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		CrewClassDB.ClassType classType = CrewClassDB.ClassType.CabinBoy;
		if (!Utils.ParsePartialEnum<CrewClassDB.ClassType>(Class, out classType))
			return "Incorrect class name";

		List<CrewMember> availableMembersOfClass = gameDB.Crew.Members.Where(m => m.Ownership == CrewMember.OwnershipType.Available && m.Class == classType).ToList();
		if (availableMembersOfClass.Count == 0)
			return "No " + classType.ToString() + " available at the tavern";

		CrewMember hireable = availableMembersOfClass.GetRandomListElement();
		gameDB.HiredCrew.Add(hireable.ID);
		hireable.Ownership = CrewMember.OwnershipType.Hired;
		Singleton<DBUtils>.Instance.UpdateCrewMemberCombatDice(hireable);
		Singleton<DBUtils>.Instance.UpdateCrewMemberCombatDice2(hireable);
		Singleton<DBUtils>.Instance.UpdateCrewMemberCombatDices(hireable);
		Singleton<DBUtils>.Instance.FixCrewArrangement();
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Member " + hireable.Name + " Hired!";
	}

	[CheatParameters(typeof(string))]
	public static string RemoveMember(string Name)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		CrewMember removable = null;
		List<CrewMember> namedMembersInCrew = gameDB.Crew.Members.Where(m => m.Ownership == CrewMember.OwnershipType.Hired && m.Name.ToLower() == Name.ToLower()).ToList();
		if (namedMembersInCrew.Count > 0)
		{
			removable = namedMembersInCrew.GetRandomListElement();
		}
		else
		{
			List<CrewMember> partialNamedMembersInCrew = gameDB.Crew.Members.Where(m => m.Ownership == CrewMember.OwnershipType.Hired && m.Name.ToLower().StartsWith(Name.ToLower())).ToList();
			if (partialNamedMembersInCrew.Count > 0)
			{
				removable = partialNamedMembersInCrew.GetRandomListElement();
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		gameDB.RemoveMemberFromCrew(removable.ID);
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Member " + removable.Name + " Removed!";
	}

	static CrewMember GetHiredMemberByPartialName(string Name)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		List<CrewMember> namedMembersInCrew = gameDB.Crew.Members.Where(m => m.Ownership == CrewMember.OwnershipType.Hired && m.Name.ToLower() == Name.ToLower()).ToList();
		if (namedMembersInCrew.Count > 0)
			return namedMembersInCrew.GetRandomListElement();
		List<CrewMember> partialNamedMembersInCrew = gameDB.Crew.Members.Where(m => m.Ownership == CrewMember.OwnershipType.Hired && m.Name.ToLower().StartsWith(Name.ToLower())).ToList();
		if (partialNamedMembersInCrew.Count > 0)
			return partialNamedMembersInCrew.GetRandomListElement();
		return null;
	}

	[CheatParameters(typeof(string))]
	public static string KillMember(string Name)
	{
		CrewMember killable = GetHiredMemberByPartialName(Name);
		if (killable == null)
		{
			return "Can't find " + Name;
		}
		Singleton<DBUtils>.Instance.KillMember(killable.ID);
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Member " + killable.Name + " Killed!";
	}

	[CheatParameters(typeof(string), typeof(int))]
	public static string ChangeHP(string Name, int Change)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		int id = int.MaxValue;
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				id = -1;
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			crewName = c.Name;
			id = c.ID;
		}
		Singleton<DBUtils>.Instance.AddHP(id, Change);
		return crewName + " HP changed of " + Utils.GetSignedNumber(Change);
	}
	
	[CheatParameters(typeof(string), typeof(int))]
	public static string SetHP(string Name, int Value)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				gameDB.Captain.HP = Value;
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			crewName = c.Name;
			c.HP = Value;
		}
		return crewName + " HP set to " + Value;
	}
	
	[CheatParameters(typeof(string), typeof(int))]
	public static string ChangeXP(string Name, int Change)
	{
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			GameDB gameDB = LevelManager.Instance.gameDB;
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				Singleton<DBUtils>.Instance.AddXP(-1, Change);
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			Singleton<DBUtils>.Instance.AddXP(c.ID, Change);
			crewName = c.Name;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return crewName + " XP changed of " + Utils.GetSignedNumber(Change);
	}
	
	[CheatParameters(typeof(string), typeof(int))]
	public static string SetXP(string Name, int Value)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				gameDB.Captain.XP = Value;
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			c.XP = Value;
			crewName = c.Name;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return crewName + " XP set to " + Value;
	}
	
	[CheatParameters(typeof(string), typeof(int))]
	public static string SetLevel(string Name, int Value)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		GameStaticDB gameStaticDB = LevelManager.Instance.gameStaticDB;
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				if (Value > gameStaticDB.CaptainInfo.XPNeededForLevel.Length || Value <= 0)
					return "Incorrect Level";
				gameDB.Captain.XP = gameStaticDB.CaptainInfo.XPNeededForLevel[Value - 1];
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			if (Value > gameStaticDB.CrewInfo.XPNeededForLevel.Length || Value < 1)
				return "Incorrect Level";
			c.XP = gameStaticDB.CrewInfo.XPNeededForLevel[Value - 1];
			crewName = c.Name;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return crewName + " Level set to " + Value;
	}

	[CheatParameters(typeof(string), typeof(int))]
	public static string SetLay(string Name, int Value)
	{
		CrewMember c = GetHiredMemberByPartialName(Name);
		if (c == null)
		{
			return "Can't find " + Name;
		}
		else
		{
			if (Value > 100 || Value < 1)
				return "Incorrect Lay";
			c.CurrentLay = Value;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return c.Name + " Lay set to " + Value;
	}

	[CheatParameters(typeof(string), typeof(int))]
	public static string ChangeMorale(string Name, int Change)
	{
		CrewMember c = GetHiredMemberByPartialName(Name);
		if (c == null)
		{
			return "Can't find " + Name;
		}
		else
		{
			c.EventsMorale += Change;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return c.Name + " Morale changed of " + Utils.GetSignedNumber(Change);
	}

	[CheatParameters(typeof(string), typeof(CrewTraitSpecsDB.CrewTraitType))]
	public static string AddTrait(string Name, string Trait)
	{
		CrewTraitSpecsDB.CrewTraitType trait = CrewTraitSpecsDB.CrewTraitType.Smart;
		if (!Utils.ParsePartialEnum<CrewTraitSpecsDB.CrewTraitType>(Trait, out trait))
			return "Invalid trait";

		GameDB gameDB = LevelManager.Instance.gameDB;
		int id = int.MaxValue;
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				id = -1;
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			crewName = c.Name;
			id = c.ID;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		if (Singleton<DBUtils>.Instance.SetTrait(id, trait, true))
			return crewName + " got " + trait.ToString() + " trait added";
		return "Can't add trait (you can't have more than 3 traits, or trait already present?)";
	}
	
	[CheatParameters(typeof(string), typeof(CrewTraitSpecsDB.CrewTraitType))]
	public static string RemoveTrait(string Name, string Trait)
	{
		CrewTraitSpecsDB.CrewTraitType trait = CrewTraitSpecsDB.CrewTraitType.Smart;
		if (!Utils.ParsePartialEnum<CrewTraitSpecsDB.CrewTraitType>(Trait, out trait))
			return "Invalid trait";

		GameDB gameDB = LevelManager.Instance.gameDB;
		int id = int.MaxValue;
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				id = -1;
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			crewName = c.Name;
			id = c.ID;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		if (Singleton<DBUtils>.Instance.SetTrait(id, trait, false))
			return crewName + " got " + trait.ToString() + " trait removed";
		return "Can't remove trait (trait not present?)";
	}

	[CheatParameters(typeof(string), typeof(CrewStateSpecsDB.CrewStateType))]
	public static string AddState(string Name, string State)
	{
		CrewStateSpecsDB.CrewStateType state = CrewStateSpecsDB.CrewStateType.Dehydration;
		if (!Utils.ParsePartialEnum<CrewStateSpecsDB.CrewStateType>(State, out state))
			return "Invalid trait";
		
		GameDB gameDB = LevelManager.Instance.gameDB;
		int id = int.MaxValue;
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				id = -1;
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			crewName = c.Name;
			id = c.ID;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		if (Singleton<DBUtils>.Instance.SetState(id, state, true))
			return crewName + " got " + state.ToString() + " state added";
		return "Can't add state (you can't have more than 3 states, or state already present?)";
	}

	[CheatParameters(typeof(string), typeof(CrewStateSpecsDB.CrewStateType))]
	public static string RemoveState(string Name, string State)
	{
		CrewStateSpecsDB.CrewStateType state = CrewStateSpecsDB.CrewStateType.Dehydration;
		if (!Utils.ParsePartialEnum<CrewStateSpecsDB.CrewStateType>(State, out state))
			return "Invalid trait";

		GameDB gameDB = LevelManager.Instance.gameDB;
		int id = int.MaxValue;
		CrewMember c = GetHiredMemberByPartialName(Name);
		string crewName = string.Empty;
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				id = -1;
				crewName = gameDB.Captain.Name;
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			crewName = c.Name;
			id = c.ID;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		if (Singleton<DBUtils>.Instance.SetState(id, state, false))
			return crewName + " got " + state.ToString() + " state removed";
		return "Can't remove state (state not present?)";
	}

	[CheatParameters(typeof(string))]
	public static string ClearSkills(string Name)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		CrewMember c = GetHiredMemberByPartialName(Name);
		if (c == null)
		{
			if (gameDB.Captain.Name.ToLower().StartsWith(Name.ToLower()))
			{
				gameDB.Captain.UnlockedSkills.Clear();
				gameDB.Captain.ActiveSkills.Clear();
			}
			else
			{
				return "Can't find " + Name;
			}
		}
		else
		{
			c.ActiveBranch = SkillsDB.SkillType.NoSkill;
		}
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Skills cleared";
	}
	#endregion Crew methods

	#region Captain methods
	[CheatParameters(typeof(int))]
	public static string ChangePrestige(int Change)
	{
		Singleton<DBUtils>.Instance.AddEventsPrestige(Change);
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Captain Prestige changed of " + Utils.GetSignedNumber(Change);
	}

	[CheatParameters(typeof(int))]
	public static string SetPrestige(int Value)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		gameDB.Captain.HuntingPrestige = 0;
		gameDB.Captain.LegendaryKilledPrestige = 0;
		gameDB.Captain.QuestsPrestige = 0;
		gameDB.Captain.EventsPrestige = Value - Singleton<DBUtils>.Instance.GetCaptainLevel();
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Captain Prestige set to " + Value;
	}

	[CheatParameters(typeof(int))]
	public static string ChangeCash(int Change)
	{
		Singleton<DBUtils>.Instance.AddCash(Change);
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Captain Cash changed of " + Utils.GetSignedNumber(Change) + "$";
	}

	[CheatParameters(typeof(int))]
	public static string SetCash(int Value)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		gameDB.Captain.Cash = Value;
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Captain Cash set to " + Value + "$";
	}
	
	public static string ClearCaptainWorkingSkills()
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		gameDB.Captain.Hunting = 0;
		gameDB.Captain.Science = 0;
		gameDB.Captain.Crafting = 0;
		gameDB.Captain.Sailing = 0;
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Captain working skills reset";
	}
	#endregion Captain methods

	#region City methods
	[CheatParameters(typeof(CityDB.CityID))]
	public static string EnterCity(string cityName)
	{
		CityDB.CityID city = CityDB.CityID.Nantucket;
		if (!Utils.ParsePartialEnum<CityDB.CityID>(cityName, out city))
		{
			return "Can't find " + cityName;
		}
		GameStaticDB gameStaticDB = LevelManager.Instance.gameStaticDB;
		CityDB cityRecord = gameStaticDB.GetCityRecord(city);
		if (cityRecord.HarborType != HarborTypeDB.HarborTypeID.City)
		{
			return cityName + " is not a city";
		}
		LevelManager.Instance.gameDB.CurrentCity = city;
		LevelManager.Instance.LoadLevel(LevelManager.LevelType.Harbor, false, true, false);
		return "Entering " + cityRecord.Name;
	}

	public static string DiscoverAllHarbors()
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		gameDB.NonCityHarbors.Harbors.ToList().ForEach(h => h.Discovered = true);
		return "All Harbors discovered";
	}
	#endregion City methods

	#region Ship Navigation methods

	public static string DiscoverAllModifiers()
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		gameDB.SetAllModifiersVisible();
		return "All Modifiers discovered";
	}

	[CheatParameters(typeof(ModifierInfo.ModifierType))]
	public static string SpawnModifierInCurrentPosition(string Name)
	{
		ModifierInfo.ModifierType type = ModifierInfo.ModifierType.Storm;
		if (!Utils.ParsePartialEnum<ModifierInfo.ModifierType>(Name, out type))
			return "Can't find " + Name;
		NavigationModifiersManager nmm = GameObject.FindObjectOfType<NavigationModifiersManager>();
		ShipNavigation shipNavigation = Singleton<DBUtils>.Instance.ShipNavigation;
		nmm.CreateModifier(shipNavigation.CurrentCell, type);
		return type.ToString() + " modifier added";
	}

	public static string ShowActivePirates()
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		string activePirates = string.Empty;
		foreach (PirateOnModifier pirate in gameDB.Modifiers.Pirates.Pirates)
		{
			activePirates += "Pirate " + pirate.Name;
			activePirates += " is " + pirate.Status;
			activePirates += " at " + gameDB.Modifiers.Modifiers.Where(m => m.ID == pirate.IDModifier).First().Position;
			activePirates += "\n";
		}
		return activePirates;
	}

	public static string ShowActiveShipwreck()
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		string activeShipwreck = string.Empty;
		foreach (ShipwreckOnModifier shipwreck in gameDB.Modifiers.Shipwrecks.Shipwrecks)
		{
			if (shipwreck.IDModifier != -1)
			{
				activeShipwreck += "Shipwreck " + shipwreck.Name;
				activeShipwreck += " is Active at " + gameDB.Modifiers.Modifiers.Where(m => m.ID == shipwreck.IDModifier).First().Position;
				activeShipwreck += "\n";
			}
		}
		return activeShipwreck;
	}

	public static string ShowActiveLegendaryCreatures()
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		string legendaryCreatures = string.Empty;
		List<CreatureOnModifier> creatures = gameDB.Modifiers.LegendaryCreature.Creatures;
		if (creatures.Count > 0)
		{
			foreach (CreatureOnModifier creature in creatures)
			{
				legendaryCreatures += "Creature " + creature.Name;
				legendaryCreatures += " is Active at " + gameDB.Modifiers.Modifiers.First(m => m.ID == creature.IDModifier).Position;
				legendaryCreatures += "\n";
			}
		}
		else
		{
			legendaryCreatures = "No creature active";
		}
		return legendaryCreatures;
	}

	public static string AddLegendaryCreature()
	{
		CreatureOnModifier creature = Singleton<DBUtils>.Instance.AddLegendaryCreature();
		Singleton<DBUtils>.Instance.CreateLegendaryCreatureModifier(creature);
		return "Added creature " + creature.Name;
	}

	public static string ShowShipPosition()
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		return gameDB.Ship.MapPosition.ToString();
	}
	#endregion Ship Navigation methods

	#region Ship methods

	public static string CompleteCurrentShipResearch()
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		string result = string.Empty;
		foreach (ResearchingUpgrade researchingUpgrade in gameDB.Ship.CurrentResearches)
		{
			researchingUpgrade.StartDate.Year = 1818;
			result += "Upgrade " + researchingUpgrade.Upgrade.ToString() + " researched in " + researchingUpgrade.City.ToString();
		}
		return result;
	}

	[CheatParameters(typeof(ShipDB.ResourceType), typeof(int))]
	public static string ChangeResource(string Resource, int Change)
	{
		ShipDB.ResourceType resource = ShipDB.ResourceType.Water;
		if (!Utils.ParsePartialEnum<ShipDB.ResourceType>(Resource, out resource))
			return Resource + " is not a valid resource";
		Singleton<DBUtils>.Instance.AddResource(resource, Change);
		return resource.ToString() + " barrels change of " + Utils.GetSignedNumber(Change);
	}

	[CheatParameters(typeof(ShipDB.ResourceType), typeof(int))]
	public static string SetResource(string Resource, int Value)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		ShipDB.ResourceType resource = ShipDB.ResourceType.Water;
		if (!Utils.ParsePartialEnum<ShipDB.ResourceType>(Resource, out resource))
			return Resource + " is not a valid resource";
		gameDB.Ship.SetResource(resource, Value);
		return resource.ToString() + " barrels set to " + Value;
	}

	[CheatParameters(typeof(ShipsDB.ShipUpgradeType), typeof(int))]
	public static string ChangeUpgradeLevel(string Upgrade, int Change)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		ShipsDB.ShipUpgradeType upgrade = ShipsDB.ShipUpgradeType.SickBay;
		if (!Utils.ParsePartialEnum<ShipsDB.ShipUpgradeType>(Upgrade, out upgrade))
			return Upgrade + " is not a valid upgrade";
		gameDB.Ship.UpgradeLevels[(int)upgrade] += Change;
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return upgrade.ToString() + " level changed of " + Utils.GetSignedNumber(Change); ;
	}

	[CheatParameters(typeof(ShipsDB.ShipUpgradeType), typeof(int))]
	public static string SetUpgradeLevel(string Upgrade, int Value)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		ShipsDB.ShipUpgradeType upgrade = ShipsDB.ShipUpgradeType.SickBay;
		if (!Utils.ParsePartialEnum<ShipsDB.ShipUpgradeType>(Upgrade, out upgrade))
			return Upgrade + " is not a valid upgrade";
		gameDB.Ship.UpgradeLevels[(int)upgrade] = Value;
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return upgrade.ToString() + " level set to " + Value;
	}

	[CheatParameters(typeof(int))]
	public static string ChangeShipHP(int Change)
	{
		Singleton<DBUtils>.Instance.AddShipHP(Change);
		return "Ship HP changed of " + Utils.GetSignedNumber(Change); ;
	}

	[CheatParameters(typeof(int))]
	public static string SetShipHP(int Value)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		gameDB.Ship.Health = Value;
		return "Ship HP set to " + Value;
	}

	public static string SetShipCanTeleport()
	{
		ShipNavigation shipNavigation = Singleton<DBUtils>.Instance.ShipNavigation;
		shipNavigation.CanTeleport = !shipNavigation.CanTeleport;
		return "Ship now " + (shipNavigation.CanTeleport ? "can" : "cannot") +" teleport using middle mouse button";
	}

	[CheatParameters(typeof(ShipsDB.ShipType))]
	public static string SetShipType(string ShipType)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		ShipsDB.ShipType shipType = ShipsDB.ShipType.Sloop;
		if (!Utils.ParsePartialEnum<ShipsDB.ShipType>(ShipType, out shipType))
			return ShipType + " is not a valid ship";
		gameDB.Ship.Ship = shipType;
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Ship type changed to " + shipType.ToString();
	}

	[CheatParameters(typeof(ShipsDB.ShipQualityType))]
	public static string SetShipQuality(string ShipQuality)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		ShipsDB.ShipQualityType shipQuality = ShipsDB.ShipQualityType.Standard;
		if (!Utils.ParsePartialEnum<ShipsDB.ShipQualityType>(ShipQuality, out shipQuality))
			return ShipQuality + " is not a valid quality";
		gameDB.Ship.ShipQuality = shipQuality;
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Ship quality changed to " + shipQuality.ToString();
	}

	#endregion Ship methods

	#region Quests methods

	public static string CompleteSelectedQuest()
	{
		if (!Singleton<NavigationGUICoordinator>.Instance.JournalGUI.IsShown())
			return "Journal not opened";
		Quest selectedQuest = Singleton<NavigationGUICoordinator>.Instance.JournalGUI.GetSelectedQuest();
		if (selectedQuest == null)
			return "No quest selected";
		QuestManager qm = GameObject.FindObjectOfType<QuestManager>();
		if (qm.CompleteQuest(selectedQuest))
		{
			if (Singleton<NavigationGUICoordinator>.Instance != null)
				Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
			return "Quest completed";
		}
		return "Quest not completable";
	}

	[CheatParameters(typeof(QuestsSpecsDB.QuestType), typeof(int))]
	public static string SkipToQuest(string QuestType, int QuestNumber)
	{
		QuestsSpecsDB.QuestType questType = QuestsSpecsDB.QuestType.Crafting;
		if (!Utils.ParsePartialEnum<QuestsSpecsDB.QuestType>(QuestType, out questType))
			return QuestType + " is not a valid quest type";
		int firstQuestNumber = (questType == QuestsSpecsDB.QuestType.Crafting ||
								questType == QuestsSpecsDB.QuestType.Sailing ||
								questType == QuestsSpecsDB.QuestType.Science ||
								questType == QuestsSpecsDB.QuestType.Hunting) ? 1 : 0;

		Quest targetQuest = LevelManager.Instance.gameDB.ActiveQuests.Quests.FirstOrDefault(q => q.Type == questType && q.Number == QuestNumber);
		if (targetQuest == null)
			return "Quest doesn't exist";
		QuestManager qm = GameObject.FindObjectOfType<QuestManager>();
		for (int i = firstQuestNumber; i < QuestNumber; i++)
		{
			Quest pastQuest = LevelManager.Instance.gameDB.ActiveQuests.Quests.First(q => q.Type == questType && q.Number == i);
			if (pastQuest.Status == QuestsSpecsDB.QuestStatusType.Invisible)
				pastQuest.Status = QuestsSpecsDB.QuestStatusType.Completed;
			else
			if (pastQuest.Status == QuestsSpecsDB.QuestStatusType.Going)
				qm.ChangeQuestStatus(pastQuest, QuestsSpecsDB.QuestStatusType.Completed);
		}
		qm.ChangeQuestStatus(targetQuest, QuestsSpecsDB.QuestStatusType.Going);
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Skipped to quest " + questType.ToString() + " " + QuestNumber;
	}
	#endregion Quests methods

	#region Events methods

	[CheatParameters(typeof(int))]
	public static string ForceEvent(int EventNum)
	{
		string EventID = EventNum.ToString();
		EventsData data = GameObject.FindObjectOfType<EventsData>();
		if (data.Events.Where(e => e.ID == EventID).Count() == 0)
		{
			return "Event " + EventID + " not present";
		}
		Events2Manager manager = GameObject.FindObjectOfType<Events2Manager>();
		manager.ForceEvent(EventID);
		return "Event " + EventID + " will be triggered in the next day if the prerequisites are satisfied";
	}
	#endregion Events methods

	#region Calendar methods

	[CheatParameters(typeof(int))]
	public static string AddDays(int Days)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		DateTime dt = gameDB.CurrentTime.GetDateTime();
		dt = dt.AddDays(Days);
		gameDB.CurrentTime.Day = dt.Day;
		gameDB.CurrentTime.Month = dt.Month;
		gameDB.CurrentTime.Year = dt.Year;
		NavigationGUIManager gui = GameObject.FindObjectOfType<NavigationGUIManager>();
		gui.SetAllComponentsDirty();
		return "Calendar changed of " + Days + " days";
	}

	[CheatParameters(typeof(int), typeof(int), typeof(int))]
	public static string SetCalendarDate(int Day, int Month, int Year)
	{
		GameDB gameDB = LevelManager.Instance.gameDB;
		DateTime dt = new DateTime(Year, Month, Day);
		gameDB.CurrentTime = new TimeStamp(dt.Day, dt.Month, dt.Year);
		NavigationGUIManager gui = GameObject.FindObjectOfType<NavigationGUIManager>();
		if (gui != null)
			gui.SetAllComponentsDirty();

		return "Calendar set to " + gameDB.CurrentTime.ToString();
	}

	[CheatParameters(typeof(int))]
	public static string SetGameSpeed(int Speed)
	{
		if (Speed < 1 || Speed > 3)
		{
			return "Speed not valid, available values: 1, 2, 3";
		}
		GameDB gameDB = LevelManager.Instance.gameDB;
		GameStaticDB gameStaticDB = LevelManager.Instance.gameStaticDB;
		int newRealSeconds = 3 - Speed + 1;
		int oldGameSeconds = gameStaticDB.CalendarInfo.GameSecondsPerDay;
		float ratio = (float)newRealSeconds / (float)oldGameSeconds;
		gameDB.CurrentTime.DaySeconds *= ratio;
		gameStaticDB.CalendarInfo.GameSecondsPerDay = newRealSeconds;
		return "Game speed set to " + Speed;
	}

	#endregion Calendar methods
	#region Combat methods

	[CheatParameters(typeof(string))]
	static NewCombatActor GetActorFromName(string Name)
	{
		NewCombatManager nm = GameObject.FindObjectsOfType<NewCombatManager>().First(m => m.gameObject.activeInHierarchy);
		NewCombatUtils nu = GameObject.FindObjectsOfType<NewCombatUtils>().First(m => m.gameObject.activeInHierarchy);

		foreach (NewCombatActor actor in nm.Actors)
		{
			string actorName = nu.GetActorName(actor);
			if (actorName.ToLower().StartsWith(Name.ToLower()))
				return actor;
		}
		return null;
	}

	[CheatParameters(typeof(string), typeof(NewCombatStatusSpec.StatusType))]
	public static string AddStatus(string ActorName, string Status)
	{
		NewCombatStatusSpec.StatusType status = NewCombatStatusSpec.StatusType.Stunned;
		if (!Utils.ParsePartialEnum<NewCombatStatusSpec.StatusType>(Status, out status))
			return Status + " is not a valid status";
		NewCombatActor actor = GetActorFromName(ActorName);
		if (actor == null)
			return "Actor " + ActorName + " not found";
		NewCombatManager nm = GameObject.FindObjectsOfType<NewCombatManager>().First(m => m.gameObject.activeInHierarchy);
		NewCombatUtils nu = GameObject.FindObjectsOfType<NewCombatUtils>().First(m => m.gameObject.activeInHierarchy);
		NewCombatEffect effect = new NewCombatEffect(NewCombatEffectSpec.EffectType2.AddStatus);
		effect.IDIssuer = actor.ID;
		effect.IDTargets.Add(actor.ID);
		effect.Parameters.Add((int)status);
		effect.Parameters.Add(-1);
		nm.AddEffect(effect);
		Combat2GUIManager gui = GameObject.FindObjectsOfType<Combat2GUIManager>().First(m => m.gameObject.activeInHierarchy);
		gui.SetAllComponentsDirty();
		return status.ToString() + " status got added to " + nu.GetActorName(actor);
	}

	[CheatParameters(typeof(NewCombatConditionSpec.ConditionType))]
	public static string ChangeRandomCondition(string Condition)
	{
		NewCombatConditionSpec.ConditionType condition = NewCombatConditionSpec.ConditionType.ClearWaters;
		if (!Utils.ParsePartialEnum<NewCombatConditionSpec.ConditionType>(Condition, out condition))
			return Condition + " is not a valid random condition";
		NewCombatManager nm = GameObject.FindObjectsOfType<NewCombatManager>().First(m => m.gameObject.activeInHierarchy);
		nm.RandomCondition = condition;
		Combat2GUIManager gui = GameObject.FindObjectsOfType<Combat2GUIManager>().First(m => m.gameObject.activeInHierarchy);
		gui.SetAllComponentsDirty();
		return condition.ToString() + " random condition set";
	}
	#endregion Combat methods

	#region Other methods

	public static string UnlockAllObjects()
	{
		List<ObjectsDB.ObjectType> allObjects = ((ObjectsDB.ObjectType[])Enum.GetValues(typeof(ObjectsDB.ObjectType))).ToList();
		allObjects.Remove(ObjectsDB.ObjectType.NoObject);
		LevelManager.Instance.gameDB.Captain.UnlockedObjects = allObjects;
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "All objects unlocked";
	}

	[CheatParameters(typeof(ObjectsDB.ObjectType))]
	public static string UnlockObject(string objectName)
	{
		ObjectsDB.ObjectType objectType = ObjectsDB.ObjectType.NoObject;
		if (!Utils.ParsePartialEnum<ObjectsDB.ObjectType>(objectName, out objectType))
			return objectName + " is not a valid object";
		if (objectType == ObjectsDB.ObjectType.NoObject || LevelManager.Instance.gameDB.Captain.UnlockedObjects.Contains(objectType))
			return "Object " + objectType.ToString() + " already unlocked";
		LevelManager.Instance.gameDB.Captain.UnlockedObjects.Add(objectType);
		if (Singleton<NavigationGUICoordinator>.Instance != null)
			Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
		return "Object " + objectType.ToString() + " unlocked";
	}

	[CheatParameters(typeof(GameOverSpecsDB.GameOverCondition))]
	public static string ForceGameOver(string gameOverType)
	{
		GameOverSpecsDB.GameOverCondition condition = GameOverSpecsDB.GameOverCondition.CaptainDies;
		if (!Utils.ParsePartialEnum<GameOverSpecsDB.GameOverCondition>(gameOverType, out condition))
			return gameOverType + " is not a valid game over condition";
		GameOverGUIManager manager = GameObject.FindObjectOfType<GameOverGUIManager>();
		if (manager == null)
			return "Game Over Manager not present";
		manager.ShowGameOver(condition, 0);
		return "Game Over " + condition.ToString() + " triggered";
	}

	public static string SetEventsEnabled()
	{
		Events2Manager manager = GameObject.FindObjectOfType<Events2Manager>();
		manager.gameObject.SetActive(true);
		return "Events enabled";
	}

	public static string SetEventsDisabled()
	{
		Events2Manager manager = GameObject.FindObjectOfType<Events2Manager>();
		manager.gameObject.SetActive(false);
		return "Events disabled";
	}
	#endregion Other methods
}
#endif
