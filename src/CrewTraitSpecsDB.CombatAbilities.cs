using System;
using UnityEngine;

/// <summary>
/// The combat abilities that crew traits give (kept apart from the trait tables, as it names the combat specs).
/// </summary>
public partial class CrewTraitSpecsDB
{
	public static bool ToCombatAbility(CrewTraitType trait, out NewCombatAbilitySpec.AbilityType ability)
	{
		switch (trait)
		{
			case CrewTraitType.Strong: ability = NewCombatAbilitySpec.AbilityType.Strong; return true;
			case CrewTraitType.Weak: ability = NewCombatAbilitySpec.AbilityType.Weak; return true;
			case CrewTraitType.Swimmer: ability = NewCombatAbilitySpec.AbilityType.Swimmer; return true;
			case CrewTraitType.NonSwimmer: ability = NewCombatAbilitySpec.AbilityType.NonSwimmer; return true;
		}
		ability = NewCombatAbilitySpec.AbilityType.NoAbility;
		return false;
	}
}
