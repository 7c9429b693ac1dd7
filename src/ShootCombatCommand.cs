/*
 * Command to shoot at a whale. Targeting accepts a whale only if it is hit by a ray cast from the
 * entity toward a point clamped to ShootBaseMaxDistance. Otherwise the command falls back to a
 * plain point with no target. The future box is the entity's starting box. During simulation the
 * command only logs the shot.
 */
using UnityEngine;

public class ShootCombatCommand : CombatCommand {
	protected CombatEntity target;

    public ShootCombatCommand(CombatEntity en) {
		this.entity = en;
	}

	public override CombatManager.Command GetCommand() {
		return CombatManager.Command.Shoot;
	}

	public override string GetCommandName() {
		return "Shoot";
	} 

	public override bool IsValid() {
		return target != null;
	}

	public override bool CanChangeTarget() {
		return true;
	}

	/// <summary>
	/// Rejects anything that is not a whale. A whale is accepted only when its own BoxCollider2D is
	/// among the EntityMask hits along the clamped ray, and other colliders on the line do not
	/// block it.
	/// </summary>
	public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) {
        if(target.GetEntityType() != CombatManager.Entity.Whale) {
			return false;
		}

		BoxCollider2D targetCollider = target.GetComponent<BoxCollider2D>();

		Vector2 point = pos;
		AdjustTargetInRange(ref point);

		Vector2 castPoint = entity.transform.position;
		Vector2 castVector = point - castPoint;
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
	/// The point is clamped to ShootBaseMaxDistance. The method returns true if the point was
	/// already in range, and its callers ignore the value.
	/// </summary>
	private bool AdjustTargetInRange(ref Vector2 pos) {
		Vector2 clampPos = Utils.ClampPointDistance(entity.transform.position, pos, Singleton<CombatConfig>.Instance.ShootBaseMaxDistance);
		bool ret = pos == clampPos;
		pos = clampPos;

		return ret;
	}

	public override Vector3 GetTarget() {
        return entity.transform.position;
	}

	/// <summary>
	/// Aiming at a point clears the whale target, so IsValid becomes false.
	/// </summary>
	public override void SetTarget(ref Vector3 pos) {
		Vector2 point = pos;
		AdjustTargetInRange(ref point);
		pos = point;
		target = null;
	}

	public override void SetTargetEntity(CombatEntity targetEntity, ref Vector3 pos) {
		if(CanChangeTargetEntity(targetEntity, ref pos)) {
			// On success the position snaps to the whale.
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
	/// Logs the shot against the current target, which may be null.
	/// </summary>
	public override void OnStartSimulation() {
		NotifyLog(target);
	}

	public override void OnUpdate(float time) {
		
	}

	public override void OnPostUpdate(float time) {
	}

	public override void OnEndSimulation() {
	}
}
