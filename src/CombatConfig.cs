/*
 * Holds combat tuning values and the collision rules that say how two entity types react to and
 * damage each other on contact. GetCollisionRule collects every rule whose entity pair matches the
 * two arguments in either order. It then picks one and, when needed, returns a side-swapped copy,
 * so that Entity1, Reaction1 and Damage1 describe the first argument. The singleton's fields are
 * read and written at runtime, for example by the debug GUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CollisionRule {
	public enum AdditionalInfo {
		NotApplyIfImmersed,
		CanBreakRope
	}
	public enum MovementReactions {
		Stop,
		Continue,
		MoveAway,
		StopOrMoveAway
	}
	public enum DamageType {
		NoDamage,
		ProportionalToMaxDistance,
		ProportionalToMyDistance,
		ProportionalToHisDistance,
		ProportionalToDistanceAndRopeAngle
	}
	public enum SpecialCondition {
		Standard,
		Entity1TiedToWhale,
		BothTiedToSameWhale,
		BothTiedToDifferentWhales
	}
	public CombatManager.Entity Entity1;
	public CombatManager.Entity Entity2;
	public SpecialCondition specialCondition = SpecialCondition.Standard;

	public MovementReactions Reaction1;
	public MovementReactions Reaction2;

	public DamageType Damage1;
	public DamageType Damage2;
	public List<AdditionalInfo> Info;

	/// <summary>
	/// GetRule sets this to true on the swapped copies it builds.
	/// </summary>
	public bool Reversed = false;
}

public class CombatConfig : Singleton<CombatConfig> {
    public LayerMask EntityMask;
    public LayerMask CollidableEntityMask;
	public float SecondsPerTurn;

	/* Con questo valore si vuole definire la distanza oltre la quale vengono generati raggi invece che le semplici posizioni per il main rectangle
	 */
	public float MinDistanceRaysInBox;
	public float WhaleBoatBaseMinDistance;
	public float WhaleBoatBaseMaxDistance;
	public int WhaleBoatBaseMaxAngle;
	public float PxDForFinalAngle;
	public int TrajectoryPoints;
	public float CurvatureFactor;
	public float EpsilonAngle;

	public float HarpoonBaseMaxDistance;
	public int HarpoonBaseMaxAngle;
	public int HarpoonBaseDamage;
	public int HarpoonOverboardBaseDamage;
	public float HarpoonCriticalChanceMultiplier;
	public float HarpoonChanceToHitCloseEntites;

	public float QuickturnTargetOffset;
	public float QuickturnCurveAngle;

	public float AbandonWhaleboatMinDistance;
	public int AbandonWhaleboatMaxIterations;
	public int AbandonWhaleboatMaxDistanceMultiplier;

	public float SwimBaseMaxDistance;
	public float GetOnBoardBaseMaxDistance;
	public float RightBaseMaxDistance;
	public float AmphibiousAttackBaseMaxDistance;
	public float ShootBaseMaxDistance;
	public float EscapeBaseMaxDistance;

	/// <summary>
	/// Scanned in list order by GetCollisionRule, so when several candidates qualify, the earlier
	/// rule wins.
	/// </summary>
	public List<CollisionRule> CollisionRules;
	public float OnHitDamageRatio;
	public float OnHitMoveAwayDistance;
	public float OnHitMoveAwayAngleMultiplier;
	public float OnHitBreakRopeChanceRatio;

	public AnimationCurve AccelOnStart;
	public AnimationCurve AccelOnMid;
	public AnimationCurve AccelOnEnd;

	/// <summary>
	/// With reverse false, it returns the stored instance itself, and changes to it alter the
	/// config. With reverse true, it builds a new rule with each paired field exchanged. The Info
	/// list is shared by reference, not copied. Example: rule (A,B) becomes Entity1 B, Entity2 A,
	/// and Damage1 takes the old Damage2.
	/// </summary>
	private CollisionRule GetRule (CollisionRule rule, bool reverse) {
		if (!reverse)
			return rule;

		return new CollisionRule {
			Entity1 = rule.Entity2,
			Entity2 = rule.Entity1,
			Damage1 = rule.Damage2,
			Damage2 = rule.Damage1,
			Info = rule.Info,
			Reaction1 = rule.Reaction2,
			Reaction2 = rule.Reaction1,
			specialCondition = rule.specialCondition,
			Reversed = true
		};
	}

	public CollisionRule GetCollisionRule (CombatEntity entity1, CombatEntity entity2) {
		List<CollisionRule> possibleRules = new List<CollisionRule>();
		bool Reversed = false;
		
		foreach (CollisionRule rule in CollisionRules) {
			// A rule whose two types are equal always matches this first branch, so it is never
			// flagged as reversed.
			if (entity1.GetEntityType () == rule.Entity1 &&
				entity2.GetEntityType () == rule.Entity2) {
				possibleRules.Add (rule);
			}
			else if (entity2.GetEntityType () == rule.Entity1 &&
				entity1.GetEntityType () == rule.Entity2) {
				possibleRules.Add (rule);
				// Set once any candidate matched in swapped order; applied when a single rule matched.
				Reversed = true;
			}
		}
		// With a single candidate, Reversed describes that candidate's orientation. Example:
		// entity1 of type B, entity2 of type A and rule (A,B) give a swapped copy.
		if (possibleRules.Count == 1) {
			return GetRule (possibleRules[0], Reversed);
		}
		// Special-condition rules are tried first, in list order. The first one whose tie state
		// holds is returned.
		if (possibleRules.Count > 1) {
			foreach (CollisionRule rule in possibleRules) {
				switch (rule.specialCondition) {
					case CollisionRule.SpecialCondition.Entity1TiedToWhale: {
						// Exactly one side must be tied. If entity1 is tied, the rule comes back
						// unchanged. If only entity2 is tied, it comes back swapped. If both or
						// neither are tied, the search moves on.
						if (entity1.HasEffect (CombatManager.Effect.Tied) && !entity2.HasEffect (CombatManager.Effect.Tied)) {
							return rule;
						}
						else if (!entity1.HasEffect (CombatManager.Effect.Tied) && entity2.HasEffect (CombatManager.Effect.Tied)) {
							return GetRule (rule, true);
						}
						break;
					}
					case CollisionRule.SpecialCondition.BothTiedToSameWhale: {
						if (entity1.HasEffect (CombatManager.Effect.Tied) && entity2.HasEffect (CombatManager.Effect.Tied)) {
							TiedCombatEffect tiedEffect1 = (TiedCombatEffect) entity1.GetEffect (CombatManager.Effect.Tied);
							TiedCombatEffect tiedEffect2 = (TiedCombatEffect) entity2.GetEffect (CombatManager.Effect.Tied);
							// These branches compare the whales of the two Tied effects and return
							// the rule unswapped.
							if (tiedEffect1.TiedWhale == tiedEffect2.TiedWhale) {
								return rule;
							}
						}
						break;
					}
					case CollisionRule.SpecialCondition.BothTiedToDifferentWhales: {
						if (entity1.HasEffect (CombatManager.Effect.Tied) && entity2.HasEffect (CombatManager.Effect.Tied)) {
							TiedCombatEffect tiedEffect1 = (TiedCombatEffect) entity1.GetEffect (CombatManager.Effect.Tied);
							TiedCombatEffect tiedEffect2 = (TiedCombatEffect) entity2.GetEffect (CombatManager.Effect.Tied);
							if (tiedEffect1.TiedWhale != tiedEffect2.TiedWhale) {
								return rule;
							}
						}
						break;
					}
				}
			}
			// Fallback: the first Standard candidate, swapped whenever entity1's type is not the
			// rule's Entity1.
			foreach (CollisionRule rule in possibleRules) {
				if (rule.specialCondition == CollisionRule.SpecialCondition.Standard) {
					return GetRule (rule, entity1.GetEntityType () != rule.Entity1);
				}
			}
		}
		// Reached with no candidates, or with several candidates where no condition held and none
		// is Standard. Callers must handle null.
		return null;
	}
}
