/*
 * Command that brings a man in the water back onto a whaleboat slot. Targeting a boat in range
 * reserves its closest free slot, releasing any slot held before; targeting a bare point or
 * cancelling releases it. In simulation the man moves to a pivot beside the slot until
 * GetInStartTime, and hits before then push him away or cancel him. OnGetInStart parents him to
 * the slot if it is still in reach, and OnEndSimulation hands the boarding to the combat manager.
 */
using UnityEngine;

public class GetOnBoardCombatCommand : CombatCommand {

	public CombatEntity target;
	int targetPositionInWhaleboat;

	static int GetInHarpoonerHash = Animator.StringToHash("GetIn_Harpooner");
	static int GetInOarsmanHash = Animator.StringToHash("GetIn_Oarsman");
	static int GetInHelmsmanHash = Animator.StringToHash("GetIn_Helmsman");
	static int GetInDirHash = Animator.StringToHash("GetIn_Dir");
	static int GetInCancelHash = Animator.StringToHash("GetIn_Cancel");
	float GetInStartTime;
	float GetInOffset;

	Vector2 GetInPivot;

	Vector3 MenOnBoardRotation;

	// Use this for initialization
	public GetOnBoardCombatCommand(CombatEntity en) {
		entity = en;
		// Compared with CurrentTime and the update time; with 4 seconds per turn it is 0.25.
		GetInStartTime = ((1.0f / Singleton<CombatConfig>.Instance.SecondsPerTurn));
		GetInOffset = 0.25f;

		MenOnBoardRotation = new Vector3 (90.0f, 0.0f, 0.0f);
	}

	public override CombatManager.Command GetCommand() { 
		return CombatManager.Command.GetOnBoard;
	}

	public override string GetCommandName() { 
		return "Get On Board";
	}
	
	public override bool IsValid() {
		return target != null;
	}
	
	public override bool CanChangeTarget() {
		return true;
	}
	
