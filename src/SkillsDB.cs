/*
 * Holds skill branches and skill levels as serializable arrays, with per-skill tuning values, and
 * converts skill levels to and from combat abilities. There are two mapping pairs. One pair works
 * with CombatAbilitySpec and covers only SixthSense; the other works with NewCombatAbilitySpec,
 * covers fifteen levels and reports whether each one adds dice. Each To/From pair mirrors the
 * other, so a level added to one switch needs a matching case in its partner to round-trip. Query
 * methods filter or scan the arrays in order and return arrays, empty when nothing matches, or the
 * first match or null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class SkillsDB
{
	/// <summary>
	/// Each SkillInfo ties a SkillType to a crew class; each SkillLevelInfo ties a SkillLevelType
	/// to a skill and a level number, as the lookups below compare them.
	/// </summary>
	public SkillInfo [] Skills;
	public SkillLevelInfo [] SkillLevels;

	/// <summary>
	/// Tuning values; none of them is read by the methods here.
	/// </summary>
	public float StrongArmsHarpoonBonus;
	public float CoupDeGraceInstaKillChance;
	public float CoupDeGraceHealthMax;
	public float BountyHunterPiratesBonus;
	public float ExplosiveShellsCannonDamageBonus;
	public int CleanBillOfHealthHealthBonus;
	public float DieHardEffectBonus;
	public float SmoothHelmsmanWhaleboatTurnBonus;
	public float WindsRiderNavigationSpeedBonus;
	public float BlackMarketPriceBonus;
	public float ManOfMassesCrewLayBonus;
	public float IveGotBandagesDamageBonus;
	public float NearDeathExperienceAvoidDeathChance;
	public int HaveSomeRestForecastleHealthBonus;
	public float InVivoTestingXpBonus;
	public float ButcherBlubberBonus;
	public float MasterBoilerOilBonus;
	public float BalancedRationingFoodUseBonus;
	public int HealthyFoodHealthRegenBonus;
	public float TroubleshooterWoodUseBonus;
	public float OrganizedShelvingCargoBonus;

	/// <summary>
	/// Numbered from Harpooner = 0 in declaration order; inserting a member shifts the value of
	/// each later one.
	/// </summary>
	public enum SkillType
	{
		Harpooner = 0,
		ManAtArms,
		Survivor,

		WhalerMan,
		Helmsman,
		Harbormaster,

		FieldDoctor,
		Medic,
		Biologist,

		OilMaster,
		Cook,
		Carpenter,

		Rower,

		Shaman,
		Warrior,

		NoSkill
	};

	/// <summary>
	/// SixthSense sits just before NoSkill and is the only level that the CombatAbilitySpec mapping
	/// handles.
	/// </summary>
	public enum SkillLevelType
	{
		Fasten = 0,
		PainMaster,
		Blind,
		CoveringFire,
		Cannon,
		Grenade,
		CleanBillOfHealth,
		Hunter,
		DieHard,
		EvasiveManeuver,
		PerfectBalancing,
		ConfusingManeuver,
		WindsRider,
		SafeDocking,
		WeatherMan,
		BlackMarket,
		CaptainsCabin,
		ManOfMasses,
		EmergencyKit,
		Bandages,
		Resuscitation,
		HaveSomeRest,
		SickBay,
		GuineaPig,
		InVivoTesting,
		Rhabdomancy,
		DeRerumAnimalia,
		Butcher,
		TryWorks,
		MasterBoiler,
		BalancedRationing,
		Caboose,
		HealthyFood,
		Rebalance,
		Lumberjack,
		TechnicalSupport,
		SharpenedSpears,
		TillTheLastGasp,
		WarriorTrance,
		FrenzyOfRaven,
		WarChant,
		MiracleOintment,
		AncestorsProtection,
		BackToLife,
		PointingThePrey,
		NoFear,

		SixthSense,

		NoSkill
	};

	/// <summary>
	/// Maps only SixthSense; every other level sets NoAbility and returns false, so the return
	/// value, not abilityType, tells whether a mapping exists.
	/// </summary>
	public static bool ToCombatAbility ( SkillLevelType skillLevel, out CombatAbilitySpec.AbilityType abilityType )
	{
		switch (skillLevel)
		{
			case SkillLevelType.SixthSense:
				
				abilityType = CombatAbilitySpec.AbilityType.SixthSense;
				return true;
		}
		
		abilityType = CombatAbilitySpec.AbilityType.NoAbility;
		return false;
	}

	/// <summary>
	/// Covers fifteen levels. addsDice is false for PainMaster, PerfectBalancing, Bandages,
	/// InVivoTesting and DeRerumAnimalia and true for the other ten. Levels without a case, such as
	/// Cannon or SixthSense, give NoAbility, addsDice false and a false return.
	/// </summary>
	public static bool ToCombatAbility ( SkillLevelType skillLevel, out NewCombatAbilitySpec.AbilityType abilityType, out bool addsDice )
	{
		switch ( skillLevel )
		{
		case SkillLevelType.Fasten:
			
			abilityType = NewCombatAbilitySpec.AbilityType.Fasten;
			addsDice = true;
			return true;
			
		case SkillLevelType.PainMaster:
			
			abilityType = NewCombatAbilitySpec.AbilityType.PainMaster;
			addsDice = false;
			return true;	
			
		case SkillLevelType.Blind:
			
			abilityType = NewCombatAbilitySpec.AbilityType.Blind;
			addsDice = true;
			return true;
			
		case SkillLevelType.CoveringFire:
			
			abilityType = NewCombatAbilitySpec.AbilityType.CoveringFire;
			addsDice = true;
			return true;
	
		case SkillLevelType.Grenade:
			
			abilityType = NewCombatAbilitySpec.AbilityType.Grenade;
			addsDice = true;
			return true;
			
		case SkillLevelType.Rebalance:
			
			abilityType = NewCombatAbilitySpec.AbilityType.Rebalance;
			addsDice = true;
			return true;
			
		case SkillLevelType.TechnicalSupport:
			
			abilityType = NewCombatAbilitySpec.AbilityType.TechnicalSupport;
			addsDice = true;
			return true;
			
		case SkillLevelType.EvasiveManeuver:
			
			abilityType = NewCombatAbilitySpec.AbilityType.EvasiveManeuver;
			addsDice = true;
			return true;
			
		case SkillLevelType.PerfectBalancing:
			
			abilityType = NewCombatAbilitySpec.AbilityType.PerfectBalancing;
			addsDice = false;
			return true;
			
		case SkillLevelType.ConfusingManeuver:
			
			abilityType = NewCombatAbilitySpec.AbilityType.ConfusingManeuver;
			addsDice = true;
			return true;
			
		case SkillLevelType.EmergencyKit:
			
			abilityType = NewCombatAbilitySpec.AbilityType.EmergencyKit;
			addsDice = true;
			return true;
			
		case SkillLevelType.Bandages:
			
			abilityType = NewCombatAbilitySpec.AbilityType.Bandages;
			addsDice = false;
			return true;
			
		case SkillLevelType.Resuscitation:
			
			abilityType = NewCombatAbilitySpec.AbilityType.Resuscitation;
			addsDice = true;
			return true;
			
		case SkillLevelType.InVivoTesting:

			abilityType = NewCombatAbilitySpec.AbilityType.InVivoTesting;
			addsDice = false;
			return true;
			
		case SkillLevelType.DeRerumAnimalia:
			
			abilityType = NewCombatAbilitySpec.AbilityType.DeRerumAnimalia;
			addsDice = false;
			return true;
			
		// Both out parameters are assigned on this path too, because C# requires it before a
		// return.
		default:
			abilityType = NewCombatAbilitySpec.AbilityType.NoAbility;
			addsDice = false;
			return false;
		}
	}

	/// <summary>
	/// Inverse of the first ToCombatAbility: only SixthSense maps back, and anything else yields
	/// NoSkill and false.
	/// </summary>
	public static bool FromCombatAbility ( CombatAbilitySpec.AbilityType abilityType, out SkillLevelType skillLevel )
	{
		switch ( abilityType )
		{
		case CombatAbilitySpec.AbilityType.SixthSense:
			
			skillLevel = SkillLevelType.SixthSense;
			return true;
		}
		
		skillLevel = SkillLevelType.NoSkill;
		return false;
	}

	/// <summary>
	/// Inverse of the NewCombatAbilitySpec overload over the same fifteen abilities; Grenade, for
	/// example, maps back to the Grenade level. addsDice has no counterpart here because it follows
	/// from the level.
	/// </summary>
	public static bool FromCombatAbility ( NewCombatAbilitySpec.AbilityType abilityType, out SkillLevelType skillLevel )
	{
		switch ( abilityType )
		{
		case NewCombatAbilitySpec.AbilityType.Fasten:
			
			skillLevel = SkillLevelType.Fasten;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.PainMaster:
			
			skillLevel = SkillLevelType.PainMaster;
			return true;	
			
		case NewCombatAbilitySpec.AbilityType.Blind:
			
			skillLevel = SkillLevelType.Blind;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.CoveringFire:
			
			skillLevel = SkillLevelType.CoveringFire;
			return true;
		
		case NewCombatAbilitySpec.AbilityType.Grenade:
			
			skillLevel = SkillLevelType.Grenade;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.Rebalance:
			
			skillLevel = SkillLevelType.Rebalance;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.TechnicalSupport:
			
			skillLevel = SkillLevelType.TechnicalSupport;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.EvasiveManeuver:
			
			skillLevel = SkillLevelType.EvasiveManeuver;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.PerfectBalancing:
			
			skillLevel = SkillLevelType.PerfectBalancing;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.ConfusingManeuver:
			
			skillLevel = SkillLevelType.ConfusingManeuver;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.EmergencyKit:
			
			skillLevel = SkillLevelType.EmergencyKit;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.Bandages:
			
			skillLevel = SkillLevelType.Bandages;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.Resuscitation:
			
			skillLevel = SkillLevelType.Resuscitation;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.InVivoTesting:
			
			skillLevel = SkillLevelType.InVivoTesting;
			return true;
			
		case NewCombatAbilitySpec.AbilityType.DeRerumAnimalia:
			
			skillLevel = SkillLevelType.DeRerumAnimalia;
			return true;
			
		// NoAbility, and any ability without a case, lands here.
		default:
			skillLevel = SkillLevelType.NoSkill;
			return false;
		}
	}



	/// <summary>
	/// Keeps the order of Skills and returns an empty array, not null, when the class has no
	/// branch.
	/// </summary>
	public SkillInfo [] GetSkillBranches ( CrewClassDB.ClassType Class )
	{
		List<SkillInfo> skills = new List<SkillInfo> ();
		foreach ( SkillInfo currSkill in Skills )
		{
			if ( currSkill.Class == Class )
			{
				skills.Add ( currSkill );
			}
		}
		return skills.ToArray();
	}

	/// <summary>
	/// Same filter over SkillLevels by skill, in array order.
	/// </summary>
	public SkillLevelInfo [] GetSkillLevels ( SkillType skill )
	{
		List<SkillLevelInfo> skillLevels = new List<SkillLevelInfo> ();
		foreach ( SkillLevelInfo currSkillLevel in SkillLevels )
		{
			if ( currSkillLevel.Skill == skill )
			{
				skillLevels.Add ( currSkillLevel );
			}
		}
		return skillLevels.ToArray();
	}

	/// <summary>
	/// Concatenates per-branch results in branch order, each keeping SkillLevels order; SkillLevels
	/// is scanned once for each branch of the class.
	/// </summary>
	public SkillLevelInfo [] GetSkillLevels ( CrewClassDB.ClassType Class )
	{
		SkillInfo [] skills = GetSkillBranches ( Class );
		List<SkillLevelInfo> skillLevels = new List<SkillLevelInfo> ();
		foreach ( SkillInfo skillInfo in skills )
		{
			skillLevels.AddRange ( GetSkillLevels ( skillInfo.Skill ) );
		}
		return skillLevels.ToArray();
	}

	/// <summary>
	/// Skill and level number must both match; asking for a level number that no entry has returns
	/// null.
	/// </summary>
	public SkillLevelInfo GetSkillLevel ( SkillType skill, int level )
	{
		foreach ( SkillLevelInfo skillInfo in SkillLevels )
		{
			if ( skillInfo.Skill == skill  &&  skillInfo.Level == level )
			{
				return skillInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks up a level by its SkillLevelType alone; returns the first match or null.
	/// </summary>
	public SkillLevelInfo GetSkillLevel ( SkillLevelType skillLevel )
	{
		foreach ( SkillLevelInfo skillInfo in SkillLevels )
		{
			if ( skillInfo.SkillLevel == skillLevel )
			{
				return skillInfo;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first SkillInfo for the skill, or null.
	/// </summary>
	public SkillInfo GetSkill ( SkillType skill )
	{
		foreach ( SkillInfo skillInfo in Skills )
		{
			if ( skillInfo.Skill == skill  )
			{
				return skillInfo;
			}
		}
		return null;
	}
}
