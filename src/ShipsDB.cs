/*
 * Holds ship data as serializable tables, with lookups over them: classes, qualities,
 * compartments, ship types, upgrade types, upgrade levels and upgrades. Flat economy and gameplay
 * tuning values sit alongside the tables. ShipsDB.Init parses each upgrade type, then parses each
 * upgrade against the upgrade type matched by its Type. Lookups scan their array in order and
 * return the first match or null. Random helpers pick a ship type overall or within a class, and a
 * quality by cumulative monthly appearance chance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class ShipClassDB
{
	public ShipsDB.ShipClassType Class;
	public string Name;

	public int Whaleboats;
	public int MaxCrew;
	public int OptionalRooms;
}

[System.Serializable]
public class ShipQualityDB
{
	public ShipsDB.ShipQualityType Quality;
	public string Name;
	public int SpeedModifier;
	public float HPModifier;
	public float CargoModifier;
	public float PriceModifier;
	/// <summary>
	/// Summed in ShipQualities order by GetRandomQualityBasedOnMonthlyAppearanceChance, so both the
	/// order of entries and their total affect the pick.
	/// </summary>
	public float MonthlyAppearChanceInHarbor;
	public int MinCompartmentLevel;
}

[System.Serializable]
public class ShipCompartmentDB
{
	public ShipsDB.ShipCompartmentType Compartment;
	public string Name;
	
	public ShipsDB.ShipUpgradeType Upgrade;
	public bool Optional;
	public int Slots;

	public bool AllowsMemberIn;
	public bool BonusOnlyManned;

	public string TotalEffect;
	public string BaseSlotBonus;
	public string AssignedCrewBonus;
	public string OtherCrewBonus;
}

[System.Serializable]
public class UpgradePrerequisite
{
	public ShipsDB.ShipUpgradeType Upgrade;
	public int Level;
}

[System.Serializable]
public class ShipTypeDB
{
	public ShipsDB.ShipType Ship;
	public string Name;
	/// <summary>
	/// Links a ship type to its ShipClassDB row; the class-filtered random pick and
	/// GetShipClassFromType both use it.
	/// </summary>
	public ShipsDB.ShipClassType Class;
	public int BaseSpeed;
	public int BaseHP;
	public int Cargo;
	public int BasePrice;
	public ShipsDB.ShipUpgradeType [] AvailableUpgrades;
	public UpgradePrerequisite [] Prerequisites;
}

[System.Serializable]
public class ShipUpgradeTypeDB : DBParamSpec<ShipsDB.ShipUpgradeType>
{
	public string Name;
	public string Description;

	public SkillsDB.SkillLevelType PrerequisiteSkill;

	public string NameSuffix;
	public string RoomEffect;

	/// <summary>
	/// Alias for the Type inherited from DBParamSpec, which Init and the lookups match on.
	/// </summary>
	public ShipsDB.ShipUpgradeType Upgrade { get { return Type; } }
}

[System.Serializable]
public class ShipUpgradeLevelDB
{
	public int Level;
	public int Price;
	public int BuildDays;
	public string NamePrefix;
}

[System.Serializable]
public class ShipUpgradeDB : DBParam<ShipUpgradeTypeDB, ShipsDB.ShipUpgradeType>
{
	public int Level;
	public string Description;

	/// <summary>
	/// Alias for the inherited Type; GetShipUpgradeFromLevel matches it together with Level.
	/// </summary>
	public ShipsDB.ShipUpgradeType Upgrade { get { return Type; } }
}

[System.Serializable]
public class ShipsDB
{
	public ShipClassDB [] ShipClasses;
	public ShipQualityDB [] ShipQualities;
	public ShipCompartmentDB [] ShipCompartments;
	public ShipTypeDB [] ShipTypes;
	public ShipUpgradeTypeDB [] ShipUpgradeTypes;
	public ShipUpgradeLevelDB [] ShipUpgradeLevels;
	public ShipUpgradeDB [] ShipUpgrades;

	public float CaptainsCabinOilSellBonus;

	public int ForecastleHealthRegenBonus;

	public float QuarterdeckSpeedBonus;

	public int HoldBaseShipHealthRegen;
	
	public int CabooseBaseMoraleBonus;
	
	public int SickBayBaseHealthRegen;

	public float TryWorksOilBonus;

	public int WhaleboatsBaseHealthRegen;

	public float ShipHullDamagePerDay;

	public float WoodNeededForRepairPerDay;

	public float WaterConsumedPerDay;
	public float FoodConsumedPerDay;
	public float GrogConsumedPerDay;
	public float BaseBlubberToOilConversionRate;
	
	public float BlubberBarrelsConvertiblePerDay;
	public float BlubberBarrelBasicIncome;
	public float OilBarrelBasicIncome;

	public int FoodPriceMerchant;
	public int WaterPriceMerchant;
	public int GrogPriceMerchant;
	public int WoodPriceMerchant;

	public int WhaleboatBaseHealth;
	
	public int ShipHPRepairCost;
	
	public int AvailableShipsMonthlyAmount;

	public float RationingConsumptionBonus;

	public float BlubberOilPriceRatio;
	public int StartOilPriceMin;
	public int StartOilPriceMax;
	public float DailyOilPriceChangeIncreasing;
	public float DailyOilPriceChangeDecreasing;
	public int OilPriceMin;
	public int OilPriceMax;
	public float OilValueChangePerBlubberSold;
	public float OilValueChangePerOilSold;

	public float BuySellResourcesPriceRatio;

	public float BaseCannonRange;
	public int BaseCannonHitChance;
	public int CannonPirateSpeedBonusPerLevel;
	
	public int MinResourceBarrelsTotal;
	public int MinResourceBarrels;

	public float SellingShipPriceRatio;

	/// <summary>
	/// Midpoint of the starting price range, added as ints and then halved: min 30 and max 45 give
	/// 37.5. The blubber price scales that midpoint by BlubberOilPriceRatio, so a ratio of 0.4
	/// gives 15.
	/// </summary>
	public float AverageOilPrice { get { return ( StartOilPriceMin + StartOilPriceMax ) * 0.5f; } }
	public float AverageBlubberPrice { get { return ( StartOilPriceMin + StartOilPriceMax ) * 0.5f * BlubberOilPriceRatio; } }

	public float StormShipWearingBonus;
	public float FogCrowsNestSailingBonus;
	public int HuntWhalesBonus;

	public int DailyCrewXPGain;

	public enum ShipType
	{
		Sloop = 0,
		BermudaSloop,
		Cutter,
		Schooner,
		Brigantine,
		Brig,
		Clipper,
		Barquentine,
		Barque
	}

	public enum ShipClassType
	{
		Small = 0,
		Medium,
		Large,
	}
	
	/// <summary>
	/// Values match ShipUpgradeType only up to Caboose (4). SickBay becomes two compartments here,
	/// so TryWorks is 7 here but 6 as an upgrade, and a cast between the two enums gives the wrong
	/// member after that point.
	/// </summary>
	public enum ShipCompartmentType
	{
		CaptainsCabin = 0,
		Forecastle,
		Quarterdeck,
		Hold,
		Caboose,
		SickBayMedic,
		SickBaySick,
		TryWorks,
		CrowsNest,
		Harpoons,
		Cannon,
		Whaleboats,
		NoCompartment
	}
	
	
	public enum ShipUpgradeType
	{
		CaptainsCabin = 0,
		Forecastle,
		Quarterdeck,
		Hold,
		Caboose,
		SickBay,
		TryWorks,
		CrowsNest,
		Harpoons,
		Cannon,
		Whaleboats,
	}

	/// <summary>
	/// Private helper for Init; same scan as GetShipUpgradeType.
	/// </summary>
	private ShipUpgradeTypeDB GetParamSpec ( ShipsDB.ShipUpgradeType upgradeType )
	{
		foreach ( ShipUpgradeTypeDB upgradeTypeDB in ShipUpgradeTypes )
		{
			if ( upgradeTypeDB.Type == upgradeType )
			{
				return upgradeTypeDB;
			}
		}
		return null;
	}


	public void Init ()
	{
		// Upgrade types are parsed before the upgrades that receive them; an upgrade whose Type
		// has no entry gets null.
		foreach ( ShipUpgradeTypeDB upType in ShipUpgradeTypes )
		{
			upType.ParseParam ();
		}
		
		foreach ( ShipUpgradeDB upgrade in ShipUpgrades )
		{
			upgrade.ParseParam ( GetParamSpec ( upgrade.Type ) );
		}
	}

	public ShipCompartmentDB GetCompartment ( ShipsDB.ShipCompartmentType compartment )
	{
		foreach ( ShipCompartmentDB compDB in ShipCompartments )
		{
			if ( compDB.Compartment == compartment )
			{
				return compDB;
			}
		}
		return null;
	}

	public ShipTypeDB GetShipType ( ShipType shipType )
	{
		foreach ( ShipTypeDB shipDB in ShipTypes )
		{
			if ( shipDB.Ship == shipType )
			{
				return shipDB;	
			}
		}
		return null;
	}
	
	/// <summary>
	/// Draws from the ShipType enum itself, not from ShipTypes, so the result can lack a ShipTypeDB
	/// row if the table is incomplete.
	/// </summary>
	public ShipType GetRandomShipType ()
	{
		return Utils.GetRandomEnumElement<ShipType> ();
	}

	public ShipType GetRandomShipTypeByClass ( ShipClassType Class )
	{
		List<ShipTypeDB> shipTypes = new List<ShipTypeDB> ();
		foreach ( ShipTypeDB shipDB in ShipTypes )
		{
			if ( shipDB.Class == Class )
			{
				shipTypes.Add ( shipDB );	
			}
		}
		// Int Range excludes its upper bound, giving each ship type of the class equal odds; with
		// no type of that class the list is empty and the index throws.
		int index = UnityEngine.Random.Range ( 0, shipTypes.Count );
		return shipTypes[index].Ship;
	}

	public ShipQualityType GetRandomQualityBasedOnMonthlyAppearanceChance ()
	{
		// Random.value lies in [0, 1], and each quality takes the next slice of that range. With
		// chances 0.1, 0.3, 0.4, 0.15 and 0.05 in order, a draw of 0.35 passes 0.1 and stops under
		// 0.4, at the second entry. If the draw is never below the running total, Standard is
		// returned.
		float rand = UnityEngine.Random.value;
		float value = 0.0f;
		foreach ( ShipQualityDB quality in ShipQualities )
		{
			value += quality.MonthlyAppearChanceInHarbor;
			if ( rand < value )
			{
				return quality.Quality;
			}
		}
		return ShipQualityType.Standard;
	}

	public enum ShipQualityType
	{
		Rotten = 0,
		Poor,
		Standard,
		Excellent,
		Superior
	}

	public ShipQualityDB GetShipQuality ( ShipQualityType qualityType )
	{
		foreach ( ShipQualityDB quality in ShipQualities )
		{
			if ( quality.Quality == qualityType )
			{
				return quality;
			}
		}
		return null;
	}

	public ShipClassDB GetShipClass ( ShipClassType classType )
	{
		foreach ( ShipClassDB clas in ShipClasses )
		{
			if ( clas.Class == classType )
			{
				return clas;
			}
		}
		return null;
	}

	/// <summary>
	/// Resolves the ship type row first, then its class row; returns null if either is missing.
	/// </summary>
	public ShipClassDB GetShipClassFromType ( ShipType shipType )
	{
		ShipTypeDB shipDB = GetShipType ( shipType );
		if ( shipDB == null )
		{
			return null;
		}

		foreach ( ShipClassDB clas in ShipClasses )
		{
			if ( clas.Class == shipDB.Class )
			{
				return clas;
			}
		}
		return null;
	}

	/// <summary>
	/// Both the upgrade and its level must match; otherwise null.
	/// </summary>
	public ShipUpgradeDB GetShipUpgradeFromLevel ( ShipUpgradeType upgrade, int level )
	{
		foreach ( ShipUpgradeDB upgradeParam in ShipUpgrades )
		{
			if ( upgradeParam.Upgrade == upgrade  &&  upgradeParam.Level == level )
			{
				return upgradeParam;
			}
		}
		return null;
	}

	public ShipUpgradeTypeDB GetShipUpgradeType ( ShipUpgradeType upgrade )
	{
		foreach ( ShipUpgradeTypeDB upgradeParam in ShipUpgradeTypes )
		{
			if ( upgradeParam.Upgrade == upgrade )
			{
				return upgradeParam;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches on level number alone; all upgrade types share these rows.
	/// </summary>
	public ShipUpgradeLevelDB GetShipUpgradeLevel ( int level )
	{
		foreach ( ShipUpgradeLevelDB upgradeLevel in ShipUpgradeLevels )
		{
			if ( upgradeLevel.Level == level )
			{
				return upgradeLevel;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the merchant base price for food, water, grog or wood; any other resource gives 0.
	/// </summary>
	public int GetMerchantResourceBasePrice ( ShipDB.ResourceType resource )
	{
		switch ( resource )
		{
		case ShipDB.ResourceType.Food:
			return FoodPriceMerchant;
		case ShipDB.ResourceType.Water:
			return WaterPriceMerchant;
		case ShipDB.ResourceType.Grog:
			return GrogPriceMerchant;
		case ShipDB.ResourceType.Wood:
			return WoodPriceMerchant;
		default:
			return 0;
		};
	}
}
