/*
 * Serializable record of one combat ability applied to an actor ID, with integer parameters and
 * modifiers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class NewCombatAbility{
	public NewCombatAbilitySpec.AbilityType Ability;
	public int IDAffected;
	public List<int> Parameters;
	public List<NewCombatModifier> Modifiers;

	public NewCombatAbility(){
		Ability = NewCombatAbilitySpec.AbilityType.NoAbility;
		// The parameterless defaults pair NoAbility with an IDAffected of -1 and empty lists.
		IDAffected = -1;
		Parameters = new List<int> ();
		Modifiers = new List<NewCombatModifier> ();
	}

	public NewCombatAbility(NewCombatAbilitySpec.AbilityType ability, int actor){
		Ability = ability;
		IDAffected = actor;
		Parameters = new List<int>();
	}
}
