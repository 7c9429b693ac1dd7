using System;
using UnityEngine;

/// <summary>
/// One effect of a crew state with its parameter values.
/// </summary>
[System.Serializable]
public class StateEffect : DBParams<StateEffectSpec, CrewStateSpecsDB.CrewStateEffect>
{
}
