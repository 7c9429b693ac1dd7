using System;
using UnityEngine;

/// <summary>
/// The crew's progression and the morale factors.
/// </summary>
[System.Serializable]
public class CrewInfoDB
{
	public int[] XPNeededForLevel;
	public int MinMorale;
	public int MaxMorale;
	public int[] LevelsToUnlockSkills;
	public int[] ChancesOfTraits;

	public float MoraleOilFactor;
	public float MoraleBlubberFactor;
	public int MoraleNoWaterFactor;
	public int MoraleNoFoodFactor;
	public int MoraleNoGrogFactor;
	public float MoralePrestigeFactor;
	public int MoraleSameTraitFactor;
	public int MoraleOppositeTraitFactor;
	public float MoraleDaysAtSeaFactor;
	public int MoraleDeadInCombatFactor;
	public int MoraleLastShotInCombatFactor;
	public int MoraleLegendaryKilledFactor;
	public int MoraleThresholdForLeaving;
	public int PrestigeFactorForLeaving;
	public int MoraleFoodRationingBonus;
	public int MoraleWaterRationingBonus;
	public int MoraleGrogRationingBonus;
	public int MoraleAhabDoubloonBonus;
	public int MoraleHaidaSculptureCrewBonus;
	public int MoraleHaidaSculptureCaptainBonus;
	public int SailingCookCompassBonus;
	public int ScienceBassCompendiumBonus;
	public int CraftingRachelBlueprintBonus;
	public int CraftingRachelCookbookBonus;
	public int SailingGardinerSpyglassBonus;
	public int MoraleCommonGameplayTraitWithCaptainBonus;
	public int MoraleGameplayTraitNotSharedWithCaptainBonus;
	public int MoraleManOfMassesBonus;

	/// <summary>
	/// XPNeededForLevel[L-1] is the XP at which level L is reached; the level is at least 1.
	/// </summary>
	public int GetLevelFromXP(int xp)
	{
		return LevelFromXP(XPNeededForLevel, xp);
	}

	public int GetSkillsNumberFromLevel(int level)
	{
		return CountReached(LevelsToUnlockSkills, level);
	}

	/// <summary>
	/// The morale bonus of rationing one resource (food, water or grog); 0 for the others.
	/// </summary>
	public int GetMoraleRationingBonus(ShipDB.ResourceType resource)
	{
		switch (resource)
		{
			case ShipDB.ResourceType.Food: return MoraleFoodRationingBonus;
			case ShipDB.ResourceType.Water: return MoraleWaterRationingBonus;
			case ShipDB.ResourceType.Grog: return MoraleGrogRationingBonus;
		}
		return 0;
	}

	public static int LevelFromXP(int[] xpNeeded, int xp)
	{
		int level = 0;
		while (level < xpNeeded.Length && xp >= xpNeeded[level])
			level++;
		return Mathf.Max(1, level);
	}

	/// <summary>
	/// How many of the ascending unlock levels the level has reached.
	/// </summary>
	public static int CountReached(int[] levels, int level)
	{
		int count = 0;
		while (count < levels.Length && level >= levels[count])
			count++;
		return count;
	}
}
