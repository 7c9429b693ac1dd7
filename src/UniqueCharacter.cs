using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unique character: who it is, its nationality, class, combat actor, level, skill branch,
/// traits and states.
/// </summary>
[System.Serializable]
public class UniqueCharacter
{
	public int ID;
	public UniqueCharactersDB.CharacterID CharID;
	public bool Vip;
	public string Name;
	public NationDB.NationType Nationality;
	public CrewClassDB.ClassType Class;
	public CombatActorSpec.ActorType CombatActor;
	public NewCombatActorSpec.ActorType CombatActor2;
	public int Level;
	public SkillsDB.SkillType SkillBranch;
	public List<CrewTraitSpecsDB.CrewTraitType> Traits;
	public List<CrewStateSpecsDB.CrewStateType> States;
	public bool ZeroLay;
}
