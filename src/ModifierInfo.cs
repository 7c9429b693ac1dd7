/*
 * Describes modifiers as serializable data: parameter and effect specs, classes that carry
 * parameters, modifiers that carry effects, and the ModifierSpecsDB catalog that holds all four
 * arrays. Init parses each spec. It then parses each class parameter and each modifier effect
 * against the spec that matches its Type. Lookups scan their array in order and return the first
 * match or null. The random pickers filter modifiers by class before they choose one.
 */
using UnityEngine;

[System.Serializable]
public class ModifierEffectSpec : DBParamsSpec<ModifierEffectSpec.EffectType>
{
	/// <summary>
	/// Tests the exact runtime type against ParametersTypes[index], so a subclass, or an int given
	/// for a float slot, returns false; Param must be non-null and index must be in range.
	/// </summary>
	public bool IsEffectValid(object Param, int index)
	{
		if(ParametersTypes[index] == Param.GetType())
			return true;

		return false;
	}

	public enum EffectType
	{
		NavigationSpeedChangePerc,
		CrowsNestAbilityBonus,
		MovementSpeed,
		DestroyOnLand,
		BaseWhaleMeetingChance,
		CrowsNestBonusWhaleMeetingChance,
		StartDay,
		StartMonth,
		EndDay,
		EndMonth,
		StartDay2,
		StartMonth2,
		EndDay2,
		EndMonth2,
		NoEffect
	}
}

[System.Serializable]
public class ModifierParamSpec : DBParamsSpec<ModifierParamSpec.ModifierParamType>
{
	/// <summary>
	/// Same exact-type check as IsEffectValid, applied to parameter specs.
	/// </summary>
	public bool IsParameterValid(object Param, int index)
	{
		if(ParametersTypes[index] == Param.GetType())
			return true;

		return false;
	}

	public enum ModifierParamType
	{
		DailyAppearanceBaseChance,
		DailyDisappearingChance,
		BaseCreatureMeetingChance,
		PirateMeetingChance,
		CrowsNestBonusCreatureMeetingChance,
		MonthlyAppearanceChance,
		MonthlyDisappearanceChance,
		AppearanceChanceBonusPerPirate,
		LeastVisibleLevel,
		AppearanceChanceBonusPerModifier,
		MaxTileDistance,
		NoParameter
	}
}

/// <summary>
/// These empty subclasses give the generic DBParams base concrete serializable types for the
/// Parameters and Effects arrays.
/// </summary>
[System.Serializable]
public class ModifierParam : DBParams<ModifierParamSpec, ModifierParamSpec.ModifierParamType>
{}

[System.Serializable]
public class ModifierEffect : DBParams<ModifierEffectSpec, ModifierEffectSpec.EffectType>
{}

[System.Serializable]
public class ModifierClass
{
	public ModifierClassType Class;
	public bool IsDynamic;

	public int BaseSize;

	public ModifierParam [] Parameters;

	public enum ModifierClassType
	{
		SeaExploration,
		WeatherCondition,
		Whales,
		SpecialCreatures,
		Piracy,
		Shipwrecks,
		Story,
		NoClass
	}

	/// <summary>
	/// Returns the first parameter with a matching Type, or null if the class has none.
	/// </summary>
	public ModifierParam GetParameter ( ModifierParamSpec.ModifierParamType Type )
	{
		foreach ( ModifierParam param in Parameters )
		{
			if ( param.Type == Type )
			{
				return param;
			}
		}
		return null;
	}
}

[System.Serializable]
public class ModifierInfo
{
	public ModifierType Type;
	public ModifierClass.ModifierClassType Class;

	public string Name;

	public string Description;

	public ModifierEffect [] Effects;


	public enum ModifierType
	{
		PerilousWaters,
		PerilousSeabed,
		Icebergs,
		
		GoodWind,
		BadWind,
		NoWind,
		Storm,
		Fog,
		RoughWater,
		
		WhaleFeedingArea,
		WhaleMatingArea,
		WhaleMigrationRoute,
		SpecialCreatureArea,
		
		Pirates,
		
		Shipwreck,
		QuestShipwreck,
	}

	public static bool IsWhalingArea ( ModifierType modType )
	{
		return modType == ModifierType.WhaleFeedingArea || modType == ModifierType.WhaleMigrationRoute || modType == ModifierType.WhaleMatingArea;
	}

