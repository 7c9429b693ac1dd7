using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A crew state: its adjective, description and effects.
/// </summary>
[System.Serializable]
public class State
{
	public CrewStateSpecsDB.CrewStateType Type;
	public string Adjective;
	public string Description;
	public List<StateEffect> Effects;
}
