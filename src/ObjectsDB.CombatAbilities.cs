using System;
using UnityEngine;

/// <summary>
/// The combat abilities that objects give (kept apart from the object table, as it names the combat specs).
/// </summary>
public partial class ObjectsDB
{
	/// <summary>
	/// The combat ability an object gives; the objects that give one also add its dice face.
	/// </summary>
	public static bool ToCombatAbility(ObjectType obj, out NewCombatAbilitySpec.AbilityType ability, out bool hasDiceFace)
	{
		hasDiceFace = true;
		switch (obj)
		{
			case ObjectType.KahekiliSpear: ability = NewCombatAbilitySpec.AbilityType.KahekiliSpear; return true;
			case ObjectType.GardinerRevolver: ability = NewCombatAbilitySpec.AbilityType.GardinerRevolver; return true;
			case ObjectType.HaidaOars: ability = NewCombatAbilitySpec.AbilityType.HaidaOars; return true;
			case ObjectType.WascoNecklace: ability = NewCombatAbilitySpec.AbilityType.WascoNecklace; return true;
			case ObjectType.RavenMedallion: ability = NewCombatAbilitySpec.AbilityType.RavenMedallion; return true;
			case ObjectType.RavenSpear: ability = NewCombatAbilitySpec.AbilityType.RavenSpear; return true;
		}
		hasDiceFace = false;
		ability = NewCombatAbilitySpec.AbilityType.NoAbility;
		return false;
	}
}
