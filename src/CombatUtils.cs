/*
 * Holds the combat rules and helpers, all working on the shared CombatState (actors, current
 * commands, turn, random condition, memory items) and on CombatSpecs tuning values. A single
 * exchange runs like this: RollDiceAttack and RollDiceDodge produce faces;
 * IsAttackingRollSuccessful turns the two faces into a damage type through ModifyRolls, the
 * before-checks, the roll bonuses, the after-checks and a margin rule; GetDamageDealt turns that
 * type into points; the ApplyPost methods then add statuses to actors. Other helpers pick targets,
 * build actors from the crew database and score the end of combat. The scoring is split into
 * GetActorOutcomes and then ApplyActorOutcomes. Specs stays unset until OnLevelLoaded runs, so
 * every rule that reads it depends on that call happening first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Is a MonoBehaviour so it can hold scene references to the state and the encounter generator. Its
/// methods read and write State directly rather than copying it, so changes are visible to every
/// caller at once.
/// </summary>
public class CombatUtils : MonoBehaviour
{
	/// <summary>
	/// Shared combat state that nearly every method reads and that several methods change, for
	/// example through statuses, positions and command targets.
	/// </summary>
	public CombatState State;
	/// <summary>
	/// Of the methods here, only GetNoQuarterPirate uses this, to create an extra pirate actor.
	/// </summary>
	public CombatEncountersGenerator EncountersGenerator;

	/// <summary>
	/// Cached tuning values for the current level, assigned in OnLevelLoaded. Until then it is null
	/// and any method that reads a threshold or bonus from it will fail.
	/// </summary>
	private CombatSpecs Specs;

	/// <summary>
	/// Copies the level's combat specs into the cached field. Call it before any roll resolution,
	/// damage or condition lookup.
	/// </summary>
	private void OnLevelLoaded()
	{
		Specs = Singleton<LevelManager>.Instance.CombatSpecs;
	}

	public CombatActor GetCaptainActor()
	{
		// Returns the first actor whose type is Captain, or null when the combat has none.
		return State.Actors.FirstOrDefault(a => a.Actor == CombatActorSpec.ActorType.Captain);
	}

	public bool IsCaptainDead()
	{
		// A missing captain counts as alive, so this returns false when GetCaptainActor finds
		// nothing.
		CombatActor captain = GetCaptainActor();
		if (captain != null)
		{
			if (captain.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Decides whether face1 should replace face2 when a re-roll is allowed. In attack mode,
	/// Hunting faces are what count; in defence mode, Sailing faces are. Ties return false, so a
	/// re-roll only wins by being strictly better and the first roll stays otherwise.
	/// </summary>
	public bool IsBetterDiceFace(CombatAttackDiceFace face1, CombatAttackDiceFace face2, bool attack)
	{
		if (attack)
		{
			// Two same-kind faces are compared by value only. For example, Hunting 3 against
			// Hunting 3 keeps the first roll.
			if (face1.Face == CombatAttackDice.FaceType.Hunting && face2.Face == CombatAttackDice.FaceType.Hunting)
			{
				return face1.Value > face2.Value;
			}
			
			// A Hunting face beats only Empty or Sailing. Hunting against Special returns false,
			// so a Special face is never thrown away for a Hunting one.
			if (face1.Face == CombatAttackDice.FaceType.Hunting && (face2.Face == CombatAttackDice.FaceType.Empty || face2.Face == CombatAttackDice.FaceType.Sailing))
			{
				return true;
			}

			// A Special face beats Empty, Sailing and another Special, but not Hunting. So Special
			// replacing Special returns true and the second roll is taken.
			if (face1.Face == CombatAttackDice.FaceType.Special && face2.Face != CombatAttackDice.FaceType.Hunting)
			{
				return true;
			}
			return false;
		} else
		{ 
			// This branch mirrors the attack branch for dodges, with Sailing in the role that
			// Hunting has above.
			if (face1.Face == CombatAttackDice.FaceType.Sailing && face2.Face == CombatAttackDice.FaceType.Sailing)
			{
				return face1.Value > face2.Value;
			}

			if (face1.Face == CombatAttackDice.FaceType.Sailing && (face2.Face == CombatAttackDice.FaceType.Empty || face2.Face == CombatAttackDice.FaceType.Hunting))
			{
				return true;
			}

			if (face1.Face == CombatAttackDice.FaceType.Special && face2.Face != CombatAttackDice.FaceType.Sailing)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Picks the face a caller would give up first: any Empty face, else the lowest Hunting or
	/// Sailing face, else null when every face is Special.
	/// </summary>
	public CombatAttackDiceFace GetLeastValuableDiceFace(CombatAttackDice dice)
	{
		CombatAttackDiceFace emptyFace = dice.Faces.FirstOrDefault(f => f.Face == CombatAttackDice.FaceType.Empty);
		if (emptyFace != null)
		{
			return emptyFace;
		}
		
		// OrderBy is stable, so when two faces tie on value, the one earlier in Faces is returned.
		List<CombatAttackDiceFace> lowDiceFaces = dice.Faces.Where(f => f.Face == CombatAttackDice.FaceType.Hunting || f.Face == CombatAttackDice.FaceType.Sailing).OrderBy(f => f.Value).ToList();
		if (lowDiceFaces.Count > 0)
		{
			return lowDiceFaces.First();
		}
		
		return null;
	}

	/// <summary>
	/// Lets an AncestorsProtection man on the defender's boat cancel the incoming attack roll. Only
	/// the first such targettable man rolls. A special face of value 48 turns the attacker's face
	/// into Empty 0. The change is made to attCommand.Roll itself, so every later read of that roll
	/// in the exchange sees the cancelled face.
	/// </summary>
	public void ModifyRolls(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, Combat2Command defCommand)
	{
		if (defActor != null)
		{
			// GetTargettableMenOnSameWhaleboat returns an empty list when the defender is not
			// aboard a boat, so non-boat defenders never trigger this.
			if (GetTargettableMenOnSameWhaleboat(defActor).Count(a => a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.AncestorsProtection)) > 0)
			{
				CombatActor plankSpear = GetTargettableMenOnSameWhaleboat(defActor).FirstOrDefault(a => a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.AncestorsProtection));
				if (IsSpecialDiceSideAvailable(plankSpear))
				{
					CombatAttackDiceFace roll = plankSpear.AttackDice.Roll();
					if (roll.Face == CombatAttackDice.FaceType.Special && roll.Value == 48)
					{
						attCommand.Roll.Face = CombatAttackDice.FaceType.Empty;
						attCommand.Roll.Value = 0;
					}
				}
			}
		}
	}

	public CombatAttackDiceFace RollDiceAttack(CombatActor actor, Combat2Command command, CombatActor defActor)
	{
		// Rolls once, then rolls a second time when any advantage applies. Some apply always
		// (BeyondNature, FrenzyOfRaven). Others depend on the target: ThinkingTwice only against
		// sea creatures, OpportunisticAttack only against a defender with a ManAtSea status,
		// GardinerRevolver only against humans.
		CombatAttackDiceFace roll = actor.AttackDice.Roll();
		if (actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.BeyondNature) || 
		    actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.FrenzyOfRaven) || 
			(actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ThinkingTwice) && CombatActorSpec.IsSeaCreature(defActor.Actor)) ||
			(actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.OpportunisticAttack) && defActor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0) ||
			(actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.GardinerRevolver) && CombatActorSpec.IsHuman(defActor.Actor)))
		{
			CombatAttackDiceFace roll2 = actor.AttackDice.Roll();
			// The second roll replaces the first only if IsBetterDiceFace in attack mode prefers
			// it. For example, a first roll of Hunting 2 followed by Sailing 4 keeps Hunting 2.
			if (IsBetterDiceFace(roll2, roll, true))
			{
				roll = roll2;
			}
		}

		return roll;
	}

	public CombatAttackDiceFace RollDiceDodge(CombatActor actor, Combat2Command command, CombatActor attActor)
	{
		// Works like RollDiceAttack but for dodges, and compares in defence mode, where Sailing
		// faces win.
		CombatAttackDiceFace roll = actor.AttackDice.Roll();
		if (actor != null)
		{
			// SmoothHelmsman grants the re-roll only when the attacker is not an on-board enemy
			// type.
			if (actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.BeyondNature) || 
			    actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.CrashDive) || 
				actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.SixthSense) ||
				(actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.SmoothHelmsman) && !CombatActorSpec.IsEnemyOnBoard(attActor.Actor)))
			{
				CombatAttackDiceFace roll2 = actor.AttackDice.Roll();
				if (IsBetterDiceFace(roll2, roll, false))
				{
					roll = roll2;
				}
			}
		}

		return roll;
	}

	/// <summary>
	/// Settles the exchange from the raw faces alone, before any bonus is added. The checks run in
	/// a fixed order and the first match sets damageType and returns true; the caller then skips
	/// all numeric comparison. On false the out value is only a placeholder, and the caller does
	/// not use it.
	/// </summary>
	public bool IsRollResolvedBefore(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, Combat2Command defCommand, out CombatCommandSpec.DamageType damageType)
	{
		// Checks on the attacker's special faces apply only while its special side is available. A
		// random condition, or the defender's own triggered dodge, can switch it off.
		if (IsSpecialDiceSideAvailable(attActor))
		{
			// This test must stay ahead of the general list below. That list also contains 36, so
			// an attacker with DeadlyJaws who shows special 36 gets Critical, while any other
			// attacker showing 36 gets Normal.
			if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.DeadlyJaws) && attCommand.Roll.Face == CombatAttackDice.FaceType.Special && attCommand.Roll.Value == 36)
			{
				damageType = CombatCommandSpec.DamageType.Critical;
				return true;
			}

			// Every special value listed here forces at least a Normal hit, whatever the dodge
			// showed. ApplyPostDamageEffect attaches further effects to these same values.
			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && (attCommand.Roll.Value == 2 || attCommand.Roll.Value == 7 || attCommand.Roll.Value == 12 ||
																		  attCommand.Roll.Value == 15 || attCommand.Roll.Value == 19 || attCommand.Roll.Value == 23 ||
																		  attCommand.Roll.Value == 32 || attCommand.Roll.Value == 36))
			{
				damageType = CombatCommandSpec.DamageType.Normal;
				return true;
			}

			// The special 54 and 56 results depend on the defender's kind. Against any other kind
			// of defender they fall through to the later checks and to normal comparison.
			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && attCommand.Roll.Value == 54 && CombatActorSpec.IsSeaCreature(defActor.Actor))
			{
				damageType = CombatCommandSpec.DamageType.Critical;
				return true;
			}

			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && attCommand.Roll.Value == 56 && CombatActorSpec.IsHuman(defActor.Actor))
			{
				damageType = CombatCommandSpec.DamageType.Instadeath;
				return true;
			}
		}

		// DeepDiver needs a Sailing dodge exactly equal to the threshold; any other Sailing value
		// is compared normally.
		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.DeepDiver) && defCommand.Roll.Face == CombatAttackDice.FaceType.Sailing && defCommand.Roll.Value == Specs.DeepDiverDefenseThreshold)
		{
			damageType = CombatCommandSpec.DamageType.Miss;
			return true;
		}

		// The defender checks that force a Miss run after the attacker's special faces. So, for
		// example, a forced Normal hit from the list above still lands even when the defender's
		// DeepDiver condition is met.
		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.HaidaOars) && defCommand.Roll.Face != CombatAttackDice.FaceType.Hunting && defCommand.Roll.Value == Specs.HaidaOarsDefenseThreshold)
		{
			damageType = CombatCommandSpec.DamageType.Miss;
			return true;
		}

		// PowerfulGrip is checked before Fencing. When both conditions hold, the attacker's
		// Critical wins over the defender's Miss.
		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.PowerfulGrip) && attCommand.Roll.Face == CombatAttackDice.FaceType.Hunting && attCommand.Roll.Value >= Specs.PowerfulGripAttackThreshold)
		{
			damageType = CombatCommandSpec.DamageType.Critical;
			return true;
		}

		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Fencing) && defCommand.Roll.Face == CombatAttackDice.FaceType.Hunting && defCommand.Roll.Value >= Specs.FencingDefenseThreshold)
		{
			damageType = CombatCommandSpec.DamageType.Miss;
			return true;
		}

		damageType = CombatCommandSpec.DamageType.Normal;
		return false;
	}

	/// <summary>
	/// Runs on the values after bonuses and clamping. Like IsRollResolvedBefore, the first match
	/// wins. ParasiticArmor comes first, so a weak enough attack misses even when KahekiliSpear or
	/// MassiveSkull would otherwise make it Critical.
	/// </summary>
	public bool IsRollResolvedAfter(CombatActor attActor, Combat2Command attCommand, int attValue, CombatActor defActor, Combat2Command defCommand, int defValue, out CombatCommandSpec.DamageType damageType)
	{
		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ParasiticArmor) && attValue <= Specs.ParasiticArmorAttackThreshold)
		{
			damageType = CombatCommandSpec.DamageType.Miss;
			return true;
		}

		// KahekiliSpear turns any winning roll into a Critical. For example, attack 3 against
		// defence 2 fails the margin rule's Critical test (3 is not above 4), yet returns Critical
		// here.
		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.KahekiliSpear) && attValue > 0 && attValue > defValue)
		{
			damageType = CombatCommandSpec.DamageType.Critical;
			return true;
		}
		
		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.MassiveSkull) && attValue >= Specs.MassiveSkullAttackThreshold)
		{
			damageType = CombatCommandSpec.DamageType.Critical;
			return true;
		}

		damageType = CombatCommandSpec.DamageType.Normal;
		return false;
	}

	/// <summary>
	/// Main resolution for one attack against its dodge. It returns Miss, Normal, Critical or
	/// Instadeath, and through the out values it exposes the numbers that GetDamageDealt and
	/// ApplyPostDamageEffect take. When a before-check settles the result, the out values are still
	/// the raw face values with no bonus added.
	/// </summary>
	public CombatCommandSpec.DamageType IsAttackingRollSuccessful(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, Combat2Command defCommand, out int attValue, out int defValue)
	{
		// Must run first, because it can empty the attacker's face before that face is turned into
		// a number.
		ModifyRolls(attActor, attCommand, defActor, defCommand);

		// Only a Hunting face counts as attack strength and only a Sailing face counts as defence
		// strength; every other face counts as 0. With no dodge command the defence value is 0.
		attValue = attCommand.Roll.Face == CombatAttackDice.FaceType.Hunting ? attCommand.Roll.Value : 0;
		defValue = defCommand == null || defCommand.Roll.Face != CombatAttackDice.FaceType.Sailing ? 0 : defCommand.Roll.Value;

		CombatCommandSpec.DamageType beforeDamageType;
		if (IsRollResolvedBefore(attActor, attCommand, defActor, defCommand, out beforeDamageType))
		{
			return beforeDamageType;
		}

		// Bonuses are added only after the before-checks, so a face-triggered result is never
		// affected by bonuses.
		attValue += GetAttackingRollBonus(attActor, attCommand, defActor);
		defValue += GetDefensiveRollBonus(attActor, defActor, defCommand);

		// Bonuses can be negative, for example a random-condition parameter, so both totals are
		// floored at 0 before they are compared.
		attValue = Mathf.Max(0, attValue);
		defValue = Mathf.Max(0, defValue);

		CombatCommandSpec.DamageType afterDamageType;
		if (IsRollResolvedAfter(attActor, attCommand, attValue, defActor, defCommand, defValue, out afterDamageType))
		{
			return afterDamageType;
		}

		// Critical needs the attack to beat both twice the defence and the defence plus one.
		// Attack 2 against 0 gives Critical; 1 against 0 gives Normal; 5 against 2 gives Critical;
		// 4 against 2 gives Normal. Equal values, or an attack of 0, give Miss.
		if (attValue > 0 && attValue > defValue * 2 && attValue > defValue + 1)
		{
			return CombatCommandSpec.DamageType.Critical;
		} else if (attValue > 0 && attValue > defValue)
		{
			return CombatCommandSpec.DamageType.Normal;
		} else
		{
			return CombatCommandSpec.DamageType.Miss;
		}
	}

	/// <summary>
	/// Finds the static spec for an actor. It searches the generic actor specs by type, then the
	/// whale specs by type and age, then the enemy specs by type and level, and returns null when
	/// none match. If a type appears in more than one list, the earlier list wins.
	/// </summary>
	public CombatActorSpec GetActorSpec(CombatActor actor)
	{
		CombatActorSpec spec = Specs.ActorSpecs.FirstOrDefault(s => s.Actor == actor.Actor);
		if (spec != null)
		{
			return spec;
		}

		spec = Specs.WhaleActorSpecs.FirstOrDefault(s => s.Actor == actor.Actor && s.WhaleAge == actor.WhaleAge);
		if (spec != null)
		{
			return spec;
		}

		spec = Specs.EnemyActorSpecs.FirstOrDefault(s => s.Actor == actor.Actor && s.Level == actor.Level);
		return spec;
	}

	/// <summary>
	/// Current HP divided by maximum HP, in floating point. When GetMaxHealth returns 0, the
	/// division gives infinity or NaN rather than throwing.
	/// </summary>
	public float GetHPRatio(CombatActor actor)
	{
		float hp = actor.HP;
		float maxHP = GetMaxHealth(actor);
		return hp / maxHP;
	}

	/// <summary>
	/// Crew members read their maximum from the crew database. Every other actor needs a spec that
	/// is a CombatEnemyActorSpec; when there is none, the method logs a message and returns 0.
	/// </summary>
	public int GetMaxHealth(CombatActor actor)
	{
		if (CombatActorSpec.IsCrewMember(actor.Actor))
		{
			return Singleton<DBUtils>.Instance.GetMaxHealth(actor.IDRef);
		} else
		{
			CombatEnemyActorSpec spec = GetActorSpec(actor) as CombatEnemyActorSpec;
			if (spec == null)
			{
				Debug.Log("Unable to get max hp for actor " + actor.ID);
				return 0;
			}
			return spec.HPMax;
		}
	}

	/// <summary>
	/// Returns the actor with the highest GetLevel. OrderByDescending is stable, so on a tie the
	/// earliest actor in the list wins. First throws if the list is empty.
	/// </summary>
	public CombatActor GetMaxLevelActor(List<CombatActor> actors)
	{
		return actors.OrderByDescending(a => GetLevel(a)).First();
	}

	/// <summary>
	/// Levels come from different places by kind. Sea creatures use their spec's WhaleAge cast to
	/// int; indigenous actors and on-board enemies use their spec's Level; crew use the database.
	/// Anything else returns 0.
	/// </summary>
	public int GetLevel(CombatActor actor)
	{
		if (CombatActorSpec.IsSeaCreature(actor.Actor))
		{
			CombatWhaleActorSpec spec = GetActorSpec(actor) as CombatWhaleActorSpec;
			return (int) spec.WhaleAge;
		} else
		{
			if (CombatActorSpec.IsIndigenous(actor.Actor) || CombatActorSpec.IsEnemyOnBoard(actor.Actor))
			{
				CombatEnemyActorSpec spec = GetActorSpec(actor) as CombatEnemyActorSpec;
				return spec.Level;
			} else
			{
				if (CombatActorSpec.IsCrewMember(actor.Actor))
				{
					return Singleton<DBUtils>.Instance.GetLevel(actor.IDRef);
				}
			}
		}

		return 0;
	}


	/// <summary>
	/// Converts a spec's multiplier kind into a number of dice. Skill-based counts are floored at
	/// 1. Size gives whale age plus one, so an age whose enum value is 2 rolls 3 dice. Level passes
	/// actor.Level through unchanged. Any kind not handled falls back to 1.
	/// </summary>
	public int GetDiceMultiplier(CombatActorSpec.DiceMultiplier diceMultiplier, CombatActor actor)
	{
		switch (diceMultiplier)
		{
			case CombatActorSpec.DiceMultiplier.None:
				return 1;
			case CombatActorSpec.DiceMultiplier.Hunting:
				return Mathf.Max(1, Singleton<DBUtils>.Instance.GetWorkingSkillLevel(actor.IDRef, CrewClassDB.WorkingSkillType.Hunting));
			case CombatActorSpec.DiceMultiplier.Science:
				return Mathf.Max(1, Singleton<DBUtils>.Instance.GetWorkingSkillLevel(actor.IDRef, CrewClassDB.WorkingSkillType.Science));
			case CombatActorSpec.DiceMultiplier.Size:
				CombatWhaleActorSpec spec = (CombatWhaleActorSpec) GetActorSpec(actor);
				int age = (int) spec.WhaleAge;
				return age + 1;
			case CombatActorSpec.DiceMultiplier.Level:
				return actor.Level;
		}
		return 1;
	}

	/// <summary>
	/// Critical returns the maximum possible roll with no randomness, so 3 dice of 6 faces give 18.
	/// Normal sums one die per roll; the integer Random.Range excludes its upper bound, so each die
	/// gives 1 to diceFaces. Every other type, including Instadeath, gives 0.
	/// </summary>
	public int GetDamageRoll(int diceFaces, int rolls, CombatCommandSpec.DamageType damageType)
	{
		if (damageType == CombatCommandSpec.DamageType.Critical)
		{
			return diceFaces * rolls;
		} else if (damageType == CombatCommandSpec.DamageType.Normal)
		{
			int result = 0;
			for (int roll = 0; roll < rolls; roll++)
			{
				result += UnityEngine.Random.Range(1, diceFaces + 1);
			}
			return result;
		}
		return 0;
	}

	/// <summary>
	/// Heal amount: the number of dice comes from the spec's heal multiplier and each die has
	/// BaseHealDiceFaces faces. Unlike damage, there is no critical case, so the result is always a
	/// random sum.
	/// </summary>
	public int GetPointsHealed(CombatActor healer)
	{
		CombatActorSpec healerSpec = GetActorSpec(healer);
		int faces = healerSpec.BaseHealDiceFaces;
		int dice = GetDiceMultiplier(healerSpec.HealDiceMultiplier, healer);
		int result = 0;
		for (int roll = 0; roll < dice; roll++)
		{
			result += UnityEngine.Random.Range(1, faces + 1);
		}
		return result;
	}

	/// <summary>
	/// A counter-attack triggered by the defender's dodge showing special 51 while its special side
	/// is available. The bow man of the defender's boat rolls; on a Hunting face, the attacker
	/// receives a normal damage roll. Face count comes from the bow man's spec and dice count from
	/// that spec's multiplier evaluated for the defender.
	/// </summary>
	public void ApplyPostAttackEffect(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, Combat2Command defCommand)
	{
		if (defActor != null && IsSpecialDiceSideAvailable(defActor) && defCommand != null && defCommand.Roll.Face == CombatAttackDice.FaceType.Special && defCommand.Roll.Value == 51)
		{
			// Takes the first targettable man in the Bow position. With no such man, or a defender
			// not on a boat, nothing happens.
			CombatActor bowActor = GetTargettableMenOnSameWhaleboat(defActor).FirstOrDefault(a => a.Position == CombatActorSpec.CombatPosition.Bow);
			if (bowActor != null)
			{
				CombatAttackDiceFace roll = bowActor.AttackDice.Roll();
				if (roll.Face == CombatAttackDice.FaceType.Hunting)
				{
					CombatActorSpec spec = GetActorSpec(bowActor);
					int faces = spec.BaseCombatDiceFaces;
					int dice = GetDiceMultiplier(spec.CombatDiceMultiplier, defActor);
					int pts = GetDamageRoll(faces, dice, CombatCommandSpec.DamageType.Normal);
					// Damage is recorded as an HPDown status issued by the defender, not
					// subtracted from HP here, so later status handling decides the final HP.
					attActor.AddStatus(CombatActorStatus.ActorStatusType.HPDown, pts, defActor.ID, State.Turn);
				}
			}
		}
	}

	/// <summary>
	/// Applies the side effects of a hit. It expects the hit's damage to be already recorded as
	/// HPDown statuses, since several steps read those statuses. The order matters: WarriorTrance
	/// and RavenMedallion can remove or zero pending damage before TillTheLastGasp checks whether
	/// that damage would be lethal.
	/// </summary>
	public void ApplyPostDamageEffect(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, Combat2Command defCommand, int attValue, int defValue)
	{
		if (IsSpecialDiceSideAvailable(attActor))
		{
			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && (attCommand.Roll.Value == 2 || attCommand.Roll.Value == 7 || attCommand.Roll.Value == 12))
			{
				// Boat effects target the defender's parent actor. First throws if the defender
				// has no parent with a matching ID.
				CombatActor parentActor = State.Actors.First(a => a.ID == defActor.IDParentActor);
				if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ForceOfNature))
				{
					// ForceOfNature destroys the boat outright; without it, Capsize throws the
					// crew into the water.
					parentActor.AddStatus(CombatActorStatus.ActorStatusType.Destroyed, -1, parentActor.ID, State.Turn);
				} else
				{
					Capsize(parentActor, attActor);
				}
			}

			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && (attCommand.Roll.Value == 15 || attCommand.Roll.Value == 19 || attCommand.Roll.Value == 23))
			{
				CombatActor parentActor = State.Actors.First(a => a.ID == defActor.IDParentActor);
				Overboard(parentActor, attActor);
			}

			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && attCommand.Roll.Value == 41)
			{
				// The extra pirate is only queued and joins when the turn ends. When the enemy
				// side already has three card actors, GetNoQuarterPirate returns null and nothing
				// is queued.
				CombatActor noQuarterPirate = GetNoQuarterPirate();
				if (noQuarterPirate != null)
				{
					State.ActorsToAddAtEndTurn.Add(noQuarterPirate);
				}
			}

			if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.DeadlyJaws) && attCommand.Roll.Face == CombatAttackDice.FaceType.Special && attCommand.Roll.Value == 36)
			{
				// Maiming is written straight into the crew database through the defender's IDRef,
				// so it outlasts the combat.
				Singleton<DBUtils>.Instance.SetState(defActor.IDRef, CrewStateSpecsDB.CrewStateType.Maimed, true);
			}
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Unstoppable))
		{
			// Unstoppable clears the attacker's own Fastened and Bleeding statuses after every
			// hit, whoever issued them.
			attActor.ActiveStatuses.RemoveAll(s => s.Status == CombatActorStatus.ActorStatusType.Fastened || s.Status == CombatActorStatus.ActorStatusType.Bleeding);
		}

		if ((attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.PowerfulGrip) && attCommand.Roll.Face == CombatAttackDice.FaceType.Hunting && attCommand.Roll.Value >= Specs.PowerfulGripAttackThreshold) ||
		    attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.SharpenedSpears) || attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.TheDevilsTouch) ||
		    (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && (attCommand.Roll.Value == 32 || attCommand.Roll.Value == 36) && IsSpecialDiceSideAvailable(attActor)))
		{
			// Bleeding is derived from the HPDown status this same attacker put on the defender.
			CombatActiveStatus status = defActor.ActiveStatuses.FirstOrDefault(s => s.Status == CombatActorStatus.ActorStatusType.HPDown && s.IDIssuer == attActor.ID);
			// Adding 0.999 and then truncating rounds up any fraction of at least 0.001. With
			// HPDown 5 and a multiplier of 0.5: 2.5 + 0.999 = 3.499, giving 3. An exact 2.0 gives
			// 2.999, which truncates to 2.
			int bleeding = (int) (status.Parameter * Specs.BleedingDamageMultiplier + 0.999f);
			defActor.AddStatus(CombatActorStatus.ActorStatusType.Bleeding, bleeding, attActor.ID, State.Turn);
		}

		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WarriorTrance) && attValue <= Specs.WarriorTranceAttackThreshold)
		{
			// Removes every HPDown status on the defender, including ones from other issuers, when
			// the attack value was low enough.
			defActor.ActiveStatuses.RemoveAll(s => s.Status == CombatActorStatus.ActorStatusType.HPDown);
		}

		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.RavenMedallion))
		{
			// Adds up all pending HPDown on the defender. When that total would bring HP to 0 or
			// below, a single random draw can zero every one of those statuses.
			List<CombatActiveStatus> cstatus = defActor.ActiveStatuses.Where(s => s.Status == CombatActorStatus.ActorStatusType.HPDown).ToList();
			int hpDown = 0;
			cstatus.ForEach(s => hpDown += s.Parameter);
			if (hpDown >= defActor.HP && UnityEngine.Random.value < Specs.RavenMedallionIgnoreDamageChance)
			{
				cstatus.ForEach(s => s.Parameter = 0);
			}
		}

		if (defActor != null && IsSpecialDiceSideAvailable(defActor) && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.TillTheLastGasp))
		{
			List<CombatActiveStatus> cstatus = defActor.ActiveStatuses.Where(s => s.Status == CombatActorStatus.ActorStatusType.HPDown).ToList();
			int hpDown = 0;
			cstatus.ForEach(s => hpDown += s.Parameter);
			if (hpDown >= defActor.HP)
			{
				// This last-chance roll only fires when pending damage is lethal. With
				// FrenzyOfRaven, a second roll replaces the first only if it shows the needed
				// special face; otherwise the first roll is kept.
				CombatAttackDiceFace roll = defActor.AttackDice.Roll();
				if (defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.FrenzyOfRaven))
				{
					CombatAttackDiceFace roll2 = defActor.AttackDice.Roll();
					if (roll2.Face == CombatAttackDice.FaceType.Special && roll2.Value == 43)
					{
						roll = roll2;
					}
				}

				if (roll.Face == CombatAttackDice.FaceType.Special && roll.Value == 43)
				{
					CombatActorSpec spec = GetActorSpec(defActor);
					int faces = spec.BaseCombatDiceFaces;
					int dice = GetDiceMultiplier(spec.CombatDiceMultiplier, defActor);
					// A successful last gasp deals the defender's maximum dice damage to the
					// attacker, through the Critical branch of GetDamageRoll.
					int pts = GetDamageRoll(faces, dice, CombatCommandSpec.DamageType.Critical);
					attActor.AddStatus(CombatActorStatus.ActorStatusType.HPDown, pts, defActor.ID, State.Turn);
				}
			}
		}
	}

	public void ApplyPostMissEffect(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, Combat2Command defCommand)
	{
		// For a non-boat defender the comparison with GetDefenderTarget always holds. For a boat
		// it holds only when no lone RavenSpear man and no rudder man are found. The counter needs
		// a Hunting dodge face and the RavenSpear ability.
		if (defCommand != null && defActor == GetDefenderTarget(defActor) && defCommand.Roll.Face == CombatAttackDice.FaceType.Hunting && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.RavenSpear))
		{
			CombatActorSpec spec = GetActorSpec(defActor);
			int faces = spec.BaseCombatDiceFaces;
			int dice = GetDiceMultiplier(spec.CombatDiceMultiplier, defActor);
			// On a miss, the RavenSpear holder hits back with a normal damage roll from its own
			// dice, recorded on the attacker as HPDown.
			int pts = GetDamageRoll(faces, dice, CombatCommandSpec.DamageType.Normal);
			attActor.AddStatus(CombatActorStatus.ActorStatusType.HPDown, pts, defActor.ID, State.Turn);
		}
	}

	/// <summary>
	/// Builds the preview lines for what a hit would do, mirroring the conditions in
	/// ApplyPostDamageEffect. When a condition in either method changes, the other needs the same
	/// change to keep preview and outcome matching. Each line pairs the hash of a text key with a
	/// status name or label.
	/// </summary>
	public List<AttackEffectTooltipString> GetPostAttackEffectsTooltips(CombatActor attActor, Combat2Command attCommand)
	{
		List<AttackEffectTooltipString> result = new List<AttackEffectTooltipString>();

		// This is added before the roll check because Unstoppable does not depend on the face, so
		// it is listed even before any roll exists.
		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Unstoppable))
		{
			result.Add(new AttackEffectTooltipString("COMMANDEFFECT_04".GetHashCode(), GetStatusName(CombatActorStatus.ActorStatusType.Fastened)));
			result.Add(new AttackEffectTooltipString("COMMANDEFFECT_04".GetHashCode(), GetStatusName(CombatActorStatus.ActorStatusType.Bleeding)));
		}

		// Every entry after this point depends on the face, so without a roll only the
		// ability-based entries are returned.
		if (attCommand.Roll == null)
		{
			return result;
		}

		if (IsSpecialDiceSideAvailable(attActor))
		{
			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && (attCommand.Roll.Value == 2 || attCommand.Roll.Value == 7 || attCommand.Roll.Value == 12))
			{
				if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ForceOfNature))
				{
					result.Add(new AttackEffectTooltipString("COMMANDEFFECT_00".GetHashCode(), GetStatusName(CombatActorStatus.ActorStatusType.Destroyed)));
				} else
				{
					result.Add(new AttackEffectTooltipString("COMMANDEFFECT_00".GetHashCode(), GetStatusName(CombatActorStatus.ActorStatusType.Capsized)));
				}
			}

			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && (attCommand.Roll.Value == 15 || attCommand.Roll.Value == 19 || attCommand.Roll.Value == 23))
			{
				result.Add(new AttackEffectTooltipString("COMMANDEFFECT_01".GetHashCode(), "Overboard"));
			}

			if (attCommand.Roll.Face == CombatAttackDice.FaceType.Special && attCommand.Roll.Value == 41)
			{
				result.Add(new AttackEffectTooltipString("COMMANDEFFECT_02".GetHashCode(), string.Empty));
			}

			if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.DeadlyJaws) && attCommand.Roll.Face == CombatAttackDice.FaceType.Special && attCommand.Roll.Value == 36)
			{
				result.Add(new AttackEffectTooltipString("COMMANDEFFECT_03".GetHashCode(), "Maimed"));
			}
		}

		// Uses the same Bleeding condition as ApplyPostDamageEffect, so the preview lists Bleeding
		// exactly when a hit would apply it.
		if ((attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.PowerfulGrip) && attCommand.Roll.Face == CombatAttackDice.FaceType.Hunting && attCommand.Roll.Value >= Specs.PowerfulGripAttackThreshold) ||
			attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.SharpenedSpears) || attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.TheDevilsTouch) ||
			(attCommand.Roll.Face == CombatAttackDice.FaceType.Special && (attCommand.Roll.Value == 32 || attCommand.Roll.Value == 36) && IsSpecialDiceSideAvailable(attActor)))
		{
			result.Add(new AttackEffectTooltipString("COMMANDEFFECT_05".GetHashCode(), GetStatusName(CombatActorStatus.ActorStatusType.Bleeding)));
		}

		return result;
	}

	/// <summary>
	/// Chooses who actually defends when a boat is attacked. A lone targettable man holding
	/// RavenSpear comes first, then the man at the Rudder, then the boat itself. A non-boat
	/// defender always defends for itself.
	/// </summary>
	public CombatActor GetDefenderTarget(CombatActor defActor)
	{
		if (CombatActorSpec.IsBoat(defActor.Actor))
		{
			List<CombatActor> men = GetTargettableMenOnWhaleboat(defActor);
			
			if (men.Count == 1 && men.First().ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.RavenSpear))
			{
				return men.First();
			}
			
			CombatActor helmsman = men.FirstOrDefault(a => a.Position == CombatActorSpec.CombatPosition.Rudder);
			if (helmsman != null)
			{
				return helmsman;
			}
			return defActor;
		} else 
		{
			return defActor;
		}
	}

	/// <summary>
	/// Chooses who takes damage. Against a boat, GiantOfTheSea hits every targettable man;
	/// otherwise one man is picked at random. A boat with no targettable men gives an empty list,
	/// so no one is damaged.
	/// </summary>
	public List<CombatActor> GetDamageTargets(CombatActor attActor, CombatActor defActor)
	{
		List<CombatActor> result = new List<CombatActor>();
		if (CombatActorSpec.IsBoat(defActor.Actor))
		{
			List<CombatActor> men = GetTargettableMenOnWhaleboat(defActor);
			if (men.Count > 0)
			{
				if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.GiantOfTheSea))
				{
					result.AddRange(men);
				} else
				{
					result.Add(Utils.GetRandomListElement(men));
				}
			}
		} else
		{
			result.Add(defActor);
		}

		return result;
	}

	/// <summary>
	/// Converts a damage type into points. Miss gives 0, Instadeath gives exactly the defender's
	/// current HP, and the other types use (dice + flat bonus) × multiplier. For example, a
	/// Critical on 2 dice of 6 faces gives 12; with a bonus of 0 and a multiplier of 1.2 that is
	/// 14.4, which rounds to 14.
	/// </summary>
	public int GetDamageDealt(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, CombatCommandSpec.DamageType damageType, int attValue, int defValue)
	{
		if (damageType == CombatCommandSpec.DamageType.Miss)
		{
			return 0;
		}

		if (damageType == CombatCommandSpec.DamageType.Instadeath)
		{
			return defActor.HP;
		}

		CombatActorSpec spec = GetActorSpec(attActor);
		int faces = spec.BaseCombatDiceFaces;
		int dice = GetDiceMultiplier(spec.CombatDiceMultiplier, attActor);
		float diceDamage = GetDamageRoll(faces, dice, damageType);
		float bonus = GetDamageBonus(attActor, attCommand, defActor, damageType, attValue, defValue);
		float mult = GetDamageMultiplier(attActor, attCommand, defActor, damageType, attValue, defValue);

		return Mathf.RoundToInt((diceDamage + bonus) * mult);
	}

	/// <summary>
	/// The only flat bonus is for crew attackers while the ship's Harpoons upgrade is above level
	/// 0. The upgrade parameter is truncated to int before it is added.
	/// </summary>
	public int GetDamageBonus(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, CombatCommandSpec.DamageType damageType, int attValue, int defValue)
	{
		int bonus = 0;
		if (CombatActorSpec.IsCrewMember(attActor.Actor))
		{
			if (Singleton<DBUtils>.Instance.GetUpgradeLevel(ShipsDB.ShipUpgradeType.Harpoons) > 0)
			{
				bonus += (int) Singleton<DBUtils>.Instance.GetUpgradeParameter(ShipsDB.ShipUpgradeType.Harpoons);
			}
		}

		return bonus;
	}

	/// <summary>
	/// Combines damage modifiers into one factor. Most are added to a base of 1, and SharpTeeth
	/// then multiplies the sum. For example, a Strong bonus of 0.25 with a SharpTeeth multiplier of
	/// 2 gives (1 + 0.25) × 2 = 2.5. Weak is also added, so its spec value is expected to be
	/// negative to lower damage.
	/// </summary>
	public float GetDamageMultiplier(CombatActor attActor, Combat2Command attCommand, CombatActor defActor, CombatCommandSpec.DamageType damageType, int attValue, int defValue)
	{
		float mult = 1;
		// Bandages counts every actor that shares the defender's parent ID, the defender included
		// and with no status filter, so one Bandages holder anywhere on that boat is enough.
		if (defActor != null && CombatActorSpec.IsCrewMember(defActor.Actor) && defActor.Position != CombatActorSpec.CombatPosition.Deck && State.Actors.Count(a => a.IDParentActor == defActor.IDParentActor && a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Bandages)) > 0)
		{
			mult += Specs.BandagesDamageMultiplierBonus;
		}

		if (defActor != null)
		{
			if (defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ThickHead) ||
			    defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.CallousHead))
			{
				mult += Specs.ThickHeadDamageMultiplierBonus;
			}
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Strong))
		{
			mult += Specs.StrongDamageMultiplierBonus;
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Weak))
		{
			mult += Specs.WeakDamageMultiplierBonus;
		}

		if (CombatActorSpec.IsHuman(attActor.Actor) && GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.HumansDamageBonusPerc)
		{
			// The condition parameter is a percentage, so 20 adds 0.2. WascoNecklace only blocks a
			// parameter of 0 or below; positive values always apply.
			float epar = GetRandomConditionEffectParameter();
			epar *= 0.01f;
			if (epar > 0.0f || !attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WascoNecklace))
			{
				mult += epar;
			}
		}

		if (defActor != null && attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.SharpTeeth))
		{
			if (defActor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0)
			{
				mult *= Specs.SharpTeethDamageMultiplier;
			}
		}

		return mult;
	}

	/// <summary>
	/// Sums the flat additions to the attack value. Each block is independent and they all add up.
	/// Several depend on shared state: ship modifiers, the random condition, the turn number, other
	/// current commands and the memory of missed attacks.
	/// </summary>
	public int GetAttackingRollBonus(CombatActor attActor, Combat2Command attCommand, CombatActor defActor)
	{
		int bonus = 0;
		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.BubbleNetSpiral))
		{
			bonus += Specs.BubbleNetSpiralAttackBonus;
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.FastingCreature) && Singleton<DBUtils>.Instance.GetShipModifiers().Contains(ModifierInfo.ModifierType.WhaleFeedingArea))
		{
			bonus += Specs.FastingCreatureRollBonus;
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ExperiencedMigrant) && Singleton<DBUtils>.Instance.GetShipModifiers().Contains(ModifierInfo.ModifierType.WhaleMigrationRoute))
		{
			bonus += Specs.ExperienceMigrantRollBonus;
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ThePowerOfLove) && Singleton<DBUtils>.Instance.GetShipModifiers().Contains(ModifierInfo.ModifierType.WhaleMatingArea))
		{
			bonus += Specs.ThePowerOfLoveRollBonus;
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.MaternalInstinct) && State.Actors.Count(a => a != attActor && CombatActorSpec.IsSeaCreature(a.Actor) && (a.WhaleAge == EnemiesDB.EnemyAge.Baby || a.WhaleAge == EnemiesDB.EnemyAge.Young)) > 0)
		{
			bonus += Specs.MaternalInstinctRollBonus;
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ArcticExplorer) || attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WinterSoldier))
		{
			if (State.RandomCondition == CombatRandomCondition.ConditionType.ColdWaters || State.RandomCondition == CombatRandomCondition.ConditionType.Icebergs)
			{
				bonus += Specs.ArcticExplorerRollBonus;
			}
		}

		// LearningPath needs at least two attack commands this round aimed at the defender; the
		// attacker's own command is one of them.
		if (defActor != null && attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.LearningPath) && State.CurrentCommands.Count(c => (CombatCommandSpec.IsAttackCommand(c.Command) && c.IDTargets.Contains(defActor.ID))) > 1)
		{
			bonus += Specs.LearningPathAttackBonus;
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.GroupHunting))
		{
			// Counts living killer whales minus one, so the ability gives nothing alone. With
			// three alive it gives twice GroupHuntingAttackBonus.
			int wpacks = Mathf.Max(0, State.Actors.Count(a => a.Actor == CombatActorSpec.ActorType.KillerWhale && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0) - 1);
			bonus += Specs.GroupHuntingAttackBonus * wpacks;
		}

		if (IsSpecialDiceSideAvailable(attActor) && attActor.Actor == CombatActorSpec.ActorType.KillerWhale)
		{
			// Any attack command this round showing special 28 counts, not only this attacker's,
			// but the bonus goes only to killer whale attackers whose special side is available.
			Combat2Command spyhopCommand = State.CurrentCommands.FirstOrDefault(c => CombatCommandSpec.IsAttackCommand(c.Command) && c.Roll.Face == CombatAttackDice.FaceType.Special && c.Roll.Value == 28);
			if (spyhopCommand != null)
			{
				bonus += Specs.SpyhopRollBonus;
			}
		}

		if (defActor != null && attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.BloodFrenzy))
		{
			if (GetTargettableMenOnSameWhaleboat(defActor).Count(a => a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Bleeding) > 0) > 0)
			{
				bonus += Specs.BloodFrenzyAttackBonus;
			}
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Boarding) && State.Turn == 0)
		{
			bonus += Specs.BoardingRollBonus;
		}

		// MilitaryTraining adds the Boarding bonus value on the first turn, and stacks with
		// Boarding itself.
		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.MilitaryTraining) && State.Turn == 0)
		{
			bonus += Specs.BoardingRollBonus;
		}

		if (GetTargettableMenOnSameWhaleboat(attActor).Count(a => a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WarChant)) > 0)
		{
			bonus += Specs.WarChantRollBonus;
		}

		// PointingThePrey needs a boat mate with the ability and a memory item from this turn
		// recording a missed attack against this command's issuer.
		if (GetTargettableMenOnSameWhaleboat(attActor).Count(a => a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.PointingThePrey)) > 0 && State.MemoryItems.Count(m => m.Action == CombatMemoryItem.ActionType.AttackMissed && m.IDTarget == attCommand.IDIssuer && m.Turn == State.Turn) > 0)
		{
			bonus += Specs.PointingThePreyAttackBonus;
		}

		if (CombatActorSpec.IsHuman(attActor.Actor) && GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.HumanAttacksBonus)
		{
			int epar = GetRandomConditionEffectParameter();
			// A condition parameter of 0 or below is skipped for WascoNecklace holders; positive
			// parameters apply to everyone. The creature condition below treats SpiritOfTheWolf
			// the same way.
			if (epar > 0 || !attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WascoNecklace))
			{
				bonus += epar;
			}
		}

		if (CombatActorSpec.IsSeaCreature(attActor.Actor) && GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.CreaturesOffensiveRollsBonus)
		{
			int epar = GetRandomConditionEffectParameter();
			if (epar > 0 || !attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.SpiritOfTheWolf))
			{
				bonus += epar;
			}
		}

		if (defActor != null && CombatActorSpec.IsSeaCreature(defActor.Actor))
		{
			// Either condition effect applies here when the target is a sea creature.
			if (GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.WhaleboatRollsAgainstCreatureBonus || GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.WhaleboatAttackCreatureBonus)
			{
				int epar = GetRandomConditionEffectParameter();
				if (epar > 0 || !attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WascoNecklace))
				{
					bonus += epar;
				}
			}
		}

		if (attActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Ambush))
		{
			// Ambush reads the command's first target rather than defActor. Against an escaping
			// boat it adds the Hunting face value again, so a Hunting 4 counts as 8.
			CombatActor defender = State.Actors.First(a => a.ID == attCommand.IDTargets.First());
			if (CombatActorSpec.IsBoat(defender.Actor))
			{
				if (defender.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Escaping) > 0 && attCommand.Roll.Face == CombatAttackDice.FaceType.Hunting)
				{
					bonus += attCommand.Roll.Value;
				}
			}
		}

		return bonus;
	}

	/// <summary>
	/// Sums the flat additions to the defence value. It mirrors the attacking bonuses and adds
	/// defence-only ones: fastening, ThickSkin, evasive faces, covering and RavenSpear. Several
	/// checks guard against a null defender, but the RavenSpear and covering-fire checks
	/// dereference defActor once a dodge command exists.
	/// </summary>
	public int GetDefensiveRollBonus(CombatActor attActor, CombatActor defActor, Combat2Command defCommand)
	{
		int bonus = 0;
		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.FastingCreature) && Singleton<DBUtils>.Instance.GetShipModifiers().Contains(ModifierInfo.ModifierType.WhaleFeedingArea))
		{
			bonus += Specs.FastingCreatureRollBonus;
		}

		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ExperiencedMigrant) && Singleton<DBUtils>.Instance.GetShipModifiers().Contains(ModifierInfo.ModifierType.WhaleMigrationRoute))
		{
			bonus += Specs.ExperienceMigrantRollBonus;
		}

		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ThePowerOfLove) && Singleton<DBUtils>.Instance.GetShipModifiers().Contains(ModifierInfo.ModifierType.WhaleMatingArea))
		{
			bonus += Specs.ThePowerOfLoveRollBonus;
		}

		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.MaternalInstinct) && State.Actors.Count(a => a != defActor && CombatActorSpec.IsSeaCreature(a.Actor) && (a.WhaleAge == EnemiesDB.EnemyAge.Baby || a.WhaleAge == EnemiesDB.EnemyAge.Young)) > 0)
		{
			bonus += Specs.MaternalInstinctRollBonus;
		}

		if (defActor != null && (defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ArcticExplorer) || defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WinterSoldier)))
		{
			if (State.RandomCondition == CombatRandomCondition.ConditionType.ColdWaters || State.RandomCondition == CombatRandomCondition.ConditionType.Icebergs)
			{
				bonus += Specs.ArcticExplorerRollBonus;
			}
		}

		// A crew man still in his boat gets the fasten bonus once when any actor carries a
		// Fastened status issued by that boat.
		if (defActor != null && CombatActorSpec.IsCrewMember(defActor.Actor) && defActor.Position != CombatActorSpec.CombatPosition.Deck)
		{
			if (defActor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0)
			{
				CombatActor whaleboat = State.Actors.FirstOrDefault(a => a.ID == defActor.IDParentActor);
				if (State.Actors.Count(a => a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Fastened && s.IDIssuer == whaleboat.ID) > 0) > 0)
				{
					bonus += Specs.FastenDefenseBonus;
				}
			}
		}

		if (defActor != null && CombatActorSpec.IsSeaCreature(defActor.Actor))
		{
			// A sea creature gains the fasten bonus once for each Fastened status on it. For
			// example, three harpoons give three times FastenDefenseBonus.
			int fastens = defActor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Fastened);
			bonus += fastens * Specs.FastenDefenseBonus;
			if (defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.ThickSkin))
			{
				bonus += Specs.ThickSkinDefenseBonus;
			}
		}

		if (defActor != null && IsSpecialDiceSideAvailable(defActor) && defActor.Actor == CombatActorSpec.ActorType.KillerWhale)
		{
			Combat2Command spyhopCommand = State.CurrentCommands.FirstOrDefault(c => CombatCommandSpec.IsDodgeCommand(c.Command) && c.Roll.Face == CombatAttackDice.FaceType.Special && c.Roll.Value == 28);
			if (spyhopCommand != null)
			{
				bonus += Specs.SpyhopRollBonus;
			}
		}

		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.Boarding) && State.Turn == 0)
		{
			bonus += Specs.BoardingRollBonus;
		}

		if (defActor != null && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.MilitaryTraining) && State.Turn == 0)
		{
			bonus += Specs.BoardingRollBonus;
		}

		if (defActor != null && GetTargettableMenOnSameWhaleboat(defActor).Count(a => a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WarChant)) > 0)
		{
			bonus += Specs.WarChantRollBonus;
		}

		// A Hunting dodge normally counts as 0 defence, so RavenSpear is what lets that face value
		// defend.
		if (defCommand != null && defCommand.Roll != null && defCommand.Roll.Face == CombatAttackDice.FaceType.Hunting && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.RavenSpear))
		{
			bonus += defCommand.Roll.Value;
		}

		if (CombatActorSpec.IsSeaCreature(attActor.Actor) && GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.WhaleboatRollsAgainstCreatureBonus)
		{
			int epar = GetRandomConditionEffectParameter();
			if (epar > 0 || defActor == null || !defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WascoNecklace))
			{
				bonus += epar;
			}
		}

		if (defActor != null && CombatActorSpec.IsCrewMember(defActor.Actor) && defActor.Position != CombatActorSpec.CombatPosition.Deck && GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.WhaleboatDefenseBonus)
		{
			int epar = GetRandomConditionEffectParameter();
			if (epar > 0 || defActor == null || !defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WascoNecklace))
			{
				bonus += epar;
			}
		}

		// Special 58 adds an evasive bonus unless the attacker is an on-board enemy type.
		// IsSpecialDiceSideAvailable checks the same face on the attacker's side to switch off the
		// attacker's special side.
		if (defActor != null && IsSpecialDiceSideAvailable(defActor) && defCommand != null && defCommand.Roll.Face == CombatAttackDice.FaceType.Special && defCommand.Roll.Value == 58 && !CombatActorSpec.IsEnemyOnBoard(attActor.Actor))
		{
			bonus += Specs.EvasiveManeuverDefenseBonus;
		}

		int coveredBonus = 0;
		if (defActor != null)
		{
			if (defActor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Covering) > 0)
			{
				coveredBonus += Specs.CoverDefenseBonus;
			}
		}

		int coveringFireBonus = 0;
		if (defCommand != null && defCommand.Roll.Face == CombatAttackDice.FaceType.Hunting && defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.CoveringFire) && CombatActorSpec.IsHuman(attActor.Actor))
		{
			coveringFireBonus += defCommand.Roll.Value;
		}
		// Covering and covering fire do not stack; only the larger applies. For example, a cover
		// bonus of 2 against a Hunting 3 covering-fire face adds 3.
		bonus += Mathf.Max(coveredBonus, coveringFireBonus);

		return bonus;
	}

	/// <summary>
	/// Null on either side gives false rather than throwing.
	/// </summary>
	public bool IsAssignedOnBoat(CombatActor actor, CombatActor whaleboat)
	{
		if (actor == null || whaleboat == null)
		{
			return false;
		}

		return actor.IDParentActor == whaleboat.ID;
	}

	public List<CombatActor> GetTargettableMenOnWhaleboat(CombatActor whaleboat)
	{
		// Targettable means aboard this boat, not at sea, not dead and not escaped. It is the
		// narrowest crew list here and is used for targeting and for the checks on a boat mate's
		// ability.
		return State.Actors.Where(a => a.IDParentActor == whaleboat.ID && 
		                          a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) == 0 && 
		                          a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0 && 
		                          a.Position != CombatActorSpec.CombatPosition.Escaped).ToList();
	}

	public List<CombatActor> GetMenOnWhaleboat(CombatActor whaleboat)
	{
		// Same as above, except that men at sea still count. GetActorsWithCard uses this to decide
		// whether a whaleboat is still crewed.
		return State.Actors.Where(a => a.IDParentActor == whaleboat.ID && 
		                          a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0 && 
		                          a.Position != CombatActorSpec.CombatPosition.Escaped).ToList();
	}

	/// <summary>
	/// The result includes the actor itself when it is targettable. An actor with no parent, or
	/// whose parent is not a boat, gets an empty list.
	/// </summary>
	public List<CombatActor> GetTargettableMenOnSameWhaleboat(CombatActor actor)
	{
		List<CombatActor> result = new List<CombatActor>();
		CombatActor boat = State.Actors.FirstOrDefault(a => a.ID == actor.IDParentActor);
		if (boat == null || !CombatActorSpec.IsBoat(boat.Actor))
		{
			return result;
		}

		return GetTargettableMenOnWhaleboat(boat);
	}

	public List<CombatActor> GetMenOnSameWhaleboat(CombatActor actor)
	{
		List<CombatActor> result = new List<CombatActor>();
		CombatActor boat = State.Actors.FirstOrDefault(a => a.ID == actor.IDParentActor);
		if (boat == null || !CombatActorSpec.IsBoat(boat.Actor))
		{
			return result;
		}

		return GetMenOnWhaleboat(boat);
	}

	/// <summary>
	/// Lists the actor ID in each of the three positions whose enum values are 0, 1 and 2, with -1
	/// for an empty seat. There is no status filter, so dead men still fill their seat. A non-boat
	/// gets an empty list.
	/// </summary>
	public List<int> GetMenOnBoatInPosition(CombatActor boat)
	{
		List<int> result = new List<int>();
		if (!CombatActorSpec.IsBoat(boat.Actor))
		{
			return result;
		}

		for (int position = 0; position < 3; position++)
		{
			CombatActor man = State.Actors.FirstOrDefault(a => a.IDParentActor == boat.ID && (int) a.Position == position);
			if (man == null)
			{
				result.Add(-1);
			} else
			{
				result.Add(man.ID);
			}
		}
		return result;
	}

	/// <summary>
	/// Marks the actor and its living children as Escaped. The targeting lists and
	/// GetActorsWithCard then leave them out.
	/// </summary>
	public void EscapeFromCombat(CombatActor actor)
	{
		actor.Position = CombatActorSpec.CombatPosition.Escaped;
		List<CombatActor> men = State.Actors.Where(a => a.IDParentActor == actor.ID && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0).ToList();
		men.ForEach(a => a.Position = CombatActorSpec.CombatPosition.Escaped);
	}

	/// <summary>
	/// Does nothing for non-boats and for boats that are already capsized. Otherwise it adds
	/// Capsized, kills living NonSwimmer men and puts every other living man at sea.
	/// </summary>
	public void Capsize(CombatActor actor, CombatActor issuer)
	{
		if (!CombatActorSpec.IsBoat(actor.Actor) || actor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Capsized) > 0)
		{
			return;
		}
		actor.AddStatus(CombatActorStatus.ActorStatusType.Capsized, 0, issuer.ID, State.Turn);
		List<CombatActor> men = State.Actors.Where(a => a.IDParentActor == actor.ID && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0).ToList();
		men.Where(a => a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.NonSwimmer)).ToList().ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.Dead, 0, issuer.ID, State.Turn));
		men.Where(a => !a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.NonSwimmer)).ToList().ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.ManAtSea, 0, issuer.ID, State.Turn));
	}

	/// <summary>
	/// Throws the crew into the water as Capsize does, but the boat itself gets no status, so the
	/// same boat can be hit this way again. A capsized boat is skipped.
	/// </summary>
	public void Overboard(CombatActor actor, CombatActor issuer)
	{
		if (!CombatActorSpec.IsBoat(actor.Actor) || actor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Capsized) > 0)
		{
			return;
		}
		List<CombatActor> men = State.Actors.Where(a => a.IDParentActor == actor.ID && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0).ToList();
		men.Where(a => a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.NonSwimmer)).ToList().ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.Dead, 0, issuer.ID, State.Turn));
		men.Where(a => !a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.NonSwimmer)).ToList().ForEach(a => a.AddStatus(CombatActorStatus.ActorStatusType.ManAtSea, 0, issuer.ID, State.Turn));
	}

	/// <summary>
	/// Returns the actors a side shows as cards. If the side has any boat, only boats are kept.
	/// Outside deployment, whaleboats whose crew are all dead or escaped are removed as well. A
	/// side without boats keeps every actor that has not escaped. The list follows State.Actors
	/// order, which GetPossibleAITargetsAtPosition relies on for indexing.
	/// </summary>
	public List<CombatActor> GetActorsWithCard(CombatState.CombatSide side)
	{
		List<CombatActor> result = State.Actors.Where(a => a.Side == side).ToList();
		if (result.Count(a => CombatActorSpec.IsBoat(a.Actor)) > 0)
		{
			if (State.Result != CombatState.CombatResult.Deployment)
			{
				result.RemoveAll(a => CombatActorSpec.IsWhaleboat(a.Actor) && GetMenOnWhaleboat(a).Count == 0);
			}
			result.RemoveAll(a => !CombatActorSpec.IsBoat(a.Actor));
		} else
		{
			result.RemoveAll(a => a.Position == CombatActorSpec.CombatPosition.Escaped);
		}
		return result;
	}

	public List<CombatActor> GetPossibleAITargets(CombatState.CombatSide side)
	{
		List<CombatActor> result = GetActorsWithCard(side);
		// Adds humans who are alive but at sea, since they can be attacked apart from their boat.
		// Boats with no targettable men are then removed.
		result.AddRange(State.Actors.Where(a => a.Side == side && a.Position != CombatActorSpec.CombatPosition.Deck && a.Position != CombatActorSpec.CombatPosition.Escaped && CombatActorSpec.IsHuman(a.Actor) &&
		                                   a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0 && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0));
		result.RemoveAll(a => CombatActorSpec.IsBoat(a.Actor) && GetTargettableMenOnWhaleboat(a).Count == 0);
		return result;
	}

	/// <summary>
	/// The same selection limited to the card at the given index and to that card's men at sea. An
	/// index past the last card gives an empty list.
	/// </summary>
	public List<CombatActor> GetPossibleAITargetsAtPosition(CombatState.CombatSide side, int position)
	{
		List<CombatActor> result = GetActorsWithCard(side);
		List<CombatActor> targets = new List<CombatActor>();
		if (position >= result.Count)
		{
			return targets;
		}
		
		targets.Add(result[position]);
		if (CombatActorSpec.IsBoat(result[position].Actor))
		{
			targets.AddRange(State.Actors.Where(a => a.Side == side && a.IDParentActor == result[position].ID && a.Position != CombatActorSpec.CombatPosition.Deck && a.Position != CombatActorSpec.CombatPosition.Escaped && CombatActorSpec.IsHuman(a.Actor) &&
			                                    a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0 && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0));
		}
		targets.RemoveAll(a => CombatActorSpec.IsBoat(a.Actor) && GetTargettableMenOnWhaleboat(a).Count == 0);
		return targets;
	}

	/// <summary>
	/// Lowest damage that can be shown: every die rolling 1, so the dice part equals the dice
	/// count, before bonus and multiplier. GetDamageMultiplier has no random part, so the estimate
	/// is stable between calls.
	/// </summary>
	public int GetMinDamage(CombatActor attActor, Combat2Command attCommand, CombatActor defActor)
	{
		CombatActorSpec spec = GetActorSpec(attActor);
		int multiplier = GetDiceMultiplier(spec.CombatDiceMultiplier, attActor);
		float diceDamage = multiplier;
		float bonus = GetDamageBonus(attActor, attCommand, defActor, CombatCommandSpec.DamageType.Normal, 1, 0);
		float mult = GetDamageMultiplier(attActor, attCommand, defActor, CombatCommandSpec.DamageType.Normal, 1, 0);

		return Mathf.RoundToInt((diceDamage + bonus) * mult);
	}

	/// <summary>
	/// Highest damage that can be shown: every die at its top face, for example 3 dice of 8 faces
	/// giving 24 before bonus and multiplier.
	/// </summary>
	public int GetMaxDamage(CombatActor attActor, Combat2Command attCommand, CombatActor defActor)
	{
		CombatActorSpec spec = GetActorSpec(attActor);
		int faces = spec.BaseCombatDiceFaces;
		int multiplier = GetDiceMultiplier(spec.CombatDiceMultiplier, attActor);
		float diceDamage = faces * multiplier;
		float bonus = GetDamageBonus(attActor, attCommand, defActor, CombatCommandSpec.DamageType.Normal, 5, 0);
		float mult = GetDamageMultiplier(attActor, attCommand, defActor, CombatCommandSpec.DamageType.Normal, 5, 0);

		return Mathf.RoundToInt((diceDamage + bonus) * mult);
	}

	/// <summary>
	/// Two commands share a slot when they are the same object, or when both are attacks aimed at
	/// the same targets. A man at sea counts as his boat, so an attack on that man shares a slot
	/// with an attack on the boat itself.
	/// </summary>
	public bool AreCommandsOnSameSlot(Combat2Command command1, Combat2Command command2)
	{
		if (command1 == command2)
		{
			return true;
		}

		if (!CombatCommandSpec.IsAttackCommand(command1.Command))
		{
			return false;
		}

		if (!CombatCommandSpec.IsAttackCommand(command2.Command))
		{
			return false;
		}

		// First throws if a target ID has no actor. The lists are built and changed locally, so
		// the commands' own target lists are not altered.
		List<CombatActor> targets = command1.IDTargets.Select(t => State.Actors.First(a => a.ID == t)).ToList();
		List<CombatActor> targets2 = command2.IDTargets.Select(t => State.Actors.First(a => a.ID == t)).ToList();
		
		for (int curTg = 0; curTg < targets.Count; curTg++)
		{
			CombatActor curTarget = targets[curTg];
			if (curTarget.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0)
			{
				targets[curTg] = State.Actors.First(a => a.ID == curTarget.IDParentActor);
			}
		}
		for (int curTg = 0; curTg < targets2.Count; curTg++)
		{
			CombatActor curTarget = targets2[curTg];
			if (curTarget.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.ManAtSea) > 0)
			{
				targets2[curTg] = State.Actors.First(a => a.ID == curTarget.IDParentActor);
			}
		}

		if (targets.Count != targets2.Count)
		{
			return false;
		}

		if (targets.Count(t => !targets2.Contains(t)) > 0)
		{

			return false;
		}

		return true;
	}

	public List<Combat2Command> GetCommandsOnTheSameSlot(Combat2Command command)
	{
		// The command itself is included when it is in CurrentCommands.
		return State.CurrentCommands.Where(c => AreCommandsOnSameSlot(command, c)).ToList();
	}
	
	/// <summary>
	/// Points every dodge command at the issuer of the ZOrder-0 attack aimed at the dodger. Dodges
	/// with no such attack keep their targets. Only IDTargets is reassigned, so the command list
	/// being looped over is not changed.
	/// </summary>
	public void ChangeDodgeCommandsToTargetLowestZCommands()
	{
		foreach (Combat2Command curCommand in State.CurrentCommands)
		{
			if (!CombatCommandSpec.IsDodgeCommand(curCommand.Command))
			{
				continue;
			}
			List<Combat2Command> attackCommands = State.CurrentCommands.Where(c => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDTargets.Contains(curCommand.IDIssuer)).ToList();
			Combat2Command lowestCommand = attackCommands.FirstOrDefault(c => c.ZOrder == 0);
			if (lowestCommand != null)
			{
				curCommand.IDTargets = new List<int>();
				curCommand.IDTargets.Add(lowestCommand.IDIssuer);
			} else
			{
				continue;
			}
		}
	}

	/// <summary>
	/// Returns the targets a command gets without player choice: seat occupants for
	/// ChangePositions, the ZOrder-0 attacker for a dodge, nothing for an attack, and the issuer
	/// itself for every other command.
	/// </summary>
	public List<int> GetAutoTargetsForCommand(Combat2Command command)
	{
		CombatActor issuer = State.Actors.First(a => a.ID == command.IDIssuer);

		if (command.Command == CombatCommandSpec.CommandType.ChangePositions)
		{
			return GetMenOnBoatInPosition(issuer);
		} else if (CombatCommandSpec.IsDodgeCommand(command.Command))
		{
			List<int> result = new List<int>();
			List<Combat2Command> attackCommands = State.CurrentCommands.Where(c => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDTargets.Contains(command.IDIssuer)).ToList();
			Combat2Command lowestCommand = attackCommands.FirstOrDefault(c => c.ZOrder == 0);

			// When no ZOrder 0 attack targets the issuer, the dodge gets no auto target.
			if (lowestCommand != null)
			{
				result.Add(lowestCommand.IDIssuer);
			}
			return result;
		} else if (CombatCommandSpec.IsAttackCommand(command.Command))
		{
			return new List<int>();
		}

		return new List<int>{ command.IDIssuer };
	}

	/// <summary>
	/// Picks the attack kind from the attacker's category. For other attackers it checks the
	/// opposing side: AttackBoat when that side has any boat, AttackWhaleboat otherwise.
	/// </summary>
	public CombatCommandSpec.CommandType GetAttackCommandForActor(CombatActor actor)
	{
		if (CombatActorSpec.IsSeaCreature(actor.Actor))
		{
			return CombatCommandSpec.CommandType.AttackHuman;
		} else if (CombatActorSpec.IsEnemyOnBoard(actor.Actor))
		{
			return CombatCommandSpec.CommandType.AttackPistol;
		} else 
		{
			if (State.Actors.Count(a => a.Side != actor.Side && CombatActorSpec.IsBoat(a.Actor)) > 0)
			{
				return CombatCommandSpec.CommandType.AttackBoat;
			} else
			{
				return CombatCommandSpec.CommandType.AttackWhaleboat;
			}
		}
	}
	
	public CombatCommandSpec.CommandType GetDodgeCommandForActor(CombatActorSpec.ActorType actor)
	{
		if (CombatActorSpec.IsSeaCreature(actor))
		{
			return CombatCommandSpec.CommandType.DodgeSeaCreature;
		} else if (CombatActorSpec.IsEnemyOnBoard(actor))
		{
			return CombatCommandSpec.CommandType.DodgeDeck;
		} else 
		{
			return CombatCommandSpec.CommandType.DodgeWhaleboat;
		}
	}

	/// <summary>
	/// Skills that SkillsDB.ToCombatAbility does not map are dropped. Duplicate skills produce
	/// duplicate abilities.
	/// </summary>
	public List<CombatAbilitySpec.AbilityType> GetAbilitiesFromSkills(List<SkillsDB.SkillLevelType> skills)
	{
		List<CombatAbilitySpec.AbilityType> result = new List<CombatAbilitySpec.AbilityType>();
		foreach (SkillsDB.SkillLevelType skill in skills)
		{
			CombatAbilitySpec.AbilityType ability;
			if (SkillsDB.ToCombatAbility(skill, out ability))
			{
				result.Add(ability);
			}
		}
		return result;
	}

	/// <summary>
	/// Only these four traits grant abilities; every other trait is ignored.
	/// </summary>
	public List<CombatAbilitySpec.AbilityType> GetAbilitiesFromTraits(List<CrewTraitSpecsDB.CrewTraitType> traits)
	{
		List<CombatAbilitySpec.AbilityType> result = new List<CombatAbilitySpec.AbilityType>();
		foreach (CrewTraitSpecsDB.CrewTraitType trait in traits)
		{
			switch (trait)
			{
				case CrewTraitSpecsDB.CrewTraitType.Strong:
					result.Add(CombatAbilitySpec.AbilityType.Strong);
					break;
				case CrewTraitSpecsDB.CrewTraitType.Weak:
					result.Add(CombatAbilitySpec.AbilityType.Weak);
					break;
				case CrewTraitSpecsDB.CrewTraitType.Swimmer:
					result.Add(CombatAbilitySpec.AbilityType.Swimmer);
					break;
				case CrewTraitSpecsDB.CrewTraitType.NonSwimmer:
					result.Add(CombatAbilitySpec.AbilityType.NonSwimmer);
					break;
			}
		}
		return result;
	}

	/// <summary>
	/// Only these six objects grant abilities; every other object, including whatever value marks
	/// no object, is ignored.
	/// </summary>
	public List<CombatAbilitySpec.AbilityType> GetAbilitiesFromObjects(List<ObjectsDB.ObjectType> objects)
	{
		List<CombatAbilitySpec.AbilityType> result = new List<CombatAbilitySpec.AbilityType>();
		foreach (ObjectsDB.ObjectType o in objects)
		{
			switch (o)
			{
				case ObjectsDB.ObjectType.KahekiliSpear:
					result.Add(CombatAbilitySpec.AbilityType.KahekiliSpear);
					break;
				
				case ObjectsDB.ObjectType.GardinerRevolver:
					result.Add(CombatAbilitySpec.AbilityType.GardinerRevolver);
					break;
				
				case ObjectsDB.ObjectType.HaidaOars:
					result.Add(CombatAbilitySpec.AbilityType.HaidaOars);
					break;
				
				case ObjectsDB.ObjectType.WascoNecklace:
					result.Add(CombatAbilitySpec.AbilityType.WascoNecklace);
					break;
				
				case ObjectsDB.ObjectType.RavenMedallion:
					result.Add(CombatAbilitySpec.AbilityType.RavenMedallion);
					break;
					
				case ObjectsDB.ObjectType.RavenSpear:
					result.Add(CombatAbilitySpec.AbilityType.RavenSpear);
					break;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the smallest non-negative ID not used in State.Actors or in otherActors. For
	/// example, with IDs 0, 1 and 3 taken it returns 2. Passing the list being built avoids handing
	/// out the same ID twice before the actors are added to State.
	/// </summary>
	public int GetFirstAvailableActorID(List<CombatActor> otherActors)
	{
		int result = 0;
		while (State.Actors.FirstOrDefault(a => a.ID == result) != null || (otherActors != null && otherActors.FirstOrDefault(a => a.ID == result) != null))
		{
			result++;
		}
		return result;
	}

	/// <summary>
	/// Builds player actors from the database: the captain first, then each hired crew member.
	/// Abilities come from skills, traits and the one owned object. Position is not set here.
	/// </summary>
	public List<CombatActor> GetActorsFromHiredMembers()
	{
		List<CombatActor> result = new List<CombatActor>();
		CrewMember[] crew = Singleton<DBUtils>.Instance.GameDB.GetHiredCrewMembers();
		CaptainDB captain = Singleton<DBUtils>.Instance.GameDB.Captain;
		
		CombatActor actor = new CombatActor();
		actor.ID = GetFirstAvailableActorID(result);
		actor.Actor = CombatActorSpec.ActorType.Captain;
		actor.Side = CombatState.CombatSide.Player;
		// IDRef -1 is how GetMoraleBonus, ApplyActorOutcomes and UpdateLegendaryMoraleBonus tell
		// the captain apart from crew members.
		actor.IDRef = -1;
		actor.IDUniqueCharacter = -1;
		actor.HP = Mathf.RoundToInt(captain.HP);
		actor.AttackDice = captain.GetCombatDice();
		actor.ActiveAbilities.AddRange(GetAbilitiesFromSkills(captain.ActiveSkills.Select(s => s.Skill).ToList()));
		actor.ActiveAbilities.AddRange(GetAbilitiesFromTraits(captain.Traits.Select(s => s.Trait).ToList()));
		List<ObjectsDB.ObjectType> caObj = new List<ObjectsDB.ObjectType>();
		caObj.Add(captain.OwnedObject);
		actor.ActiveAbilities.AddRange(GetAbilitiesFromObjects(caObj));
		result.Add(actor);

		for (int crewInd = 0; crewInd < crew.Length; crewInd++)
		{
			CrewMember crewMember = crew[crewInd];
			actor = new CombatActor();
			actor.ID = GetFirstAvailableActorID(result);
			actor.Actor = CombatActorSpec.FromClass(crewMember.Class);
			actor.Side = CombatState.CombatSide.Player;
			actor.IDRef = crewMember.ID;
			actor.IDUniqueCharacter = crewMember.IDUnique;
			actor.HP = Mathf.RoundToInt(crewMember.HP);
			actor.AttackDice = new CombatAttackDice(crewMember.CombatDice);
			actor.ActiveAbilities.AddRange(GetAbilitiesFromSkills(Singleton<DBUtils>.Instance.GetActiveSkills(crewMember).ToList()));
			actor.ActiveAbilities.AddRange(GetAbilitiesFromTraits(crewMember.Traits.Select(s => s.Trait).ToList()));
			List<ObjectsDB.ObjectType> objs = new List<ObjectsDB.ObjectType>();
			objs.Add(crewMember.OwnedObject);
			actor.ActiveAbilities.AddRange(GetAbilitiesFromObjects(objs));
			result.Add(actor);
		}

		return result;
	}

	/// <summary>
	/// Creates one at-sea whaleboat actor for each whaleboat in the ship's class. No crew are
	/// assigned and no side is set here.
	/// </summary>
	public List<CombatActor> GetWhaleboatsFromShip()
	{
		List<CombatActor> result = new List<CombatActor>();
		ShipTypeDB shipType = Singleton<DBUtils>.Instance.GameStaticDB.Ships.GetShipType(Singleton<DBUtils>.Instance.GameDB.Ship.Ship);
		ShipClassDB shipClass = Singleton<DBUtils>.Instance.GameStaticDB.Ships.GetShipClass(shipType.Class);
		for (int wbInd = 0; wbInd < shipClass.Whaleboats; wbInd++)
		{
			CombatActor actor = new CombatActor();
			actor.ID = GetFirstAvailableActorID(result);
			actor.Actor = CombatActorSpec.ActorType.Whaleboat;
			actor.Position = CombatActorSpec.CombatPosition.AtSea;
			result.Add(actor);
		}
		return result;
	}

	/// <summary>
	/// Returns null when the enemy side already has three card actors. Otherwise it asks the
	/// encounter generator for a pirate encounter built from one random ID between 1 and 8 (the
	/// integer Range excludes 9) and returns that encounter's first actor, without assigning it a
	/// combat ID.
	/// </summary>
	public CombatActor GetNoQuarterPirate()
	{
		List<CombatActor> enemyActors = GetActorsWithCard(CombatState.CombatSide.Enemy);
		if (enemyActors.Count == 3)
		{
			return null;
		}

		List<int> ids = new List<int>();
		ids.Add(UnityEngine.Random.Range(1, 9));
		List<CombatActor> result = EncountersGenerator.GetPirateEncounter(ids);
		return result.First();
	}

	public string GetRandomConditionName()
	{
		// The condition lookups in this group all use First, so a current condition with no spec
		// throws.
		CombatRandomCondition spec = Specs.ConditionSpecs.First(s => s.Condition == State.RandomCondition);
		return spec.Name;
	}

	public CombatRandomCondition.ConditionEffectType GetRandomConditionEffect()
	{
		CombatRandomCondition spec = Specs.ConditionSpecs.First(s => s.Condition == State.RandomCondition);
		return spec.Effect;
	}

	public int GetRandomConditionEffectParameter()
	{
		CombatRandomCondition spec = Specs.ConditionSpecs.First(s => s.Condition == State.RandomCondition);
		return spec.EffectParameter;
	}

	/// <summary>
	/// Decides whether an actor's special faces count this exchange. Random conditions can disable
	/// them per category, unless an exempting ability is held. An attacker also loses them when its
	/// target's dodge triggered DeepDiver, HaidaOars or special 58.
	/// </summary>
	public bool IsSpecialDiceSideAvailable(CombatActor actor)
	{
		if (CombatActorSpec.IsSeaCreature(actor.Actor) && GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.CreaturesSpecialDiceSideNotWorking && !actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.SpiritOfTheWolf))
		{
			return false;
		}

		if (CombatActorSpec.IsHuman(actor.Actor) && GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.HumanSpecialDiceNotWorking && !actor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.WascoNecklace))
		{
			return false;
		}

		if (actor.Side == CombatState.CombatSide.Player && GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.PlayerSpecialDiceNotWorking)
		{
			return false;
		}

		// Only the first attack command issued by this actor matters, and only its first target.
		Combat2Command attCommand = State.CurrentCommands.FirstOrDefault(c => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDIssuer == actor.ID);
		if (attCommand != null)
		{
			CombatActor defActor = State.Actors.First(a => a.ID == attCommand.IDTargets.First());
			// The dodge command is looked up for the original target, before a boat is swapped for
			// its defending man, so for a boat the boat's dodge is the one checked.
			Combat2Command defCommand = State.CurrentCommands.FirstOrDefault(c => CombatCommandSpec.IsDodgeCommand(c.Command) && c.IDIssuer == defActor.ID);

			if (CombatActorSpec.IsBoat(defActor.Actor))
			{
				defActor = GetDefenderTarget(defActor);
			}

			if (defActor != null && defCommand != null && defCommand.Roll != null)
			{
				if (defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.DeepDiver) && defCommand.Roll.Face == CombatAttackDice.FaceType.Sailing && defCommand.Roll.Value == Specs.DeepDiverDefenseThreshold)
				{
					return false;
				}
				
				if (defActor.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.HaidaOars) && defCommand.Roll.Face == CombatAttackDice.FaceType.Sailing && defCommand.Roll.Value == Specs.HaidaOarsDefenseThreshold)
				{
					return false;
				}

				if (IsSpecialDiceSideAvailable(defActor) && defCommand.Roll.Face == CombatAttackDice.FaceType.Special && defCommand.Roll.Value == 58 && !CombatActorSpec.IsEnemyOnBoard(actor.Actor))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the conditions that are forced by the ship being in a matching modifier area,
	/// compared as the modifier's int value. Any other picking rule adds nothing.
	/// </summary>
	public List<CombatRandomCondition.ConditionType> GetAutoPickingConditions()
	{
		List<CombatRandomCondition.ConditionType> result = new List<CombatRandomCondition.ConditionType>();

		foreach (CombatRandomCondition item in Specs.ConditionSpecs)
		{
			switch (item.PickingCondition)
			{
				case CombatRandomCondition.PrerequisiteType.ShipInModifier:
					if (Singleton<DBUtils>.Instance.GetShipModifiers().Select(m => (int) m).Contains(item.PickingConditionParameter))
					{
						result.Add(item.Condition);
					}
					break;
			}
		}

		return result;
	}
	
	/// <summary>
	/// Returns the conditions allowed right now: ones tied to a present modifier, plus every
	/// NoPrerequisite and OnlyForced condition.
	/// </summary>
	public List<CombatRandomCondition.ConditionType> GetPrerequisiteConditions()
	{
		List<CombatRandomCondition.ConditionType> result = new List<CombatRandomCondition.ConditionType>();
		
		foreach (CombatRandomCondition item in Specs.ConditionSpecs)
		{
			switch (item.Prerequisite)
			{
				case CombatRandomCondition.PrerequisiteType.ShipInModifier:
					if (Singleton<DBUtils>.Instance.GetShipModifiers().Select(m => (int) m).Contains(item.PrerequisiteParameter))
					{
						result.Add(item.Condition);
					}
					break;
				case CombatRandomCondition.PrerequisiteType.NoPrerequisite:
				case CombatRandomCondition.PrerequisiteType.OnlyForced:
					result.Add(item.Condition);
					break;
			}
		}
		
		return result;
	}

	public List<CombatRandomCondition.ConditionType> GetAvailableConditions()
	{
		// If any condition is forced by the ship's modifiers, only those are offered; otherwise
		// the normal prerequisite list is used.
		List<CombatRandomCondition.ConditionType> autoList = GetAutoPickingConditions();
		if (autoList.Count > 0)
		{
			return autoList;
		}
		return GetPrerequisiteConditions();
	}

	/// <summary>
	/// Fills the outcome text parameter. SpecialCreatureName uses the first actor with a unique
	/// character and throws if there is none.
	/// </summary>
	public string GetOutcomeParameter(CombatOutcomeCondition.ParameterType paramType)
	{
		switch (paramType)
		{
			case CombatOutcomeCondition.ParameterType.VictoryParameter:
				return State.VictoryConditionParameter.ToString();
			case CombatOutcomeCondition.ParameterType.SpecialCreatureName:
				CombatActor creature = State.Actors.First(a => a.IDUniqueCharacter != -1);
				return GetActorName(creature);
			case CombatOutcomeCondition.ParameterType.NoParameter:
				return string.Empty;
		}
		return string.Empty;
	}

	public int GetEnemyPoints(CombatActor actor)
	{
		if (CombatActorSpec.IsSeaCreature(actor.Actor))
		{
			return Specs.SeaCreaturesEnemyPoints;
		} else if (CombatActorSpec.IsEnemyOnBoard(actor.Actor))
		{
			return Specs.PiratesEnemyPoints;
		} else if (CombatActorSpec.IsIndigenous(actor.Actor))
		{
			return Specs.WarCanoesEnemyPoints;
		}
		return 0;
	}

	public int GetXPBonus(CombatActor actor)
	{
		// The challenge rating is drawn once per call, so each crew member scored through
		// GetActorOutcomes gets an independent draw.
		float crewMedLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
		float challengeRating = UnityEngine.Random.Range(Specs.MinChallengeRating, Specs.MaxChallengeRating);
		float xpScore = 0.0f;
		List<CombatActor> dead = State.Actors.Where(a => !CombatActorSpec.IsBoat(a.Actor) && a.Side == CombatState.CombatSide.Enemy && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0).ToList();
		foreach (CombatActor enemy in dead)
		{
			float enemyPoints = GetEnemyPoints(enemy);
			// Each dead enemy adds points × rating × sqrt(average crew level). For example, two
			// dead creatures of 10 points each, rating 1.5 and average level 4 give 2 × 10 × 1.5 ×
			// 2 = 60 before the database adjustment.
			xpScore += enemyPoints * challengeRating * Mathf.Sqrt(crewMedLevel);
		}

		bool sc = dead.Count(a => CombatActorSpec.IsSeaCreature(a.Actor)) > 0;
		// The rounded score is passed on with a flag for killed sea creatures, and the database
		// helper's result is the final value.
		xpScore = Singleton<DBUtils>.Instance.GetXPBonus(actor.IDRef, Mathf.RoundToInt(xpScore), sc);
		return Mathf.RoundToInt(xpScore);
	}

	public int GetPrestigeBonus(CombatActor actor, bool escaped)
	{
		float crewMedLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
		float pScore = 0.0f;
		// Despite the name, this list holds every non-boat enemy, dead or alive.
		List<CombatActor> players = State.Actors.Where(a => !CombatActorSpec.IsBoat(a.Actor) && a.Side == CombatState.CombatSide.Enemy).ToList();
		foreach (CombatActor enemy in players)
		{
			CombatEnemyActorSpec spec = GetActorSpec(enemy) as CombatEnemyActorSpec;
			float lvl = spec.Level;
			// Kills add sqrt(enemy level / average level). Survivors subtract sqrt(average / enemy
			// level), but only on an escape. With average 4, a killed level-9 enemy gives +1.5 and
			// an escaped-from level-1 enemy gives −2.
			if (enemy.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0)
			{
				if (escaped)
				{
					pScore -= Mathf.Sqrt(crewMedLevel / lvl);
				}
			} else
			{
				pScore += Mathf.Sqrt(lvl / crewMedLevel);
			}
		}
		return Mathf.RoundToInt(pScore);
	}

	public int GetMoraleBonus(CombatActor actor, bool escaped, out bool legendaryKilled)
	{
		int result = 0;
		List<CombatActor> dead = State.Actors.Where(a => !CombatActorSpec.IsBoat(a.Actor) && a.Side == CombatState.CombatSide.Player && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0).ToList();
		// Each dead player actor, the captain included, contributes the factor. Whether that
		// lowers morale depends on the sign of the configured factor.
		int deadCrew = Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleDeadInCombatFactor * dead.Count;
		result += deadCrew;

		float crewMedLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
		List<CombatActor> enemies = State.Actors.Where(a => !CombatActorSpec.IsBoat(a.Actor) && a.Side == CombatState.CombatSide.Enemy).ToList();
		float enemyScore = 0.0f;
		foreach (CombatActor enemy in enemies)
		{
			CombatEnemyActorSpec spec = GetActorSpec(enemy) as CombatEnemyActorSpec;
			float lvl = spec.Level;
			if (enemy.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0)
			{
				if (escaped)
				{
					// Survivors count against morale only on an escape; a kill adds average level
					// / enemy level. With average 4, a killed level-2 enemy adds 2.
					enemyScore -= lvl / crewMedLevel;
				}
			} else
			{
				enemyScore += crewMedLevel / lvl;
				if (!escaped)
				{
					// Finds the latest turn in which the enemy was hit. If this actor is among
					// that turn's hitters, it earns the last-shot factor for that kill.
					List<CombatMemoryItem> hitMemItems = State.MemoryItems.Where(m => m.Action == CombatMemoryItem.ActionType.AttackHit && m.IDTarget == enemy.ID).OrderByDescending(m => m.Turn).ToList();
					if (hitMemItems.Count > 0)
					{
						List<CombatMemoryItem> lastHits = hitMemItems.Where(m => m.Turn == hitMemItems.First().Turn).ToList();
						if (lastHits.FirstOrDefault(m => m.IDIssuer == actor.ID) != null)
						{
							enemyScore += Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleLastShotInCombatFactor;
						}
					}
				}
			}
		}
		result += Mathf.RoundToInt(enemyScore);

		legendaryKilled = false;
		// The legendary flag only signals a bonus; it does not change the returned morale. Crew
		// who already hold HasKilledLegendary never set it again.
		if (actor.IDRef != -1)
		{
			CrewMember crewMember = Singleton<LevelManager>.Instance.gameDB.Crew.GetCrewMemberFromID(actor.IDRef);
			if (!crewMember.HasKilledLegendary)
			{
				if (enemies.Count(a => CombatActorSpec.IsSeaCreature(a.Actor) && a.WhaleAge == EnemiesDB.EnemyAge.Legendary && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0) > 0)
				{
					legendaryKilled = true;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Marks every living crew member as having killed a legendary creature once any legendary sea
	/// creature enemy is dead. It runs from ApplyActorOutcomes, after GetActorOutcomes has read the
	/// old flag; running it earlier would hide the legendary bonus.
	/// </summary>
	public void UpdateLegendaryMoraleBonus(List<CombatActor> actors)
	{
		List<CombatActor> deadLegendary = State.Actors.Where(a => CombatActorSpec.IsSeaCreature(a.Actor) && a.Side == CombatState.CombatSide.Enemy && a.WhaleAge == EnemiesDB.EnemyAge.Legendary && a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0).ToList();
		if (deadLegendary.Count > 0)
		{
			foreach (CombatActor actor in actors)
			{
				if (actor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0 && actor.IDRef != -1)
				{
					CrewMember crewMember = Singleton<LevelManager>.Instance.gameDB.Crew.GetCrewMemberFromID(actor.IDRef);
					crewMember.HasKilledLegendary = true;
				}
			}
		}
	}

	/// <summary>
	/// Scores the end of combat for every crew actor without applying anything. Dead actors get
	/// only a Dead outcome. Living ones always get XPUp, get LevelUp when the projected XP crosses
	/// a level, and then get prestige (captain) or morale (others), but only when that value is
	/// non-zero.
	/// </summary>
	public List<CombatActorOutcome> GetActorOutcomes()
	{
		List<CombatActorOutcome> result = new List<CombatActorOutcome>();
		bool escaped = State.Result == CombatState.CombatResult.Escape;
		List<CombatActor> crewActors = State.Actors.Where(a => CombatActorSpec.IsCrewMember(a.Actor)).ToList();
		foreach (CombatActor actor in crewActors)
		{
			if (actor.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0)
			{
				CombatActorOutcome deadActorOutcome = new CombatActorOutcome();
				deadActorOutcome.Actor = actor;
				deadActorOutcome.Outcome = CombatActorOutcome.OutcomeType.Dead;
				result.Add(deadActorOutcome);
			} else
			{
				int xpBonus = GetXPBonus(actor);
				CombatActorOutcome xpActorOutcome = new CombatActorOutcome();
				xpActorOutcome.Actor = actor;
				xpActorOutcome.Bonus = xpBonus;
				xpActorOutcome.Outcome = CombatActorOutcome.OutcomeType.XPUp;
				result.Add(xpActorOutcome);

				int curLevel = Singleton<DBUtils>.Instance.GetLevel(actor.IDRef);
				int curXP = Singleton<DBUtils>.Instance.GetXP(actor.IDRef);
				int newXP = curXP + xpBonus;
				// Captain and crew use separate XP tables, so the projected level is read from the
				// table that matches the actor.
				int newLevel = actor.Actor == CombatActorSpec.ActorType.Captain ? Singleton<DBUtils>.Instance.GameStaticDB.CaptainInfo.GetLevelFromXP(newXP) : Singleton<DBUtils>.Instance.GameStaticDB.CrewInfo.GetLevelFromXP(newXP);
				if (newLevel > curLevel)
				{
					CombatActorOutcome levelActorOutcome = new CombatActorOutcome();
					levelActorOutcome.Actor = actor;
					levelActorOutcome.Bonus = newLevel - curLevel;
					levelActorOutcome.Outcome = CombatActorOutcome.OutcomeType.LevelUp;
					result.Add(levelActorOutcome);
				}

				if (actor.Actor == CombatActorSpec.ActorType.Captain)
				{
					CombatActorOutcome prestigeActorOutcome = new CombatActorOutcome();
					prestigeActorOutcome.Actor = actor;
					int pb = GetPrestigeBonus(actor, escaped);
					prestigeActorOutcome.Bonus = pb;
					if (pb > 0) 
					{
						prestigeActorOutcome.Outcome = CombatActorOutcome.OutcomeType.PrestigeUp;
						result.Add(prestigeActorOutcome);
					} else if (pb < 0)
					{
						prestigeActorOutcome.Outcome = CombatActorOutcome.OutcomeType.PrestigeDown;
						result.Add(prestigeActorOutcome);
					}
				} else
				{
					CombatActorOutcome moraleActorOutcome = new CombatActorOutcome();
					moraleActorOutcome.Actor = actor;
					bool hasKilledLegendary;
					int mb = GetMoraleBonus(actor, escaped, out hasKilledLegendary);
					moraleActorOutcome.Bonus = mb;
					if (hasKilledLegendary)
					{
						moraleActorOutcome.NotAppliedBonus = Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleLegendaryKilledFactor;
					}
					if (mb > 0)
					{
						moraleActorOutcome.Outcome = CombatActorOutcome.OutcomeType.MoraleUp;
						result.Add(moraleActorOutcome);
					} else if (mb < 0)
					{
						moraleActorOutcome.Outcome = CombatActorOutcome.OutcomeType.MoraleDown;
						result.Add(moraleActorOutcome);
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Writes outcomes to the game database. The captain, identified by IDRef -1, gains prestige
	/// and XP; crew gain XP and have LastCombatMorale overwritten rather than added to. LevelUp and
	/// Dead outcomes are not applied here.
	/// </summary>
	public void ApplyActorOutcomes(List<CombatActorOutcome> outcomes)
	{
		foreach (CombatActorOutcome outcome in outcomes)
		{
			if (outcome.Actor.IDRef == -1)
			{
				switch (outcome.Outcome)
				{
					case CombatActorOutcome.OutcomeType.PrestigeUp:
					case CombatActorOutcome.OutcomeType.PrestigeDown:
						//Prestigio in combat
						Singleton<LevelManager>.Instance.gameDB.Captain.HuntingPrestige += outcome.Bonus;
						if (outcome.Bonus > 0)
						{
							Singleton<DBUtils>.Instance.Stats.AddCaptainStat(CaptainEventStat.CaptainEventType.PrestigeUp);
						}
						break;
					case CombatActorOutcome.OutcomeType.XPUp:
						Singleton<DBUtils>.Instance.AddXP(outcome.Actor.IDRef, outcome.Bonus);
						break;
				}
			} else
			{
				switch (outcome.Outcome)
				{
					case CombatActorOutcome.OutcomeType.MoraleUp:
					case CombatActorOutcome.OutcomeType.MoraleDown:
						//Morale in combat
						CrewMember crewMember = Singleton<LevelManager>.Instance.gameDB.Crew.GetCrewMemberFromID(outcome.Actor.IDRef);
						crewMember.LastCombatMorale = outcome.Bonus;
						break;
					case CombatActorOutcome.OutcomeType.XPUp:
						Singleton<DBUtils>.Instance.AddXP(outcome.Actor.IDRef, outcome.Bonus);
						break;
				}
			}
		}

		// After the outcomes, legendary flags are set and every crew actor's combat HP is written
		// back, the dead included.
		List<CombatActor> crewActors = State.Actors.Where(a => CombatActorSpec.IsCrewMember(a.Actor)).ToList();
		UpdateLegendaryMoraleBonus(crewActors);
		foreach (CombatActor actor in crewActors)
		{
			Singleton<DBUtils>.Instance.SetHP(actor.IDRef, actor.HP);
		}
	}

	/// <summary>
	/// Picks a plausible issuer ID for a status put on a target outside the usual exchange. Hits
	/// and water statuses come from a random opposing card, or from a random man aboard it when
	/// that card is a boat. Dead has no issuer (-1). Self-kept statuses name the target itself.
	/// </summary>
	public int GetValidIssuerForStatus(CombatActor target, CombatActorStatus.ActorStatusType status)
	{
		List<CombatActor> actors = GetActorsWithCard(target.Side == CombatState.CombatSide.Enemy ? CombatState.CombatSide.Player : CombatState.CombatSide.Enemy);
		CombatActor randomEnemy = Utils.GetRandomListElement(actors);
		List<CombatActor> enemyMen = CombatActorSpec.IsBoat(randomEnemy.Actor) ? State.Actors.Where(a => a.IDParentActor == randomEnemy.ID).ToList() : new List<CombatActor>();
		switch (status)
		{
			case CombatActorStatus.ActorStatusType.Bleeding:
			case CombatActorStatus.ActorStatusType.Fastened:
				return randomEnemy.ID;
			case CombatActorStatus.ActorStatusType.HPDown:
			case CombatActorStatus.ActorStatusType.ManAtSea:
			case CombatActorStatus.ActorStatusType.Capsized:
				if (enemyMen.Count > 0)
				{
					randomEnemy = Utils.GetRandomListElement(enemyMen);
				}
				return randomEnemy.ID;
			case CombatActorStatus.ActorStatusType.Dead:
				return -1;
			case CombatActorStatus.ActorStatusType.Destroyed:
			case CombatActorStatus.ActorStatusType.Escaping:
			case CombatActorStatus.ActorStatusType.Covering:
			case CombatActorStatus.ActorStatusType.HPUp:
				return target.ID;
		}
		return -1;
	}

	public void Retreat()
	{
		// Retreat is only possible during the player's attack-planning phase while the combat is
		// still going; in any other case it does nothing.
		if (State.AttackingSide == CombatState.CombatSide.Enemy || State.CurrentPhase != CombatState.GamePhase.AttackPlan || State.Result != CombatState.CombatResult.Going)
		{
			return;
		}
		List<CombatActor> men = GetActorsWithCard(CombatState.CombatSide.Player);
		foreach (CombatActor actor in men)
		{
			// Each player card's command is cleared before Escape is assigned, so earlier orders
			// do not stay alongside the escape.
			State.ClearCommand(actor);
			State.AssignCommand(CombatCommandSpec.CommandType.Escape, actor, actor);
		}
	}

	public string GetAbilityName(CombatAbilitySpec.AbilityType ability)
	{
		// Both name lookups use First and throw when the spec list has no entry.
		CombatAbilitySpec spec = Specs.AbilitySpecs.First(s => s.Ability == ability);
		return spec.Name;
	}

	public string GetStatusName(CombatActorStatus.ActorStatusType status)
	{
		CombatActorStatus spec = Specs.StatusSpecs.First(s => s.Status == status);
		return spec.Name;
	}

	public bool DoesCanoeNeedOintment(CombatActor boat)
	{
		List<CombatActor> men = GetTargettableMenOnWhaleboat(boat);
		// The AI wants ointment when one targettable man is at or below the first HP ratio, or two
		// are at or below the second.
		if (men.Count(m => GetHPRatio(m) <= Specs.AIOintment1InjuredHPRatioThreshold) >= 1)
		{
			return true;
		}
		else if (men.Count(m => GetHPRatio(m) <= Specs.AIOintment2InjuredHPRatioThreshold) >= 2)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public bool IsCombatOnDeck()
	{
		return State.Actors.Count(a => CombatActorSpec.IsEnemyOnBoard(a.Actor)) > 0;
	}

	/// <summary>
	/// Stores an ability's enum value in a special face's Value, which is what the special-value
	/// comparisons elsewhere read. Each call converts at most one face: the last Empty face, for
	/// the first ability whose spec has a dice face. With no Empty face left, nothing changes.
	/// </summary>
	public void AddActorSpecialDiceSide(CombatActor actor)
	{
		foreach (CombatAbilitySpec.AbilityType curAbility in actor.ActiveAbilities)
		{
			CombatAbilitySpec spec = Specs.AbilitySpecs.First(s => s.Ability == curAbility);
			if (spec.HasDiceFace)
			{
				for (int i = actor.AttackDice.Faces.Length - 1; i >= 0; i--)
				{
					if (actor.AttackDice.Faces[i].Face == CombatAttackDice.FaceType.Empty)
					{
						actor.AttackDice.Faces[i].Face = CombatAttackDice.FaceType.Special;
						actor.AttackDice.Faces[i].Value = (int) curAbility;
						return;
					}
				}
			}
		}
	}

	public string GetStatusTooltipParameter(CombatActiveStatus status)
	{
		switch(status.Status)
		{
			case CombatActorStatus.ActorStatusType.HPDown:
			case CombatActorStatus.ActorStatusType.Bleeding:
				// Damage statuses show their amount with a minus sign and healing with a plus
				// sign; every other status shows its spec name.
				return "-" + status.Parameter;
			case CombatActorStatus.ActorStatusType.HPUp:
				return "+" + status.Parameter;
			default:
				CombatActorStatus spec = Specs.StatusSpecs.First(s => s.Status == status.Status);
				return spec.Name;
		}
	}

	public string GetDamageDiceDescription(CombatActor actor)
	{
		CombatActorSpec spec = GetActorSpec(actor);
		int faces = spec.BaseCombatDiceFaces;

		// Formats dice as count "d" faces; for example, 3 dice of 6 faces give 3d6.
		return GetDiceMultiplier(spec.CombatDiceMultiplier, actor) + "d" + faces;
	}

	/// <summary>
	/// Name priority: a unique character's name first, then a legendary creature's name taken from
	/// the ship's special-creature modifier, then the spec name.
	/// </summary>
	public string GetActorName(CombatActor actor)
	{
		if (actor.IDUniqueCharacter != -1)
		{
			UniqueCharacter uniqueCharacter = Singleton<LevelManager>.Instance.gameStaticDB.UniqueCharacters.Characters.First(c => c.ID == actor.IDUniqueCharacter);
			return uniqueCharacter.Name;
		}
		
		if (CombatActorSpec.IsSeaCreature(actor.Actor) && actor.WhaleAge == EnemiesDB.EnemyAge.Legendary && actor.IDRef != -1)
		{
			Modifier creatureModifier = Singleton<DBUtils>.Instance.ModifiersManager.GetModifiersOnShip().FirstOrDefault(m => m.Type == ModifierInfo.ModifierType.SpecialCreatureArea);
			if (creatureModifier != null)
			{
				return Singleton<LevelManager>.Instance.gameDB.Modifiers.LegendaryCreature.Creatures.First(c => c.IDModifier == creatureModifier.ID).Name;
			}
		}

		return GetActorSpec(actor).Name;
	}
}
