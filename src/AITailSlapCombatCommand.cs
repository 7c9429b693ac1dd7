/*
 * Tail-slap variant of the AI charge command, with a narrower cone, shorter reach, 20 damage and a
 * hit box centred 2.1 units behind the entity. It can only be aimed at mines or men overboard. It
 * tries pivot positions on a half-circle around the target and keeps the nearest reachable one
 * whose rotated hit box contains the target.
 */
using UnityEngine;
using System.Collections.Generic;

public class AITailSlapCombatCommand : AIChargeCombatCommand {

	public AITailSlapCombatCommand (CombatEntity en) : base (en) {
		MaxAngle = 90f;
		MaxDistance = 2f;
		HitBox = new Rect();
		HitBox.size = new Vector2(0.7f,1.4f);
		HitBox.center = new Vector2(-2.1f, 0f);
		Damage = 20f;
		Critical = CombatManager.CriticalEffect.Overboard;
		startTurnAnimHash = Animator.StringToHash("TailSlap");
		ImmersedAnimHash = Animator.StringToHash("TailSlap_immersed");
		DifferentAnimOnImmersed = true;

	}

	public override CombatManager.Command GetCommand () {
		return CombatManager.Command.AI_TailSlap;
	}

	public override string GetCommandName () {
		return "Tail Slap";
	}

	/// <summary>
	/// Returns pointsNumber points at radius |HitBox.center.x| around point, sweeping 180° from the
	/// heading toward the side the target lies on. The divisor is pointsNumber − 1, so 15 points
	/// fall 180/14 ≈ 12.9° apart.
	/// </summary>
	Vector2[] GetPivotsForTarget (Vector2 point, int pointsNumber) {
		bool clockWise = Vector2.Dot(entity.Direction.Perp(), point - (Vector2)entity.transform.position) > 0;
		List<Vector2> points = new List<Vector2>();
		var sqrt = Mathf.Abs(HitBox.center.x);
		for (int i = 0; i < pointsNumber; i++) {
			var perc = (float)i / (float)(pointsNumber-1);
			var angle = perc*180f;
			if (clockWise) {
				angle = 360f-angle;
			}
			var dir = entity.Direction.Rotate( angle );
			var center = point + dir*sqrt;

			points.Add (center);
		}
		return points.ToArray();
	}

	public override bool CanChangeTargetEntity (CombatEntity target, ref Vector3 pos) {
		if (target.GetEntityType() != CombatManager.Entity.Mine && target.GetEntityType() != CombatManager.Entity.ManOverBoard) {
			return false;
		}
		var pivots = GetPivotsForTarget( target.transform.position, 15);
		var bestd = float.MaxValue; Vector2 bestPos = global::Utils.CreateInvalidVector2();
		for (int i = 0; i < pivots.Length; i++) {
			var validPos = AdjustTargetInRange( pivots[i] );
			var dirToTarget = (validPos - (Vector2)target.transform.position).normalized;
			var angleToTarget = Vector2.Angle(entity.Direction, dirToTarget);
			// The facing is capped at GetMaxAngleForTarget before the hit box is built at the
			// candidate pose.
			var maxAngle = GetMaxAngleForTarget(validPos);
			var limit = angleToTarget > maxAngle;
			var clockWise = Vector2.Dot(entity.Direction.Perp(), dirToTarget) > 0;
			var angle = limit ? maxAngle : angleToTarget;
			if (!clockWise) {
				angle = 360f - angle;
			}
			var rdir = entity.Direction.Rotate(angle);
			var points = HitBox.GetTransformedBox(validPos, rdir);

			var dist = Vector2.Distance(entity.transform.position, validPos);
			if (dist < bestd && Utils.IsPointInBox( points, target.transform.position)) {
				bestd = dist;
				bestPos = validPos;
			}
		}

		// With no pivot whose box contains the target, pos is left unchanged and the method
		// returns false.
		if (!bestPos.IsInvalid()) {
			pos = (Vector3)bestPos;
			return true;
		}
		return false;
	}

	public override void SetTargetEntity (CombatEntity targetEntity, ref Vector3 pos) {
		// The result is ignored, so when no pivot fits, the caller's pos becomes the target
		// unchanged.
		CanChangeTargetEntity(targetEntity, ref pos);
		var dirToTarget = (Vector2)pos - (Vector2)targetEntity.transform.position; dirToTarget.Normalize();

		target = (Vector2)pos;
		ShortMove = true;
		// End direction points from the target entity to the chosen position, so the tail side
		// faces it.
		EndDirection = dirToTarget;
	}
}
