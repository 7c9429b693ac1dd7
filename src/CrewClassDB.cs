/*
 * Static lookups and per-class data for crew classes. The static methods convert between
 * ClassType, WorkingSkillType and combat dice faces, and list the four base classes or skills by
 * casting enum indexes. Each serialized instance holds one class's tuning values, and its instance
 * methods turn a level into lay, maximum HP and dice points.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CrewClassDB
{
    public enum UIIconState
    {
        Selected,
        Unselected,
        Inactive
    }

    public enum ClassType
    {
        Harpooner,
        Sailor,
        Scientist,
        Craftsman,
        CabinBoy,
        IndigenousRower,
        IndigenousShaman,
        IndigenousWarrior,
        Captain
    }

    public enum WorkingSkillType
    {
        Hunting,
        Sailing,
        Science,
        Crafting,
        NoSkill
    }

    /// <summary>
    /// True only for the three Indigenous classes; Captain, CabinBoy and the four base classes
    /// return false.
    /// </summary>
    public static bool IsIndigenous(ClassType Class)
    {
        return Class == ClassType.IndigenousRower || Class == ClassType.IndigenousShaman || Class == ClassType.IndigenousWarrior;
    }

    /// <summary>
    /// Returns a hex RGBA string. Only the four base classes have their own entry, so CabinBoy,
    /// Captain and the indigenous classes get the fallback.
    /// </summary>
    public static string GetStringColorFromClass(ClassType Class)
    {
        switch (Class)
        {
            case ClassType.Harpooner: return "#ce0000ff";
            case ClassType.Sailor: return "#0000ceff";
            case ClassType.Scientist: return "#00702eff";
            case ClassType.Craftsman: return "#da9a00ff";
        }

        return "#000000ff";
    }

    #region SERIALIZED_CODE_DO_NOT_TOUCH
    public ClassType Class;
    public WorkingSkillType WorkingSkill;
    public String ClassName;
    public string ClassNamePlural;
    public String SkillName;
    public Sprite[] Icons;
    public float Level1Lay;
    public float Level2OrMoreLay;
    public int Level1HPMax;
    public int Level2OrMoreHPMax;
    public int MaxLevel;
    public String Description;
    public CombatAttackDiceFace[] BaseCombatDiceFaces;
    public NewCombatDiceFace[] BaseCombatDiceFaces2;
    public int[] LevelsToUnlockDiceFaces;
    #endregion

    /// <summary>
    /// Relies on declaration order: indexes 0 to 3 cast to Hunting, Sailing, Science and Crafting,
    /// so NoSkill is left out.
    /// </summary>
    public static WorkingSkillType[] GetAllSkills()
    {
        var values          = new WorkingSkillType[4];
        for (var i = 0; i < values.Length; i++)
        {
            values[i]       = (WorkingSkillType)i;
        }
        return values;
    }

    /// <summary>
    /// Uses the same index cast, giving Harpooner, Sailor, Scientist and Craftsman, so those four
    /// must stay first in ClassType.
    /// </summary>
    public static ClassType[] GetAllCaptainClasses()
    {
        var values          = new ClassType[4];
        for (var i = 0; i < values.Length; i++)
        {
            values[i]       = (ClassType)i;
        }
        return values;
    }

    /// <summary>
    /// NoSkill, and any unlisted value, maps to CabinBoy.
    /// </summary>
    public static ClassType ToClass(WorkingSkillType skill)
    {
        switch (skill)
        {
            case WorkingSkillType.Hunting: return ClassType.Harpooner;
            case WorkingSkillType.Sailing: return ClassType.Sailor;
            case WorkingSkillType.Science: return ClassType.Scientist;
            case WorkingSkillType.Crafting: return ClassType.Craftsman;
            default: return ClassType.CabinBoy;
        }
    }

    /// <summary>
    /// Indigenous classes share their base counterpart's skill; CabinBoy and Captain get NoSkill.
    /// </summary>
    public static WorkingSkillType ToWorkingSkill(ClassType classType)
    {
        switch (classType)
        {
            case ClassType.Harpooner:
            case ClassType.IndigenousWarrior:
                return WorkingSkillType.Hunting;
            case ClassType.Sailor:
            case ClassType.IndigenousRower:
                return WorkingSkillType.Sailing;
            case ClassType.Scientist:
            case ClassType.IndigenousShaman:
                return WorkingSkillType.Science;
            case ClassType.Craftsman:
                return WorkingSkillType.Crafting;
            default:
                return WorkingSkillType.NoSkill;
        }
    }

    /// <summary>
    /// Unlike ToWorkingSkill, this maps CabinBoy to the Hunting face. Only Captain and unlisted
    /// values return false, with side set to Empty.
    /// </summary>
    public static bool ToDiceSide(ClassType classType, out NewCombatDice.FaceType side)
    {
        switch (classType)
        {
            case ClassType.Harpooner:
            case ClassType.CabinBoy:
            case ClassType.IndigenousWarrior:
                side = NewCombatDice.FaceType.Hunting;
                return true;
            case ClassType.Sailor:
            case ClassType.IndigenousRower:
                side = NewCombatDice.FaceType.Sailing;
                return true;
            case ClassType.Scientist:
            case ClassType.IndigenousShaman:
                side = NewCombatDice.FaceType.Science;
                return true;
            case ClassType.Craftsman:
                side = NewCombatDice.FaceType.Crafting;
                return true;
            default:
                side = NewCombatDice.FaceType.Empty;
                return false;
        }
    }

    /// <summary>
    /// Growth is linear: level 1 gives Level1Lay and each further level adds Level2OrMoreLay. For
    /// example, 0.02 and 0.01 at level 3 give 0.02 + 0.01 * 2 = 0.04.
    /// </summary>
    public float GetLayForCrewMemberWithLevel(int level)
    {
        return this.Level1Lay + this.Level2OrMoreLay * (level - 1);
    }

    /// <summary>
    /// Uses the same formula as the lay: with 10 and 3, level 4 gives 10 + 3 * 3 = 19.
    /// </summary>
    public int GetHPMaxFromLevel(int level)
    {
        return this.Level1HPMax + this.Level2OrMoreHPMax * (level - 1);
    }

    /// <summary>
    /// Returns the index of the first threshold above the level, assuming the thresholds ascend.
    /// With {2, 4, 6}, level 4 stops at index 2 and returns 2, level 7 returns 3, and an empty
    /// array returns 0.
    /// </summary>
    public int GetDicePointsFromLevel(int level)
    {
        for (var i = 0; i < this.LevelsToUnlockDiceFaces.Length; i++)
        {
            if (level < this.LevelsToUnlockDiceFaces[i])
                return i;
        }
        return this.LevelsToUnlockDiceFaces.Length;
    }

    /// <summary>
    /// Ignores the thresholds and gives one point per level above 1, so level 1 gives 0.
    /// </summary>
    public int GetDicePointsFromLevel2(int level)
    {
        return level - 1;
    }
}
