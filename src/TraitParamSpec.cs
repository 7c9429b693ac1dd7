using System;
using UnityEngine;

/// <summary>
/// A trait's display name and the type of its parameter.
/// </summary>
[System.Serializable]
public class TraitParamSpec : DBParamSpec<CrewTraitSpecsDB.CrewTraitType>
{
	public string Name;
}
