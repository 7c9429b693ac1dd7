using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The crew traits: each trait's parameter spec and its values for crew and for the captain.
/// </summary>
[System.Serializable]
public partial class CrewTraitSpecsDB
{
	/// <summary>
	/// Character traits come in opposite pairs (2k positive, 2k+1 its opposite); the gameplay
	/// traits after them have no opposite; None is last.
	/// </summary>
	public enum CrewTraitType
	{
		Smart = 0, Dull,
		Diligent, Lazy,
		Healthy, Sickly,
		Strong, Weak,
		Generous, Greedy,
		Sociable, Solitary,
		Funny, Annoying,
		OpenMinded, CloseMinded,
		Xenophilous, Xenophobic,
		Moderate, Drunkard,
		Gourmet, Gluttonous,
		Teetotal, Rowdy,
		Skeptical, Superstitious,
		OldSeaDog, Seasick,
		Swimmer, NonSwimmer,
		Grateful,
		Insured,
		Orphan,
		Musician,
		SlopEater,
		Cannibal,
		Sodomite,
		None
	}

	public List<TraitParamSpec> ParamSpecs;
	public List<TraitParam> Parameters;
	public List<TraitParam> ParametersCaptain;

	public static bool IsGameplayTrait(CrewTraitType trait)
	{
		return trait >= CrewTraitType.Grateful;
	}

	public static bool IsTraitInCharacterCreation(CrewTraitType trait)
	{
		return !IsGameplayTrait(trait);
	}

	public static bool IsTraitPositive(CrewTraitType trait)
	{
		switch (trait)
		{
			case CrewTraitType.Grateful:
			case CrewTraitType.Insured:
			case CrewTraitType.Orphan:
			case CrewTraitType.Musician:
			case CrewTraitType.SlopEater:
				return true;
			case CrewTraitType.Cannibal:
			case CrewTraitType.Sodomite:
			case CrewTraitType.None:
				return false;
		}
		return (int)trait % 2 == 0;
	}

	/// <summary>
	/// Parses each parameter's text against its spec's type. Runs once (the texts are dropped).
	/// </summary>
	public void Init()
	{
		foreach (TraitParamSpec spec in ParamSpecs)
		{
			if (spec.sourceType != null)
				spec.ParseParam();
		}
		foreach (TraitParam param in Parameters)
		{
			if (param.sourceParam != null)
				param.ParseParam(GetSpec(param.Type));
		}
		foreach (TraitParam param in ParametersCaptain)
		{
			if (param.sourceParam != null)
				param.ParseParam(GetSpec(param.Type));
		}
	}

	public TraitParamSpec GetSpec(CrewTraitType trait)
	{
		return ParamSpecs.Find(s => s.Type == trait);
	}

	/// <summary>
	/// The parsed value of a trait for a crew member, or for the captain when captain is true.
	/// </summary>
	public object GetParameter(CrewTraitType trait, bool captain = false)
	{
		List<TraitParam> list = captain ? ParametersCaptain : Parameters;
		TraitParam param = list.Find(p => p.Type == trait);
		return param != null ? param.Parameter : null;
	}
}
