/*
 * Holds the crew conditions and the effects each one has, and parses their parameters once through
 * Init. Init handles every effect spec first and only then each state's effects, because
 * GetEffectSpec hands the spec for an effect's type to that effect's ParseParams. IsSickState
 * counts the first five conditions as illnesses and leaves out dehydration, starvation and
 * maiming.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The crew states (illnesses and conditions) and the effects each has.
/// </summary>
[System.Serializable]
public class CrewStateSpecsDB
{
	public enum CrewStateType
	{
		Scurvy = 0,
		Dysentery,
		Malaria,
		Typhus,
		Syphilis,
		Dehydration,
		Starvation,
		Maimed
	}

	public enum CrewStateEffect
	{
		WorkingSkillBonus = 0,
		WorkingSkillBonusPerDay,
		RandomWorkingSkillBonus,
		RandomWorkingSkillBonusPerDay,
		AllWorkingSkillsBonus,
		MaxHPBonusPerc,
		MaxHPBonusPerDay,
		DieHardBonus
	}

	public StateEffectSpec[] EffectSpecs;
	public List<State> States;

	public static bool IsSickState(CrewStateType state)
	{
		switch (state)
		{
			case CrewStateType.Scurvy:
			case CrewStateType.Dysentery:
			case CrewStateType.Malaria:
			case CrewStateType.Typhus:
			case CrewStateType.Syphilis:
				return true;
		}
		return false;
	}

	public StateEffectSpec GetEffectSpec(CrewStateEffect effect)
	{
		// Returns the first spec of that type, or null when none has it; Init passes that null on
		// to the effect's ParseParams.
		return Array.Find(EffectSpecs, s => s.Type.Equals(effect));
	}

	/// <summary>
	/// Parses the effect specs' types, then each state's effect values against them. Runs once.
	/// </summary>
	public void Init()
	{
		foreach (StateEffectSpec spec in EffectSpecs)
		{
			if (spec.sourceTypes != null)
				spec.ParseParams();
		}
		foreach (State state in States)
		{
			foreach (StateEffect effect in state.Effects)
			{
				if (effect.sourceParams != null)
					effect.ParseParams(GetEffectSpec(effect.Type));
			}
		}
	}

	public List<StateEffect> GetEffectsFromState(CrewStateType type)
	{
		State state = States.Find(s => s.Type == type);
		// An unknown state gives a new empty list, so callers can loop without a null check. A
		// known state returns its own list, not a copy.
		return state != null ? state.Effects : new List<StateEffect>();
	}
}
