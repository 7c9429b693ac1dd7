/*
 * Command that sends an entity to right a capsized whaleboat. Targeting only accepts whaleboats
 * within a configured distance and in direct line of sight. When simulation starts, the command
 * picks a pivot beside the boat. The entity is then moved to that pivot early in the turn, and a
 * MoveAway collision before it arrives cancels the command. OnRightStart hands the boat to the
 * whaleboat's own Right logic and turns the entity sideways to it.
 */
using UnityEngine;

public class RightWhaleboatCombatCommand : CombatCommand {
	/// <summary>
	/// Null while the command is aimed at a plain point. IsValid and GetLinePositions rely on this.
	/// </summary>
	public CombatEntity target;

	private float RightStartTime;
	private float RightOffset;
	private Vector3 RightPivot;

	public RightWhaleboatCombatCommand(CombatEntity en) {
		this.entity = en;
		// Sets the end of the approach phase. For example, 4 seconds per turn gives 0.25, and
		// OnUpdate compares the update time against this value.
		RightStartTime = 1f / Singleton<CombatConfig>.Instance.SecondsPerTurn;
		// Distance of the pivot from the boat's closest slot, measured along the boat's
		// perpendicular.
		RightOffset = 0.25f;
	}

	// Animation
	private static int RightHash = Animator.StringToHash("Right");

	public override CombatManager.Command GetCommand() {
		return CombatManager.Command.RightWhaleboat;
	}

	public override string GetCommandName() {
		return "Right Whaleboat";
	}

	public override bool IsValid() {
		return this.target != null;
	}

	public override bool CanChangeTarget() {
		return true;
	}

	/// <summary>
	/// Accepts only a whaleboat that is capsized and not tied. The pointer position is clamped to
	/// RightBaseMaxDistance first. A ray is then cast along EntityMask from the entity to that
	/// point, and the target counts only if its own BoxCollider2D is among the hits. Any other
	/// collider on the line does not block it.
	/// </summary>
	public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) {
		if(target.GetEntityType() != CombatManager.Entity.WhaleBoat) {
			return false;
		}

		if(!target.HasEffect(CombatManager.Effect.Capsized) || target.HasEffect(CombatManager.Effect.Tied)) {
			return false;
		}
			
		BoxCollider2D targetCollider = target.GetComponent<BoxCollider2D>();

		Vector2 point = pos;
		AdjustTargetInRange(ref point);

		Vector2 castPoint = entity.transform.position;
		Vector2 castVector = point - castPoint;
		// Unitize returns the length that the ray cast uses as its distance.
		float castDistance = castVector.Unitize();

		RaycastHit2D[] rch2ds = Physics2D.RaycastAll(castPoint, castVector, castDistance, (int)Singleton<CombatConfig>.Instance.EntityMask);

		foreach(RaycastHit2D hit in rch2ds) {
			if(hit.collider == targetCollider) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Clamps the point to RightBaseMaxDistance around the entity. The return value is true only if
	/// the point was already in range, and the callers here ignore it.
	/// </summary>
	private bool AdjustTargetInRange(ref Vector2 pos) {
		Vector2 clampPos = Utils.ClampPointDistance(entity.transform.position, pos, Singleton<CombatConfig>.Instance.RightBaseMaxDistance);
		bool ret = pos == clampPos;
		pos = clampPos;

		return ret;
	}

	public override Vector3 GetTarget() {
		if(target == null) {
			return Utils.CreateInvalidVector3();
		} else {
			return target.transform.position;
		}
	}

	/// <summary>
	/// Aiming at a point clamps it and drops any entity target, so the command becomes invalid.
	/// </summary>
	public override void SetTarget(ref Vector3 pos) {
		Vector2 point = pos;
		AdjustTargetInRange(ref point);
		pos = point;
		target = null;
	}

	public override void SetTargetEntity(CombatEntity targetEntity, ref Vector3 pos) {
		if(CanChangeTargetEntity(targetEntity, ref pos)) {
			// On success the reported position snaps to the boat, so the GUI shows the target
			// there and not at the pointer.
			pos = targetEntity.transform.position;
			target = targetEntity;
		} else {
			SetTarget(ref pos);
		}
	}

	public override Vector3 GetFinalDirection() {
		return Vector3.right;
	}

	public override Vector3[] GetLinePositions() {
		if(target == null) {
			return null;
		}

		return new Vector3[] {
			entity.transform.position,
			target.transform.position
		};
	}

	public override Vector2[] GetFutureBox(float time) {
		return entity.GetStartingBox();
	}

	/// <summary>
	/// Collisions with the boat being righted are ignored. Another entity that pushes this one away
	/// cancels the command only while the approach is still running.
	/// </summary>
	public override void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction) {
		if(other == target) {
			return;
		}

		if(Reaction == CollisionRule.MovementReactions.MoveAway) {
			if(entity.Manager.CurrentTime < RightStartTime) {
				entity.Manager.CancelCommand(entity);
			}
		}
	}

	public override void OnCommandCancelled() {
		
	}

	public void OnRightStart() {
		WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)target;

		whaleboat.Right(entity);

		// The tow side is true when the entity lies on the positive side of the boat's
		// perpendicular. The entity is then turned to face across the boat.
		bool towSide = Vector2.Dot(whaleboat.Direction.Perp(), entity.transform.position - whaleboat.transform.position) > 0f;
		entity.Direction = towSide ? -whaleboat.Direction.Perp() : whaleboat.Direction.Perp();
	}

	public override void OnStartSimulation() {
		if(target != null) {
			WhaleboatCombatEntity t = (WhaleboatCombatEntity)target;

			Vector2 startPos = t.GetClosestSlot(entity.transform.position);
			// Uses the same side test as OnRightStart, so the pivot lies on the side the entity is
			// already on.
			bool towSide = Vector2.Dot(t.Direction.Perp(), entity.transform.position - t.transform.position) > 0f;

			Vector2 pivot = towSide ? t.Direction.Perp() : -t.Direction.Perp();

			RightPivot = startPos + pivot * RightOffset;
			// The entity faces the pivot before the Right animation is triggered.
			entity.Direction = (RightPivot - entity.transform.position).normalized;

			entity.TriggerAnimation(RightHash);

			NotifyLog(target);
		}
	}

	public override void OnUpdate(float time) {
		// Past RightStartTime the position is left alone. For example, with RightStartTime 0.25,
		// time 0.125 gives ratio 0.5, which places the entity halfway from its turn start to the
		// pivot.
		if(time < RightStartTime) {
			float ratio = Mathf.Clamp01(time / RightStartTime);

			entity.transform.position = Vector2.Lerp(entity.StartTurnPosition, RightPivot, ratio);
		}
	}

	public override void OnPostUpdate(float time) {
		
	}

	public override void OnEndSimulation() {
	}
}