	public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) {
		if (target.GetEntityType() != CombatManager.Entity.WhaleBoat ) {
			return false;
		}

		WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)target;

		if (whaleboat.GetAvailableSlotsCount(entity) == 0) {
			return false;
		}

		BoxCollider2D boxCollider = target.GetComponent<BoxCollider2D>();

		// The point is clamped into range. A ray from the man towards it must then cross the
		// boat's box collider, and a hit anywhere along the clamped ray is enough.
		Vector2 targetPosition = pos;
		AdjustTargetInRange (ref targetPosition);

		Vector2 entityPosition = entity.transform.position;
		Vector2 dir = targetPosition - entityPosition;
		float maxDist = dir.Unitize ();

		RaycastHit2D[] results = Physics2D.RaycastAll (entityPosition, dir, maxDist, Singleton<CombatConfig>.Instance.EntityMask);

		foreach (RaycastHit2D result in results) {
			if (result.collider == boxCollider) {
				return true;
			}
		}

		return false;

	}

	/// <summary>
	/// Clamps pos to GetOnBoardBaseMaxDistance from the entity and returns true only when no
	/// clamping was needed.
	/// </summary>
	private bool AdjustTargetInRange (ref Vector2 pos) {
		Vector2 adjustedPos = Utils.ClampPointDistance (entity.transform.position, pos, Singleton<CombatConfig>.Instance.GetOnBoardBaseMaxDistance);
		bool unchanged = (pos == adjustedPos);

		pos = adjustedPos;

		return unchanged;
	}
	
	public override Vector3 GetTarget() {
		if (target == null)
			return (entity.transform.position);

		WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)target;
		return whaleboat.MenOnBoard[targetPositionInWhaleboat].transform.position;

	}
	
	public override void SetTarget (ref Vector3 pos) {

		Vector2 adjustedPos = pos;
		AdjustTargetInRange (ref adjustedPos);
		pos = adjustedPos;

		SetCurrentReservedSlotAvailable ();
		target = null;
		return;
	}

	public override void SetTargetEntity(CombatEntity targetEntity, ref Vector3 pos) {

		if ( CanChangeTargetEntity(targetEntity,ref pos) ) {

			// Frees the earlier reservation first, so retargeting doesn't leave the old slot held.
			SetCurrentReservedSlotAvailable();

			WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)targetEntity;
			targetPositionInWhaleboat = whaleboat.GetClosestAvailableSlot (entity, pos);
			pos = whaleboat.MenOnBoard[targetPositionInWhaleboat].transform.position;
			target = targetEntity;

			whaleboat.SetAvailableSlot (targetPositionInWhaleboat, entity);

			// A boat that is itself getting on board or quick turning has that command cancelled
			// once a man targets it.
			if (whaleboat.CurrentCommand != null) {
				if (whaleboat.CurrentCommand.GetCommand() == CombatManager.Command.GetOnBoard || whaleboat.CurrentCommand.GetCommand() == CombatManager.Command.QuickTurn) {
					entity.Manager.CancelCommand(whaleboat);
				}
			}

			
		} else {
			SetTarget (ref pos);
		}



		return ;
	}

	public override Vector3 GetFinalDirection()
    {
        return Vector3.right;
	}
	
	public override Vector3[] GetLinePositions() {
		if (target == null)
			return null;

		return new [] {entity.transform.position, GetTarget()};
	}
	
	public override Vector2[] GetFutureBox(float time) {
		if (target == null)
			return entity.GetStartingBox ();

		WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)target;

		Vector2 targetPosition = whaleboat.MenOnBoard [targetPositionInWhaleboat].transform.position;
		Vector2 startPosition = entity.StartTurnPosition;

		// Lerp clamps time to 0 to 1. At 0.5 the box sits halfway between the turn's start
		// position and the slot, pointing at the slot.
		Vector2 pos = Vector2.Lerp (startPosition, targetPosition, time);
		Vector2 dir = (targetPosition - startPosition).normalized;

		return entity.gameObject.GetTransformedCollider (pos, dir);

	}

	void SetCurrentReservedSlotAvailable() {
		if (target) {
			WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)target;
			whaleboat.SetAvailableSlot (targetPositionInWhaleboat, null);
		}
	}

	public override void OnCommandCancelled() {
		SetCurrentReservedSlotAvailable();
	}

	public void OnWhaleboatHit (CombatEntity other) {		
		if (other == entity)
			return;

		// Only hits during the approach, before GetInStartTime, push him away.
		if (entity.Manager.CurrentTime < GetInStartTime){
			entity.AddHitEffect (other);
			entity.OnHit(other, CollisionRule.MovementReactions.MoveAway);
		}
	}

	public override	void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction) {

		
		if (other == target)
			return;

		if ( Reaction == CollisionRule.MovementReactions.MoveAway && entity.Manager.CurrentTime < GetInStartTime) {
			entity.Manager.CancelCommand(entity);
		}

	}

	public void OnGetInStart () {
		float dist = Vector2.Distance(entity.transform.position, GetTarget());

		// The boat may have moved during the approach. If the slot is now out of range, the
		// command is cancelled and the cancel animation plays.
		if (dist > Singleton<CombatConfig>.Instance.GetOnBoardBaseMaxDistance) {
			entity.Manager.CancelCommand(entity);
			entity.TriggerAnimation(GetInCancelHash);
		} else {
			WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)target;
			entity.transform.parent = whaleboat.MenOnBoard[targetPositionInWhaleboat].transform;
			entity.transform.localPosition = Vector3.zero;
			entity.transform.localEulerAngles = Vector3.zero;
			entity.EntityObject.transform.localEulerAngles = MenOnBoardRotation;
		}
	}

	public override void OnStartSimulation() {
		
		// The slot index doubles as the crew position, so slot numbers follow the CrewType order.
		ManOnBoardCombatEntity.CrewType type = (ManOnBoardCombatEntity.CrewType)targetPositionInWhaleboat;
		Singleton<CombatLog>.Instance.AddUseCommand(entity, this, "on slot " + type.ToString() + " of " + target.Name );

		// The sign of the dot product with the perpendicular of the boat's direction tells which
		// side of the boat the man is on. The pivot lies GetInOffset beyond the slot on that side.
		bool left = Vector2.Dot(target.Direction.Perp(), entity.transform.position - target.transform.position) > 0;

		Vector2 offset = left ? target.Direction.Perp() : -target.Direction.Perp();
		GetInPivot = (Vector2)GetTarget() + offset * GetInOffset;

		Vector3 dir = (Vector3)(GetInPivot - (Vector2)entity.transform.position).normalized;

		entity.transform.eulerAngles = new Vector3(0, 0, Vector2.right.AngleCCW((Vector2)dir));

		// The animation direction is -1 when exactly one of these holds: he is on the
		// perpendicular's side, or he is boarding as oarsman.
		if (left ^ type == ManOnBoardCombatEntity.CrewType.Oarsman){
			entity.SetAnimationParameter(GetInDirHash, -1.0f);
		} else {
			entity.SetAnimationParameter(GetInDirHash, 1.0f);
		}
		switch (type) {
		case ManOnBoardCombatEntity.CrewType.Harpooner:
			entity.TriggerAnimation(GetInHarpoonerHash);
			break;
		case ManOnBoardCombatEntity.CrewType.Oarsman:
			entity.TriggerAnimation(GetInOarsmanHash);
			break;
		case ManOnBoardCombatEntity.CrewType.Helmsman:
			entity.TriggerAnimation(GetInHelmsmanHash);
			break;
		}

	}

	public override void OnUpdate (float time) {
		
		// He moves from the turn's start position to the pivot until GetInStartTime. With 0.25 and
		// time 0.125 he is halfway; after that this method leaves his position alone.
		if (time < GetInStartTime) {
			float t = Mathf.Clamp01(time / GetInStartTime); 
			entity.transform.position = Vector2.Lerp(entity.StartTurnPosition, GetInPivot, t);
			return ;
		}
	}

	public override void OnPostUpdate(float time) {
		return;
	}

	public override void OnEndSimulation() {
		entity.Manager.GetOnBoard ((ManOverBoardCombatEntity)entity, (WhaleboatCombatEntity)target, targetPositionInWhaleboat);
	}

}
