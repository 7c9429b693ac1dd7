/*
 * Command that moves an entity in a straight line toward a point. The point is clamped to
 * SwimBaseMaxDistance and starts invalid, so the command is not valid until SetTarget is called.
 * Entity targets are never accepted. During simulation the position is interpolated from the turn
 * start to the target, and the entity faces the target. Any collision cancels the command and
 * plays either an end-of-turn or a hit animation.
 */
using UnityEngine;

[System.Serializable]
public class SwimCombatCommand : CombatCommand {
    private Vector2 target;

    public SwimCombatCommand(CombatEntity en) {
        this.entity = en;
		target = Utils.CreateInvalidVector2();
	}

	// Animation
	public static int SwimHash = Animator.StringToHash("Swim");

	public override CombatManager.Command GetCommand() {
		return CombatManager.Command.Swim;
	}

	public override string GetCommandName() {
		return "Swim";
	} 

	public override bool IsValid() {
        return !target.IsInvalid();
	}

	public override bool CanChangeTarget() {
		return true;
	}

	public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) {
		return false;
	}

	private Vector2 AdjustTargetInRange(Vector2 pos) {
		return Utils.ClampPointDistance(entity.transform.position, pos, Singleton<CombatConfig>.Instance.SwimBaseMaxDistance);
	}

	public override Vector3 GetTarget() {
		return target;
	}

	public override void SetTarget(ref Vector3 pos) {
		target = AdjustTargetInRange(pos);
		// Writes the clamped point back, so the caller sees where the swim will end.
		pos = target;
	}

	public override void SetTargetEntity(CombatEntity target, ref Vector3 pos) {
		
	}

	public override Vector3 GetFinalDirection() {
		if(!target.IsInvalid()) {
			// The direction is measured from the current position, so the value changes as the
			// entity moves. An invalid target falls back to right.
			return (target - (Vector2)entity.transform.position).normalized;
		}

		return Vector3.right;
	}

	public override Vector3[] GetLinePositions() {
		return null;
	}

	public override Vector2[] GetFutureBox(float time) {
		// The same interpolation as OnUpdate, so the predicted box matches where the entity will
		// be at that time.
		Vector3 pos = Vector3.Lerp(entity.StartTurnPosition, target, time);
		Vector3 dir = GetFinalDirection();

        return entity.gameObject.GetTransformedCollider(pos, dir);
	}

	public override void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction) {
		// The command is cancelled on every collision, whatever the reaction.
		entity.Manager.CancelCommand(entity);

		// A MoveAway reaction ends the swim animation, and any other reaction plays the hit
		// animation.
		if(Reaction == CollisionRule.MovementReactions.MoveAway) {
			entity.TriggerAnimation(CombatCommand.endTurnHash);
		} else {
			entity.TriggerAnimation(CombatEntity.HitHash);
		}
	}

	public override void OnStartSimulation() {
		entity.TriggerAnimation(SwimHash);
		NotifyLog(target);
	}

	public override void OnUpdate(float time) {
		Vector3 pos = Vector3.Lerp(entity.StartTurnPosition, target, time);
		Vector3 dir = GetFinalDirection();

        entity.gameObject.transform.position = pos;
		// Setting transform.right turns the sprite to face the direction of travel.
		entity.gameObject.transform.right = dir;
	}

	public override void OnPostUpdate(float time) {
	}

	public override void OnEndSimulation() {
		entity.TriggerAnimation(endTurnHash);
	}
}
