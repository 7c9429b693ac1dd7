using System;
using UnityEngine;

/// <summary>
/// The combat actor of each creature category (kept apart from the tables, as it names the combat specs).
/// </summary>
public partial class EnemiesDB
{
	/// <summary>
	/// The combat actor that fights as this creature category.
	/// </summary>
	public static bool ToCombatActor(EnemyCategory category, out CombatActorSpec.ActorType actor)
	{
		switch (category)
		{
			case EnemyCategory.SpermWhale: actor = CombatActorSpec.ActorType.SpermWhale; return true;
			case EnemyCategory.BlueWhale: actor = CombatActorSpec.ActorType.BlueWhale; return true;
			case EnemyCategory.HumpbackWhale: actor = CombatActorSpec.ActorType.HumpbackWhale; return true;
			case EnemyCategory.GrayWhale: actor = CombatActorSpec.ActorType.GrayWhale; return true;
			case EnemyCategory.SouthernRightWhale: actor = CombatActorSpec.ActorType.SouthernRightWhale; return true;
			case EnemyCategory.BowheadWhale: actor = CombatActorSpec.ActorType.BowheadWhale; return true;
			case EnemyCategory.Orca: actor = CombatActorSpec.ActorType.KillerWhale; return true;
			case EnemyCategory.Narwhal: actor = CombatActorSpec.ActorType.Narwhal; return true;
			case EnemyCategory.Shark: actor = CombatActorSpec.ActorType.Shark; return true;
		}
		actor = CombatActorSpec.ActorType.SpermWhale;
		return false;
	}

	/// <summary>
	/// The actor of the new combat that fights as this creature category (same names as above).
	/// </summary>
	public static bool ToCombatActor(EnemyCategory category, out NewCombatActorSpec.ActorType actor)
	{
		CombatActorSpec.ActorType old;
		bool found = ToCombatActor(category, out old);
		actor = (NewCombatActorSpec.ActorType)Enum.Parse(typeof(NewCombatActorSpec.ActorType), old.ToString());
		return found;
	}
}
