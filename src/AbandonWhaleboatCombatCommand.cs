/*
 * Makes every man aboard a whaleboat jump overboard over one simulated turn. At OnStartSimulation
 * it takes a snapshot of the men and finds a landing point and facing for each one through the
 * manager's move-away search. It reserves those spots as extra future collision boxes and picks a
 * left or right jump animation for each man. OnUpdate slides each man sideways inside the boat
 * until OnJumpStart has marked his jump as begun. After that he is detached from the boat and
 * eased from his jump-start position to his target. OnEndSimulation hands each man to the
 * manager's OverboardMan once, and a hit taken before the jump starts cancels the command.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbandonWhaleboatCombatCommand : CombatCommand
{
	public AbandonWhaleboatCombatCommand(CombatEntity en)
	{
		entity = en;
		Targets = new List<AbandonTarget>();

		// JumpStartTime is a fraction of the turn: 0.666 seconds divided by the turn length, so a
		// 2-second turn puts the jump at 0.333. OnHit and OnUpdate compare turn time against it.
		JumpStartTime = 0.666f / Singleton<CombatConfig>.Instance.SecondsPerTurn;
		// Local x distance a man slides toward his chosen side before the jump; the sign comes
		// from JumpOnLeft in OnUpdate.
		JumpStartOffset = 0.25f;
		// Euler rotation given to the man's EntityObject once he is detached from the boat.
		ManOverBoardRotation = new Vector3(0f, 90f, 270f);
	}

	private int JumpOutRightHash = Animator.StringToHash("JumpOut_Right");
	private int JumpOutLeftHash = Animator.StringToHash("JumpOut_Left");

	override public CombatManager.Command GetCommand() { return CombatManager.Command.AbandonWhaleboat; }
	override public string GetCommandName() { return "Abandon Whaleboat"; }

	// Conditions
	override public bool IsValid() 
	{
		WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
		// Valid only while at least one man is aboard; CanChangeTarget uses the same test.
		return whaleboat.GetMenOnBoard().Length > 0;
	}

	override public bool CanChangeTarget() 
	{
		WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
		return whaleboat.GetMenOnBoard().Length > 0;
	}

	/// <summary>
	/// No target can be picked, because the command always acts at the boat's own position.
	/// </summary>
	override public bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) { return false; }

	override public Vector3 GetTarget() { return entity.transform.position; }
	override public void SetTarget(ref Vector3 pos) { pos = entity.transform.position; }
	override public void SetTargetEntity(CombatEntity targetEntity, ref Vector3 pos) {}

	override public Vector3 GetFinalDirection() { return Vector3.right; }
	override public Vector3[] GetLinePositions() { return null; }

	override public Vector2[] GetFutureBox(float time)
	{ 
		// The boat itself does not move, so its future box equals its starting box.
		return entity.GetStartingBox(); 
	}

	override public void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction)
	{
		// Hit before the jump starts -> cancel this command
		if (entity.Manager.CurrentTime < JumpStartTime)
		{
			// Cancels only before the jump; once men have started jumping, the command keeps
			// running.
			entity.Manager.CancelCommand(entity);
		}

		// Adapt to new position
		for (int k = 0; k < menOnBoard.Length; ++k)
		{
			ManOnBoardCombatEntity man = menOnBoard[k];
			man.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Linear search that returns null when the man has no target; callers dereference the result
	/// directly, so every man in menOnBoard needs an entry, which CalculateTargets provides.
	/// </summary>
	private AbandonTarget GetAbandonTarget(ManOnBoardCombatEntity man)
	{
		foreach(AbandonTarget target in Targets)
		{
			if (target.Entity == man)
				return target;
		}
		return null;
	}
	
	public void OnJumpStart(ManOnBoardCombatEntity man)
	{
		AbandonTarget target = GetAbandonTarget(man);
		target.JumpStarted = true;

		for (int k = 0; k < menOnBoard.Length; ++k)
		{
			ManOnBoardCombatEntity current = menOnBoard[k];
			if (man == current)
			{
				// Captures the world position before unparenting; oarsmen start facing against the
				// boat's direction, and everyone else faces along it.
				JumpStartPositions[k] = current.transform.position;
				if (current.position == ManOnBoardCombatEntity.CrewType.Oarsman)
				{
					JumpStartDirections[k] = -entity.Direction;
				}
				else
				{
					JumpStartDirections[k] = entity.Direction;
				}

				// Detaching stops later boat movement from carrying him, and the captured world
				// position is then reassigned.
				current.transform.parent = null;
				current.transform.position = JumpStartPositions[k];
				current.EntityObject.transform.localEulerAngles = ManOverBoardRotation;
				current.transform.eulerAngles = new Vector3(0f, 0f, JumpStartDirections[k].z);
			}
		}
	}

	private void CalculateTargets()
	{
		foreach(ManOnBoardCombatEntity man in menOnBoard)
		{
			// Searches for a free spot away from the man, using the minimum distance and
			// max-distance multiplier from CombatConfig.
			Vector3 overboardpos = entity.Manager.GetMoveAwayPosition(man, Vector2.right, 180f, Singleton<CombatConfig>.Instance.AbandonWhaleboatMinDistance, Singleton<CombatConfig>.Instance.AbandonWhaleboatMaxDistanceMultiplier);
			Vector3 direction = ((Vector2)overboardpos - (Vector2)man.transform.position).normalized;
			// Reserving the landing box makes later WillCollide checks treat this spot as taken
			// until ClearFutureBoxes.
			entity.Manager.collisionManager.AddFutureBox(man.gameObject.GetTransformedCollider(overboardpos, direction));
			Targets.Add(new AbandonTarget(man, overboardpos, direction));
		}
	}

	override public void OnStartSimulation()
	{
		WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
		menOnBoard = whaleboat.GetMenOnBoard();
		CalculateTargets();

		JumpStartPositions = new Vector3[menOnBoard.Length];
		JumpStartDirections = new Vector3[menOnBoard.Length];
		foreach (ManOnBoardCombatEntity man in menOnBoard)
		{
			AbandonTarget target = GetAbandonTarget(man);
			// targetLeft is true when the target direction has a positive dot product with the
			// boat direction's Perp().
			bool targetLeft = Vector2.Dot(entity.Direction.Perp(), target.Direction) > 0f;
			// Oarsmen face the other way, so XOR flips the side: a non-oarsman with a target on
			// the left gets false ^ true = true (left animation), and an oarsman with the same
			// target gets true ^ true = false (right animation).
			if (man.position == (ManOnBoardCombatEntity.CrewType.Oarsman) ^ targetLeft)
			{
				man.TriggerAnimation(JumpOutLeftHash);
				target.JumpOnLeft = true;
			}
			else
			{
				man.TriggerAnimation(JumpOutRightHash);
				target.JumpOnLeft = false;
			}
		}
		NotifyLog();
	}

	override public void OnUpdate(float time) 
	{
		// Once OnEndSimulation has run, the men are no longer moved.
		if (Finished) return;

		for (int k = 0; k < menOnBoard.Length; ++k)
		{
			ManOnBoardCombatEntity man = menOnBoard[k];
			AbandonTarget target = GetAbandonTarget(man);
			bool jumpstarted = target.JumpStarted;

			if (jumpstarted) // Adjust position
			{
				// Remaps the rest of the turn to 0..1; for example, with JumpStartTime 0.333 and
				// time 0.666, (0.666 - 0.333) / (1 - 0.333) = 0.5.
				float scaledT = Mathf.Clamp01((time - JumpStartTime)/ (1f - JumpStartTime));
				float accel = Singleton<CombatConfig>.Instance.AccelOnStart.Evaluate(scaledT);
				Vector3 position = Vector3.Lerp(JumpStartPositions[k], target.Position, accel);
				Vector2 direction = Utils.SlerpDirections(JumpStartDirections[k], target.Direction, accel);
				man.transform.position = position;
				man.transform.eulerAngles = new Vector3(0f, 0f, ExtensionMethods.AngleCCW(Vector2.right, direction));
			}
			else // Adjust direction
			{
				bool jumpOnLeft = target.JumpOnLeft;
				Vector2 direction = jumpOnLeft ? new Vector2(-JumpStartOffset, 0f) : new Vector2(JumpStartOffset, 0f);
				// Before the jump, the slide grows from zero to the full offset along the
				// AccelOnMid curve, reaching it at JumpStartTime.
				float scaledT = Mathf.Clamp01(time/JumpStartTime);
				float accel = Singleton<CombatConfig>.Instance.AccelOnMid.Evaluate(scaledT);
				Vector2 direction2 = Vector2.Lerp(Vector2.zero, direction, accel);
				man.transform.localPosition = direction2;
			}
		}
	}

	override public void OnPostUpdate(float time) {}

	override public void OnEndSimulation()
	{
		// The Finished flag makes sure the men are handed over only once.
		if (!Finished)
		{
			Finished = true;

			// Confirm for each man on board
			for (int k = 0; k < menOnBoard.Length; ++k)
			{
				AbandonTarget target = GetAbandonTarget(menOnBoard[k]);
				entity.Manager.OverboardMan(menOnBoard[k], target.Position, target.Direction);
			}
		}
	}

	//-----------
	private List<AbandonTarget> Targets;

	// Animation
	private float JumpStartTime;
	private float JumpStartOffset;
	private Vector3 ManOverBoardRotation;
	/// <summary>
	/// Fixed at simulation start; JumpStartPositions and JumpStartDirections are indexed in
	/// parallel with it.
	/// </summary>
	private ManOnBoardCombatEntity[] menOnBoard;
	private Vector3[] JumpStartPositions;
	private Vector3[] JumpStartDirections;

	private bool Finished;
}
