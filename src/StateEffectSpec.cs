using System;
using UnityEngine;

/// <summary>
/// The parameter types of a state effect.
/// </summary>
[System.Serializable]
public class StateEffectSpec : DBParamsSpec<CrewStateSpecsDB.CrewStateEffect>
{
}
