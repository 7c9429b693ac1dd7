/*
 * Serializable record that pairs a skill and level type with a numeric level, a display name and a
 * description.
 */
using System;

[System.Serializable]
public class SkillLevelInfo
{
    public SkillsDB.SkillLevelType SkillLevel;

    public SkillsDB.SkillType       Skill;

    public int                      Level;

	public String					Name;

	public String					Description;
}
