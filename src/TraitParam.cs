using System;
using UnityEngine;

/// <summary>
/// A trait's parameter value and its description text.
/// </summary>
[System.Serializable]
public class TraitParam : DBParam<TraitParamSpec, CrewTraitSpecsDB.CrewTraitType>
{
	public string Description;
}
