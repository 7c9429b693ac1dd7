/*
 * Drives an AI whale's charge turn. A chosen point is pulled into a forward cone and distance
 * limit, then a path is built to it: a straight lerp for tiny moves, otherwise a cubic Bezier
 * whose end heading comes from the rudder angle. Each update moves the entity along that path by
 * an eased time value. While the entity's AttackDetection flag is on, overlapping whales and men
 * overboard are rolled for hit and critical effects and damaged at most once per turn, tracked in
 * entitesHitThisTurn, which OnStartSimulation clears. SetTarget must run before the path-reading
 * methods, since it fills ShortMove, EndDirection or bezierControlPoints.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIChargeCombatCommand : CombatCommand
{
	//movement
	public float MaxAngle;
	/// <summary>
	/// Base reach in world units; AdjustTargetInRange scales it by DistanceMultiplier and by the
	/// whale's own distance multiplier.
	/// </summary>
	public float MaxDistance;
	/// <summary>
	/// When set, reach shrinks with the cosine of the turn angle, so points off the heading must be
	/// closer.
	/// </summary>
	public bool DistancePenaltyOnAngle;
	public float DistanceMultiplier;
	
	//attack
	public Rect HitBox;
	public float Damage;
	public CombatManager.CriticalEffect Critical;
	public bool CanMiss;
	/// <summary>
	/// Numerator of the hit chance CreatureAgeMissFactor / (CreatureAgeMissFactor + target level);
	/// only used when CanMiss is true.
	/// </summary>
	public int CreatureAgeMissFactor;
	/// <summary>
	/// Compared with victim levels in CalculateCritical; each level of difference moves the
	/// critical chance 10 points away from 50%.
	/// </summary>
	public int CriticalLevel;
	
	//basic data
	protected Vector2 target;
	/// <summary>
	/// Four cubic Bezier control points; filled by SetTarget only when the move is not a ShortMove,
	/// and read by every path method in that case.
	/// </summary>
	protected Vector2[] bezierControlPoints;
	protected Vector2 EndDirection;
	/// <summary>
	/// True when the adjusted target is under 0.1 units away; the entity then lerps in place and
	/// turns toward EndDirection instead of following a curve.
	/// </summary>
	protected bool ShortMove;
	protected int ImmersedAnimHash;
	protected bool DifferentAnimOnImmersed;
	
	//list for damaged targets
	List<CombatEntity> entitesHitThisTurn;
	CombatCollisionManager collisionManager;


	/// <summary>
	/// Guards the slowdown OnAttack call in OnUpdate; it is set false only in the constructor, so
	/// the call fires at most once per command object.
	/// </summary>
	bool RopeBreakCheckDone;
	
	public AIChargeCombatCommand(CombatEntity en)
		: base()
	{
		entity = en;
		
		target = Utils.CreateInvalidVector2 ();
		
		MaxAngle = 20.0f;
		MaxDistance = 4.0f;
		DistancePenaltyOnAngle = true;
		DistanceMultiplier = 1.0f;
		
		HitBox = new Rect ();
		HitBox.size = new Vector2 (2.0f, 0.75f);
		HitBox.center = new Vector2 (0.35f, 0.0f);
		Damage = 15.0f;
		entitesHitThisTurn = new List<CombatEntity> ();
		
		Critical = CombatManager.CriticalEffect.Overboard;
		CriticalLevel = 8;
		
		CanMiss = false;
		CreatureAgeMissFactor = 8;
		
		// Needs entity assigned first because the lookup goes through entity.Manager.
		collisionManager = entity.Manager.GetComponent <CombatCollisionManager>();

		startTurnAnimHash = Animator.StringToHash ("Charge");
		DifferentAnimOnImmersed = false;

		RopeBreakCheckDone = false;
	}

	public override CombatManager.Command GetCommand()
	{
		return CombatManager.Command.AI_Charge;
	}		
	
	public override string GetCommandName()
	{
		return "Charge";
	}
	
	public override bool IsValid()
	{
		return !target.IsInvalid();
	}

	public override bool IsAnAttackCommand()
	{
		return true;
	}

	public override bool CanChangeTarget()
	{
		return true;
	}
	
	/// <summary>
	/// Only whales and men overboard qualify. First the adjusted destination is tried: if the
	/// entity's collider placed there with the resulting end heading covers the target's position,
	/// that destination goes back in pos. Otherwise a target already inside the current box is
	/// accepted with the entity's own position.
	/// </summary>
	public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos)
	{
		if (target.GetEntityType() != CombatManager.Entity.Whale && 
		   target.GetEntityType() != CombatManager.Entity.ManOverBoard) {
			return false;	
		}

		Vector2 newTarget = AdjustTargetInRange (target.transform.position);
		Vector2 dir = GetFinalDirForPoint (newTarget);
		Vector2[] polygon = entity.gameObject.GetTransformedCollider (newTarget, dir);
		if (Utils.IsPointInBox (polygon, target.transform.position)){
			pos = newTarget;
			return true;
		}

		if(Utils.IsPointInBox(entity.GetCurrentBox(),target.transform.position)) {
			pos = entity.transform.position;
			return true;		
		}
		
		return false;
	}
	
	private Vector2 GetOptimalRoute()
	{
		return target - (Vector2)entity.transform.position;
	}
	
	private float GetRudderAngle()
	{				
		Vector2 dir = Vector2.right.Rotate (entity.gameObject.transform.eulerAngles.z);
		return dir.AngleCCW (GetOptimalRoute ());
	}
	
	/// <summary>
	/// Pulls pos into the cone, then clamps its distance. Example: MaxDistance 4, both multipliers
	/// 1 and a point 20 degrees off the heading give a reach of 4 × cos 20° ≈ 3.76; cosine ignores
	/// sign, so an angle reported as 340 gives the same reach.
	/// </summary>
	protected Vector2 AdjustTargetInRange(Vector2 pos)
	{
		Vector2 newpos = Utils.GetClosestPointInCone (entity.transform.position, entity.Direction, MaxAngle, pos);
		WhaleCombatEntity whaleEntity = entity as WhaleCombatEntity;
		float dist = MaxDistance * DistanceMultiplier * whaleEntity.GetDistanceMultiplier();
		if (DistancePenaltyOnAngle) 
			dist *= Mathf.Cos (((Vector2)entity.transform.position).AngleCCWTo (entity.Direction, newpos) * Mathf.Deg2Rad);
		return Utils.ClampPointDistance(entity.transform.position, newpos, dist);
	}

	/// <summary>
	/// Turns the rudder angle from the current rotation to target into an end rotation of
	/// PxDForFinalAngle × sin(rudder) × 100. With PxDForFinalAngle 0.6 and a 30 degree rudder the
	/// end heading turns 30 degrees; a target straight ahead gives 0.
	/// </summary>
	protected float GetFinalAngle()
	{
		float px = Singleton<CombatConfig>.Instance.PxDForFinalAngle;
		return px * Mathf.Sin (GetRudderAngle () * Mathf.Deg2Rad) * 100.0f;
	}

	/// <summary>
	/// Same formula as GetFinalAngle, but measured from entity.Direction toward a candidate point,
	/// so points can be tested without touching target.
	/// </summary>
	private float GetFinalAngleForPoint(Vector2 point)
	{
		Vector2 dir = point - (Vector2)entity.transform.position;
		float rudder = entity.Direction.AngleCCW (dir);
		float px = Singleton<CombatConfig>.Instance.PxDForFinalAngle;
		float angle = px * Mathf.Sin (rudder * Mathf.Deg2Rad) * 100.0f;
		return angle;
	}

	private Vector2 GetFinalDirForPoint(Vector2 point)
	{
		return Vector2.right.Rotate (GetFinalAngleForPoint (point));
	}
	
	/// <summary>
	/// Largest angle allowed at a distance: acos(distance / MaxDistance). A point 2 units away with
	/// MaxDistance 4 gives 60 degrees; at or beyond MaxDistance the ratio clamps to 1 and the
	/// result is 0.
	/// </summary>
	protected float GetMaxAngleForTarget(Vector2 point)
	{
		float dist = Vector2.Distance (point, (Vector2)entity.transform.position);
		return Mathf.Acos(Mathf.Clamp01(dist / MaxDistance)) * Mathf.Rad2Deg;
	}
	
	/// <summary>
	/// Samples TrajectoryPoints positions with parameter i / TrajectoryPoints, so the parameter
	/// runs from 0 up to but not including 1.
	/// </summary>
	protected Vector3[] CalcLinePositions()
	{
		Vector3[] list = new Vector3[Singleton<CombatConfig>.Instance.TrajectoryPoints];
		for (int i = 0; i < Singleton<CombatConfig>.Instance.TrajectoryPoints; ++i) {
			if (ShortMove) {
				list[i] = Vector2.Lerp (entity.StartTurnPosition, target, (float)i / Singleton<CombatConfig>.Instance.TrajectoryPoints);
			} else {
				list[i] = Utils.CalculateBezierPoint ((float)i / Singleton<CombatConfig>.Instance.TrajectoryPoints, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);
			}
		}
		return list;
	}
	
	/// <summary>
	/// Builds a Bezier from the current position and rotation to target, with the end heading
	/// rotated by finalAngle. When the angle is below EpsilonAngle or the rays do not meet, the
	/// inner points sit a third of the straight distance along each ray, the end one backwards: 3
	/// units apart gives points 1 unit ahead of the start and 1 unit behind the end. Otherwise they
	/// use the s returned by Intersect, scaled by CurvatureFactor.
	/// </summary>
	protected Vector2[] GetBezierControlPoints(float finalAngle)
	{
		Vector2[] controlPoints = new Vector2[4];
		
		Vector2 psDir = Vector2.right.Rotate (entity.gameObject.transform.eulerAngles.z);
		Vector2 peDir = psDir.Rotate (finalAngle);
		
		Ray2D psRay = new Ray2D (entity.transform.position, psDir);
		Ray2D peRay = new Ray2D (target, peDir);
		
		controlPoints [0] = psRay.origin;
		controlPoints [3] = peRay.origin;
		
		float s, t;
		if (Mathf.Abs (finalAngle) < Singleton<CombatConfig>.Instance.EpsilonAngle || !psRay.Intersect (peRay, out s, out t)) {
			float d = Vector2.Distance (psRay.origin, peRay.origin);
			controlPoints [1] = psRay.GetPoint (0.3333f * d);
			controlPoints [2] = peRay.GetPoint (-0.3333f * d);
		} else {
			controlPoints [1] = psRay.GetPoint (s * Singleton<CombatConfig>.Instance.CurvatureFactor);
			controlPoints [2] = peRay.GetPoint (-s * Singleton<CombatConfig>.Instance.CurvatureFactor);
		}
		return controlPoints;
	}
	
	public override Vector3 GetTarget ()
	{
		return target;
	}
	
	public override void SetTarget (ref Vector3 pos)
	{
		// Clamps the request, picks a short or curved move and writes the adjusted point back to
		// pos for the caller.
		target = AdjustTargetInRange (pos);
		float dist = Vector2.Distance (entity.transform.position, target);
		ShortMove = dist < 0.1f;
		
		if (ShortMove) {
			Vector2 closestPos = Utils.GetClosestPointInCone(entity.transform.position, entity.Direction, MaxAngle, pos);
			// A cone point equal to the entity's own position gives no direction, so the raw
			// requested point sets the facing instead.
			if(closestPos == (Vector2)entity.transform.position) {
				EndDirection = ((Vector2)pos - (Vector2)entity.transform.position).normalized;
			} else {
				EndDirection = (closestPos - (Vector2)entity.transform.position).normalized;
			}
			
		} else {			
			// GetFinalAngle reads target through GetOptimalRoute, so this must come after target
			// is assigned above.
			bezierControlPoints = GetBezierControlPoints (GetFinalAngle());
		}
		pos = target;
	}
	
	public override void SetTargetEntity (CombatEntity target, ref Vector3 pos)
	{
		if (CanChangeTargetEntity (target, ref pos)) {
			
			Vector2 vecTo = (pos - entity.transform.position).normalized;
			// Pushes the point out to MaxDistance along the same direction before SetTarget clamps
			// it, so the charge runs as far as allowed through the target rather than stopping on
			// it.
			pos = (Vector2)entity.transform.position + vecTo * MaxDistance;	
			SetTarget (ref pos);
		}
	}
	
	public override Vector3 GetFinalDirection ()
	{
		// Heading at the path's end: EndDirection for short moves, otherwise the Bezier tangent
		// angle at parameter 1.
		float zAngle;
		if (ShortMove) {
			zAngle = Vector2.right.AngleCCW (EndDirection);
		} else {
			zAngle = Utils.CalculateBezierZAngle(1.0f, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);	
		}
		return Vector2.right.Rotate (zAngle);
	}
	
	public override Vector3[] GetLinePositions ()
	{
		return null;
	}
	
	/// <summary>
	/// time is the path parameter from 0 to 1; the entity's collider is placed at the position and
	/// heading the path has there, predicting its footprint.
	/// </summary>
	public override Vector2[] GetFutureBox (float time)
	{
		Vector2 pos;
		float angle;
		
		if (ShortMove) {
			pos = Vector2.Lerp (entity.StartTurnPosition, target, time);
			angle = Vector2.right.AngleCCW (Utils.SlerpDirections (entity.StartTurnDirection, EndDirection, time));
		} else {
			pos = Utils.CalculateBezierPoint (time, bezierControlPoints [0], bezierControlPoints [1], bezierControlPoints [2], bezierControlPoints [3]);
			angle = Utils.CalculateBezierZAngle (time, bezierControlPoints [0], bezierControlPoints [1], bezierControlPoints [2], bezierControlPoints [3]);	
		}
		
		Vector2 dir = Vector2.right.Rotate (angle);
		return entity.gameObject.GetTransformedCollider (pos, dir);
	}
	
	public override Vector2[] GetHitBox ()
	{
		// Hit box in the entity's current world placement, with no offset.
		return entity.gameObject.GetTransformedBox (HitBox, Vector2.zero);
	}

	public override void OnStartSimulation ()
	{
		TextMesh textMesh = entity.GetComponentInChildren<TextMesh>();
		
		if (textMesh != null) {
			textMesh.text = GetCommandName();
		}		

		// Resetting here makes the once-per-target damage rule apply per turn rather than per
		// command object.
		entitesHitThisTurn.Clear ();

		WhaleCombatEntity whaleEntity = entity as WhaleCombatEntity;

		// Plays ImmersedAnimHash only when DifferentAnimOnImmersed is set and the whale is
		// immersed; otherwise the normal start animation.
		if (DifferentAnimOnImmersed && whaleEntity.Immersed)
		{
			entity.TriggerAnimation(ImmersedAnimHash);
		}
		else
		{
			entity.TriggerAnimation(startTurnAnimHash);		
		}
		whaleEntity.AddLastAttack();

		NotifyLog (target);
	}

	CombatEntity[] GetEntitiesHit() 
	{
		// Refreshes this frame's collisions before asking which entities this one touches; the
		// result is narrowed to whales and men overboard.
		collisionManager.CalculateFrameCollisions ();
		List<CombatEntity> entityList = new List<CombatEntity> ();
		List<CombatEntity> listHit = collisionManager.GetEntitiesHitThisFrame (entity);
		foreach(CombatEntity otherEntity in listHit) {

			if(otherEntity.GetEntityType() == CombatManager.Entity.Whale ||
			   otherEntity.GetEntityType()  == CombatManager.Entity.ManOverBoard){
				entityList.Add(otherEntity);
			}
		}
		return entityList.ToArray ();
	}
	
	/// <summary>
	/// Rejects entities that refuse an attack hit, those already resolved this turn and any type
	/// other than whale or man overboard.
	/// </summary>
	protected virtual bool CanDealDamage(CombatEntity target) {
		if (!target.CanBeHit(this.entity, CombatEntity.HitType.Attack)) {
			return false;
		}
		if (entitesHitThisTurn.Contains (target)) {
			return false;
		}
		if (target.GetEntityType() != CombatManager.Entity.Whale &&
		          target.GetEntityType() != CombatManager.Entity.ManOverBoard) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Hit chance is CreatureAgeMissFactor / (CreatureAgeMissFactor + target level): factor 8
	/// against level 2 gives 8/10 = 0.8, and level 0 gives 1.0.
	/// </summary>
	protected virtual bool IsTargetHit(CombatEntity target)
	{
		if (!CanMiss) {
			return true;		
		}

		float otherCrt = CreatureAgeMissFactor;
		float thisCrt = CreatureAgeMissFactor + target.GetLevel();
		float prob = otherCrt / thisCrt;       

		float rand = Random.value;
		return rand < prob;
	}

	/// <summary>
	/// Returns the entities that suffer the critical effect, or an empty list when it fails. A
	/// target whose type is not Whale is switched to Bleed. Each roll uses 0.5 + (CriticalLevel -
	/// level) × 0.1 without clamping: CriticalLevel 8 against level 5 gives 0.8, against level 2
	/// gives 1.1, logged as 110%.
	/// </summary>
	protected virtual List<CombatEntity> CalculateCritical(CombatEntity target)
	{
		List<CombatEntity> list = new List<CombatEntity> ();
		CombatManager.CriticalEffect effect = Critical;

		//if target is man, force bleeding
		if (target.GetEntityType () != CombatManager.Entity.Whale) {
			effect = CombatManager.CriticalEffect.Bleed;
		}
		
		switch (effect) {
		case CombatManager.CriticalEffect.Capsize:

			WhaleboatCombatEntity boat = (WhaleboatCombatEntity) target;
			ManOnBoardCombatEntity man = boat.GetManAtPosition(ManOnBoardCombatEntity.CrewType.Helmsman);

			// With no helmsman the level counts as 0.
			int lvl = 0;
			if(man != null) {
				lvl = man.GetLevel();
			}
			float prob = 0.5f +(CriticalLevel - lvl) * 0.1f;				

			Singleton<CombatLog>.Instance.AddCustom(this.entity,"has a " + ((int)(prob*100.0f)).ToString() + "% chance to capsize " + boat.Name);

			float rand = Random.value;		
			// A successful capsize affects the boat and everyone aboard.
			if(rand < prob) {
				list.Add(target);
				list.AddRange(boat.GetMenOnBoard());
			}		
			break;
		case CombatManager.CriticalEffect.Overboard:
			WhaleboatCombatEntity boat2 = (WhaleboatCombatEntity) target;

			ManOnBoardCombatEntity[] men = boat2.GetMenOnBoard();
			// Each man is rolled separately against his own level.
			foreach(ManOnBoardCombatEntity man2 in men)
			{
				float prob2 = 0.5f +(CriticalLevel - man2.GetLevel()) * 0.1f;	
				float rand2 = Random.value;
				Singleton<CombatLog>.Instance.AddCustom(this.entity,"has a " + ((int)(prob2*100.0f)).ToString() + "% chance to overboard " + man2.Name);
				if(rand2 < prob2) {
					list.Add(man2);
				}
			}
			// The boat itself is included only when at least one man goes over.
			if(list.Count > 0)
				list.Add(target);	
			
			break;
		case CombatManager.CriticalEffect.Bleed:
			float prob3 = 0.5f +(CriticalLevel - target.GetLevel()) * 0.1f;	
			Singleton<CombatLog>.Instance.AddCustom(this.entity,"has a " + ((int)(prob3*100.0f)).ToString() + "% chance to bleed " + target.Name);
			float rand3 = Random.value;
			if(rand3 < prob3) {
				list.Add(target);	
			}	
			break;
		}
			

		return list;
	}

	
	/// <summary>
	/// Each eligible entity is resolved once. On a hit, every entity in a non-empty critical list
	/// takes critical damage; otherwise the target takes plain Damage and is pushed away. A miss
	/// calls MissTarget. Both outcomes add the entity to entitesHitThisTurn, so a miss is not
	/// retried on later frames.
	/// </summary>
	protected virtual void HandleDamage (CombatEntity[] entitiesHit) {

		foreach(CombatEntity otherEntity in entitiesHit) {
			if(CanDealDamage(otherEntity)) {
				if(IsTargetHit(otherEntity)) {
					List<CombatEntity> list = CalculateCritical(otherEntity);					
					if(list.Count > 0) {
						foreach(CombatEntity critic in list) {
							critic.DealCriticalDamage(this.entity, Damage, Critical);															
						}			
					} else {							
						otherEntity.DealDamage (this.entity, Damage);
						otherEntity.HandleCollision(CollisionRule.MovementReactions.MoveAway, 
						                            CollisionRule.SpecialCondition.Standard,	                       
						                            this.entity);
					}
					otherEntity.OnEntityHit(this.entity,CombatEntity.HitType.Attack);
				} else {
					otherEntity.MissTarget(this.entity);	
				}
				entitesHitThisTurn.Add(otherEntity);
			}
		}
	}
	
	public override void OnUpdate (float time)
	{
		WhaleCombatEntity whaleEntity = entity as WhaleCombatEntity;
		float t = 0.0f;
		// Maps elapsed time to path parameter t through the easing curve the whale selects; an
		// ease value other than 0, 1 or 2 leaves t at 0, keeping the entity at the start.
		switch (whaleEntity.ease) {
		case 0:
			t = Singleton<CombatConfig>.Instance.AccelOnStart.Evaluate (time);
			break;
		case 1:
			t = Singleton<CombatConfig>.Instance.AccelOnMid.Evaluate (time);
			break;
		case 2:
			t = Singleton<CombatConfig>.Instance.AccelOnEnd.Evaluate (time);
			break;
		}
		
		
		
		
		Vector3 finalPos;
		float pos, specPos;
		
		if (ShortMove) {
			finalPos = Vector2.Lerp (entity.StartTurnPosition, target, t);
			pos = Vector2.right.AngleCCW (Utils.SlerpDirections (entity.StartTurnDirection, EndDirection, t));
			// specPos looks 0.25 ahead along the path, capped at the end, to decide how hard the
			// body should bend.
			specPos = Vector2.right.AngleCCW (Utils.SlerpDirections (entity.StartTurnDirection, EndDirection, Mathf.Min (t + 0.25f, 1.0f)));
		} else {
			finalPos = Utils.CalculateBezierPoint (t, bezierControlPoints [0], bezierControlPoints [1], bezierControlPoints [2], bezierControlPoints [3]);				
			pos = Utils.CalculateBezierZAngle (t, bezierControlPoints [0], bezierControlPoints [1], bezierControlPoints [2], bezierControlPoints [3]);	
			specPos = Utils.CalculateBezierZAngle (Mathf.Min (t + 0.25f, 1.0f), bezierControlPoints [0], bezierControlPoints [1], bezierControlPoints [2], bezierControlPoints [3]);	
			
		}
		
		entity.gameObject.transform.position = finalPos;
		entity.gameObject.transform.eulerAngles = new Vector3 (0, 0, pos);
		
		Vector2 specDir = Vector2.right.Rotate (specPos);
		// Brings the look-ahead difference into -180..180 and maps 35 degrees to a full turn; 17.5
		// degrees counterclockwise gives -0.5 before TurnEaseIn scales it.
		float absAngle = entity.Direction.AngleCCW (specDir);
		if (absAngle > 180.0f)
			absAngle -= 360.0f;
		
		whaleEntity.SetTurnFactor (Mathf.Clamp (-absAngle / 35.0f, -1.0f, 1.0f) * whaleEntity.TurnEaseIn.Evaluate (t));
		
		LineRenderer rend = entity.GetComponentInChildren<LineRenderer> ();
		// Outside the attack window the hit-box outline is cleared.
		if (rend != null && rend.gameObject.activeInHierarchy && !entity.AttackDetection) {
			rend.SetVertexCount (0);	
		}
		
		if (entity.AttackDetection) {

			// Tells an active slowdown effect that an attack happened, once per command object.
			if(!RopeBreakCheckDone) {
				if(entity.HasEffect(CombatManager.Effect.Slowdown)) {
					SlowdownCombatEffect slowdownEffect = (SlowdownCombatEffect)entity.GetEffect(CombatManager.Effect.Slowdown);
					slowdownEffect.OnAttack();
				}
				RopeBreakCheckDone = true;
			}


			// Hit box corners in world space, with the first repeated to close the outline drawn
			// below.
			Vector2[] points = new Vector2[5];
			points [0] = entity.transform.TransformPoint (HitBox.center + new Vector2 (-HitBox.size.x * 0.5f, HitBox.size.y * 0.5f));
			points [1] = entity.transform.TransformPoint (HitBox.center + new Vector2 (HitBox.size.x * 0.5f, HitBox.size.y * 0.5f));
			points [2] = entity.transform.TransformPoint (HitBox.center + new Vector2 (HitBox.size.x * 0.5f, -HitBox.size.y * 0.5f));
			points [3] = entity.transform.TransformPoint (HitBox.center + new Vector2 (-HitBox.size.x * 0.5f, -HitBox.size.y * 0.5f));
			points [4] = points [0];
			
			CombatEntity[] list = GetEntitiesHit();
			HandleDamage(list);
			

			
			if (rend != null) {
				rend.SetVertexCount (5);
				for (int i = 0; i < 5; ++i) {
					rend.SetPosition (i, points [i]);
				}

				// Red whenever any whale or man overboard overlaps this frame, even one already
				// damaged earlier in the turn.
				if (list.Length > 0) {
					rend.SetColors (Color.red, Color.red);
				} else {
					rend.SetColors (Color.green, Color.green);
				}
			}
		}
	}
	
	public override void OnPostUpdate (float time)
	{
	}
	
	public override void OnEndSimulation ()
	{	
		// Clears the outline left by the last attack frame.
		LineRenderer rend = entity.GetComponentInChildren<LineRenderer> ();
		if (rend != null) {
			rend.SetVertexCount (0);	
		}
	}
}