	/// <summary>
	/// Relies on enum order: PerilousWaters through RoughWater, GoodWind included, plus Pirates.
	/// Fog (7) passes and WhaleFeedingArea (9) fails; inserting a member before RoughWater changes
	/// the result.
	/// </summary>
	public static bool IsWarningArea ( ModifierType modType )
	{
		return modType <= ModifierType.RoughWater || modType == ModifierType.Pirates;
	}

	/// <summary>
	/// Returns the first effect with a matching Type, or null.
	/// </summary>
	public ModifierEffect GetEffect ( ModifierEffectSpec.EffectType Type )
	{
		foreach ( ModifierEffect effect in Effects )
		{
			if(effect.Type == Type)
			{
				return effect;
			} 
		}
		return null;
	}
}

[System.Serializable]
public class ModifierSpecsDB
{
	public ModifierEffectSpec [] EffectsSpec;
	public ModifierParamSpec [] ModParamsSpec;
	public ModifierClass [] ClassesSpec;
	public ModifierInfo [] ModifiersSpec;
	
	public void Init()
	{
		// Specs are parsed before the nested loops hand them to ParseParams of each class
		// parameter and modifier effect; a Type with no spec passes null.
		foreach(ModifierParamSpec spec in ModParamsSpec)
		{
			spec.ParseParams();
		}
		
		foreach(ModifierEffectSpec spec in EffectsSpec)
		{
			spec.ParseParams();
		}
		
		foreach(ModifierClass modClass in ClassesSpec)
		{
			foreach(ModifierParam param in modClass.Parameters)
			{
				param.ParseParams(GetParamSpec(param.Type));
			}
		}
		
		foreach(ModifierInfo modifier in ModifiersSpec)
		{
			foreach(ModifierEffect param in modifier.Effects)
			{
				param.ParseParams(GetEffectSpec(param.Type));
			}
		}
	}
	
	public ModifierParamSpec GetParamSpec(ModifierParamSpec.ModifierParamType type)
	{
		foreach(ModifierParamSpec spec in ModParamsSpec)
		{
			if(spec.Type == type)
				return spec;
		}
		return null;
	}
	
	public ModifierEffectSpec GetEffectSpec(ModifierEffectSpec.EffectType type)
	{
		foreach(ModifierEffectSpec spec in EffectsSpec)
		{
			if(spec.Type == type)
				return spec;
		}
		return null;
	}
	
	public ModifierClass GetClassSpec(ModifierClass.ModifierClassType type)
	{
		foreach(ModifierClass spec in ClassesSpec)
		{
			if(spec.Class == type)
				return spec;
		}
		return null;
	}
	
	public ModifierInfo GetModifierSpec(ModifierInfo.ModifierType type)
	{
		foreach(ModifierInfo spec in ModifiersSpec)
		{
			if(spec.Type == type)
				return spec;
		}
		return null;
	}
	
	public ModifierInfo GetRandomModifierType(ModifierClass.ModifierClassType Class)
	{
		System.Collections.Generic.List<ModifierInfo> modifiers = new System.Collections.Generic.List<ModifierInfo> ();
		foreach ( ModifierInfo modifierInfo in ModifiersSpec )
		{
			if ( modifierInfo.Class == Class )
			{
				modifiers.Add ( modifierInfo );	
			}
		}
		// Int Range excludes its upper bound, so each modifier of the class is equally likely; if
		// there are none, the list is empty and the index throws.
		int index = UnityEngine.Random.Range ( 0, modifiers.Count );
		return modifiers[index];
	}
	
	public ModifierInfo GetSysRandomModifierType(ModifierClass.ModifierClassType Class)
	{
		System.Collections.Generic.List<ModifierInfo> modifiers = new System.Collections.Generic.List<ModifierInfo>();
		foreach ( ModifierInfo modifierInfo in ModifiersSpec )
		{
			if ( modifierInfo.Class == Class )
			{
				modifiers.Add(modifierInfo);
			}
		}

		// System.Random leaves UnityEngine.Random's state untouched; Next also excludes its upper
		// bound, and an empty list throws the same way.
		System.Random rand = new System.Random();
		int index = rand.Next(0, modifiers.Count);
		return modifiers[index];
	}
}
