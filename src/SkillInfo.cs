using System;
using UnityEngine;

/// <summary>
/// A skill branch: the class it belongs to, its name and description.
/// </summary>
[System.Serializable]
public class SkillInfo
{
	public SkillsDB.SkillType Skill;
	public CrewClassDB.ClassType Class;
	public string Name;
	public string Description;
}
