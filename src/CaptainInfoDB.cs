using System;
using UnityEngine;

/// <summary>
/// The captain's progression: XP per level, prestige bounds, health, skills and dice unlocks.
/// </summary>
[System.Serializable]
public class CaptainInfoDB
{
	public int[] AgingYears;
	public int[] XPNeededForLevel;
	public int MaxLevel;
	public int MaxSkillLevel;
	public int MinPrestige;
	public int MaxPrestige;
	public int[] EnemyPrestigeFactors;
	public int HPMaxLevel1;
	public int HPMaxBonusLevel1Plus;
	public int[] LevelsToUnlockSkills;
	public CombatAttackDiceFace[] BaseCombatDiceFaces;
	public NewCombatDiceFace[] BaseCombatDiceFaces2;
	public int[] LevelsToUnlockDiceFaces;
	public int MaxHuntingDiceSides;
	public int MaxSailingDiceSides;
	public int MaxSpecialDiceSides;
	public string ClassName;
	public int AhabDoubloonPrestigeBonus;
	public Sprite[] Icons;
	public CombatAbilitySpec.AbilityType[] DiceSideAbilities;

	/// <summary>
	/// XPNeededForLevel[L-1] is the XP at which level L is reached; the level is at least 1.
	/// </summary>
	public int GetLevelFromXP(int xp)
	{
		return CrewInfoDB.LevelFromXP(XPNeededForLevel, xp);
	}

	public int GetHPMaxFromLevel(int level)
	{
		return HPMaxLevel1 + HPMaxBonusLevel1Plus * (level - 1);
	}

	public int GetSkillsNumberFromLevel(int level)
	{
		return CrewInfoDB.CountReached(LevelsToUnlockSkills, level);
	}

	/// <summary>
	/// Counts the dice-face unlock levels reached, as CrewClassDB does.
	/// </summary>
	public int GetDicePointsFromLevel(int level)
	{
		return CrewInfoDB.CountReached(LevelsToUnlockDiceFaces, level);
	}

	public int GetDicePointsFromLevel2(int level)
	{
		return level - 1;
	}
}
