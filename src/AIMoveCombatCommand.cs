/*
 * Plans and plays back a whale AI's move along cubic Bezier curves. SetTarget limits the requested
 * point to a heading cone and a distance budget, then builds one curve from the entity's pose to
 * that point. OnStartSimulation keeps that curve if the turn is under
 * entity.AngleThreshold2Phases; otherwise it replaces it with a turn-back hook plus a second curve
 * toward the target, and splits time between them by arc length. OnUpdate and GetFutureBox both
 * pass time through the ease curve the whale selects and sample the active curve for position and
 * heading, so SetTarget must run before OnStartSimulation, and that before either of them.
 */
using UnityEngine;

[System.Serializable]
public class AIMoveCombatCommand : CombatCommand {

	public float MaxAngle;
	public float MaxDistance;
	/// <summary>
	/// Range factor applied when the whale is not Aggressive: with the defaults, 4 * 0.25 gives a
	/// reach of 1.
	/// </summary>
	public float MaxDistanceBonusForPassive;
	/// <summary>
	/// When set, reach shrinks by the cosine of half the turn angle needed to face the target.
	/// </summary>
	public bool DistancePenaltyOnAngle;
	public float DistanceMultiplier;
	public float MinDistanceForCurve;
	/// <summary>
	/// Curvature factors are fractions of the start-to-target distance used as Bezier handle
	/// lengths, interpolated by turn angle in GetBezierCurvature.
	/// </summary>
	public float MinCurvatureFactor;
	public float MaxCurvatureFactor;
	/// <summary>
	/// Side length of the square control polygon used for the two-phase turn-back hook.
	/// </summary>
	public float TurnBackDistance;
	/// <summary>
	/// Look-ahead offsets are in eased curve-parameter units, clamped to 1, and set how far ahead
	/// the turn animation aims.
	/// </summary>
	public float OnePhaseTurnLookAhead;
	public float TwoPhasesTurnLookAhead;
	/// <summary>
	/// Turn angle, in degrees, that maps to a full turn factor of ±1 in OnUpdate.
	/// </summary>
	public float TurnMaxAngle;

	private Vector2 target;
	/// <summary>
	/// Second-phase curve; only built and read when OnePhaseMovement is false.
	/// </summary>
	private Vector2[] bezierControlPoints;
	private Vector2[] bezierControlPoints2;
	private bool OnePhaseMovement;
	/// <summary>
	/// Vector from the start position to the target, captured in OnStartSimulation.
	/// </summary>
	private Vector2 endDir;
	/// <summary>
	/// Ratio of first-curve parameter to eased time, so that the first phase lasts its share of
	/// total arc length.
	/// </summary>
	private float timeMultFirstPhase;

	public AIMoveCombatCommand (CombatEntity en) {
		entity = en;
		// An invalid target keeps IsValid false until SetTarget succeeds.
		target = global::Utils.CreateInvalidVector2();
		MaxAngle = 180f;
		MaxDistance = 4f;
		MaxDistanceBonusForPassive = 0.25f;
		DistancePenaltyOnAngle = true;
		DistanceMultiplier = 1f;
		MinDistanceForCurve = 0.2f;
		MinCurvatureFactor = 0.2f;
		MaxCurvatureFactor = 0.4f;
		TurnBackDistance = 0.75f;
		startTurnAnimHash = Animator.StringToHash("Swim");
		OnePhaseTurnLookAhead = 0.25f;
		TwoPhasesTurnLookAhead = 0.15f;
		TurnMaxAngle = 35f;
	}

	public override CombatManager.Command GetCommand () {
		return CombatManager.Command.AI_Move;
	}

	public override string GetCommandName () {
		return "Move";
	}

	public override bool IsValid() {
		return !target.IsInvalid();
	}

	public override bool CanChangeTarget () {
		return true;
	}

	public override bool CanChangeTargetEntity (CombatEntity target, ref Vector3 pos) {
		return false;
	}

	/// <summary>
	/// Aggressive whales get the full MaxDistance; passive ones get it scaled by
	/// MaxDistanceBonusForPassive.
	/// </summary>
	public float GetMaxDistance() {
		var e = (WhaleCombatEntity)entity;
		if (e.Aggressive) {
			return MaxDistance;
		}
		return MaxDistance * MaxDistanceBonusForPassive;
	}

	private Vector2 GetOptimalRoute () {
		return target - (Vector2)entity.transform.position;
	}

	private float GetRudderAngle () {
		return entity.Direction.AngleCCW(GetOptimalRoute ());
	}

	/// <summary>
	/// Projects pos into the cone of half-angle MaxAngle around the heading, then clamps its
	/// distance. With the penalty on, a point 90° off the heading gets cos(45°) ≈ 0.71 of the reach
	/// (4 → about 2.83 when the multipliers are 1); a point directly behind gets cos(90°) = 0,
	/// which pins it to the entity's own position.
	/// </summary>
	private Vector2 AdjustTargetInRange (Vector2 pos) {
		var closestInCone = Utils.GetClosestPointInCone((Vector2)entity.transform.position, entity.Direction, MaxAngle, pos);						
		Vector2 nextSteeringPos = entity.transform.position;
		var dirToCone = (closestInCone - nextSteeringPos).normalized;
		var WhaleEnt = (WhaleCombatEntity)entity;
		var finalDistance = this.GetMaxDistance() * DistanceMultiplier * WhaleEnt.GetDistanceMultiplier();
		
		if (DistancePenaltyOnAngle) {
			finalDistance *= Mathf.Cos (Vector2.Angle(entity.Direction, dirToCone) * Mathf.Deg2Rad * 0.5f);			
		}
		return Utils.ClampPointDistance((Vector2)entity.transform.position,closestInCone ,finalDistance);
	}


	/// <summary>
	/// Maps the counter-clockwise rudder angle to a value used in degrees as the end-tangent
	/// rotation. Angles 0–90 give sin(angle) (0 to 1), 90–180 give 1 + sin(angle−90) (1 to 2),
	/// 180–270 give −2 to −1, and 270–360 give −1 to 0, all scaled by PxDForFinalAngle * 100. For
	/// example, 150° gives 1.866 times that scale.
	/// </summary>
	private float GetFinalAngle () {
		var pxPerDeg = CombatConfig.Instance.PxDForFinalAngle;

		float angle = GetRudderAngle();	
		if (angle > 90f && angle < 180f) {			
			var amount = 1f + Mathf.Sin ((angle - 90f) * Mathf.Deg2Rad);
			return pxPerDeg * amount*100f;
		} else if (angle >= 180f && angle < 270f) {			
			var amount = -1f - Mathf.Sin ((270f - angle) * Mathf.Deg2Rad);
			return pxPerDeg * amount*100f;
		} else {						
			return pxPerDeg * Mathf.Sin (angle * Mathf.Deg2Rad)*100f;
		}
	}

	/// <summary>
	/// Wraps the angle into a signed range, takes its fraction of 180°, and interpolates the
	/// curvature factors linearly: 90° → 0.5 → 0.2 + 0.2 * 0.5 = 0.3 with the defaults.
	/// </summary>
	private float GetBezierCurvature (float Angle) {
		float angle = Angle;
		if (angle > 180f) {
			angle -= 360f;
		} 
		
		angle = Mathf.Abs(angle/180f);
		float finalAngle = MinCurvatureFactor + (MaxCurvatureFactor - MinCurvatureFactor) * angle;
		return finalAngle;
	}

	/// <summary>
	/// Builds a curve from the entity's position to target. P1 lies along the heading and P2 lies
	/// behind the target along the rotated end direction, both at dist * curvature (dist 2 and
	/// curvature 0.3 give handles 0.6 long).
	/// </summary>
	private Vector2[] GetBezierControlPoints (float finalAngle) {

		Vector2[] controlPoints = new Vector2[4];

		Vector2 finalDir = entity.Direction.Rotate(finalAngle);

		Ray2D r1 = new Ray2D((Vector2)entity.transform.position, entity.Direction);
		Ray2D r2 = new Ray2D(target, finalDir);



		controlPoints[0] = r1.origin;
		controlPoints[3] = r2.origin;

		float dist = Vector2.Distance (r1.origin, r2.origin);
		float finalAngle2 = GetBezierCurvature (finalAngle);
		controlPoints[1] = r1.GetPoint(dist*finalAngle2);
		controlPoints[2] = r2.GetPoint(-dist*finalAngle2);
		return controlPoints;
	}

	/// <summary>
	/// The control polygon goes forward, sideways and back, so the curve ends heading opposite the
	/// start direction, offset TurnBackDistance to the right or left.
	/// </summary>
	private Vector2[] GetBezierControlPointsTurnBack (bool right) {

		Vector2[] controlPoints = new Vector2[4];

		Vector2 finalDir = entity.Direction.Rotate(right ? -90f : 90f);

		Ray2D r1 = new Ray2D((Vector2)entity.transform.position, entity.Direction);
		controlPoints[0] = r1.origin; 
		controlPoints[1] = controlPoints[0] + entity.Direction * TurnBackDistance;
		controlPoints[2] = controlPoints[1] + finalDir * TurnBackDistance;
		controlPoints[3] = controlPoints[0] + finalDir * TurnBackDistance;

		return controlPoints;
	}

	/// <summary>
	/// Needs bezierControlPoints to already hold the turn-back curve and endDir to be set. The cut
	/// parameter 1 − cos(θ/2) is 1 for a 180° turn and about 0.29 for 90°. The second curve starts
	/// at that point with the first curve's tangent and ends endDir further on, with handles a
	/// third of the chord.
	/// </summary>
	private Vector2[] GetBezierControlPointsTurnBack2 () {

		Vector2[] controlPoints = new Vector2[4];
		var angle = 1f - Mathf.Cos(Vector2.Angle(entity.Direction,endDir) * Mathf.Deg2Rad * 0.5f);

		// tangent
		var p = global::Utils.CalculateBezierPoint(angle, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);						
		var tz2 = global::Utils.CalculateBezierZAngle(angle, bezierControlPoints[0],bezierControlPoints[1],bezierControlPoints[2],bezierControlPoints[3]);
		var rDir = Vector2.right.Rotate(tz2);

		controlPoints[0] = p;
		controlPoints[3] = controlPoints[0] + endDir;

		float dist = Vector2.Distance(controlPoints[0],controlPoints[3]);

		controlPoints[1] = controlPoints[0] + rDir * dist * 0.333f;
		controlPoints[2] = controlPoints[3] - endDir.normalized * dist * 0.333f;

		return controlPoints;
	}

	public override Vector3 GetTarget () {
		return (Vector2)target;
	}

	/// <summary>
	/// pos is written back with the clamped point, so callers see where the move will actually end.
	/// </summary>
	public override void SetTarget (ref Vector3 pos) {
		target = AdjustTargetInRange(pos);
		pos = (Vector3)target;

		var finalAngle = GetFinalAngle ();
		bezierControlPoints = GetBezierControlPoints ( finalAngle );
	}

	public override void SetTargetEntity (CombatEntity target, ref Vector3 pos) {
		
	}

	/// <summary>
	/// Reads the end tangent of whichever curve bezierControlPoints holds at the time of the call.
	/// </summary>
	public override Vector3 GetFinalDirection() {
		var endZAngle = global::Utils.CalculateBezierZAngle (1f, bezierControlPoints [0], bezierControlPoints [1], bezierControlPoints [2], bezierControlPoints [3]);
		return Vector2.right.Rotate(endZAngle);
	}

	public override Vector3[] GetLinePositions() {
		return null;
	}
	
	/// <summary>
	/// Predicts the collider's placement at a given time by repeating OnUpdate's sampling without
	/// moving the entity. An ease index other than 0–2 leaves ease at 0, which is the curve start.
	/// </summary>
	public override Vector2[] GetFutureBox ( float time ) {
		var ease = 0f;
		var WhaleEnt = (WhaleCombatEntity)entity;
		switch(WhaleEnt.ease) {
		case 0:
			ease = CombatConfig.Instance.AccelOnStart.Evaluate(time);
			break;
		case 1:
			ease = CombatConfig.Instance.AccelOnMid.Evaluate(time);
			break;
		case 2:
			ease = CombatConfig.Instance.AccelOnEnd.Evaluate(time);
			break;
		}
		Vector2 targetPos;var dir = Vector2.right;
		if (OnePhaseMovement) {
			targetPos = Utils.CalculateBezierPoint(ease, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);						
			var tz = Utils.CalculateBezierZAngle(ease, bezierControlPoints[0],bezierControlPoints[1],bezierControlPoints[2],bezierControlPoints[3]);
			dir = Vector2.right.Rotate(tz);
		}
		else {
			// first calc angle
			var angleDiff = 1f - Mathf.Cos(Vector2.Angle(entity.StartTurnDirection,endDir) * Mathf.Deg2Rad * 0.5f);

			var initEase = ease * timeMultFirstPhase;
			var firstPhaseEnd = angleDiff / timeMultFirstPhase;
			// endEase runs from 0 to 1 over the second phase and is negative before it.
			var endEase = (ease-firstPhaseEnd) / (1f - firstPhaseEnd);

			if (ease > firstPhaseEnd) {
				targetPos = Utils.CalculateBezierPoint(endEase, bezierControlPoints2[0], bezierControlPoints2[1], bezierControlPoints2[2], bezierControlPoints2[3]);						
				var tz = Utils.CalculateBezierZAngle(endEase, bezierControlPoints2[0],bezierControlPoints2[1],bezierControlPoints2[2],bezierControlPoints2[3]);
				dir = Vector2.right.Rotate(tz);				
			} else {
				targetPos = Utils.CalculateBezierPoint(initEase, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);						
				var tz = Utils.CalculateBezierZAngle(initEase, bezierControlPoints[0],bezierControlPoints[1],bezierControlPoints[2],bezierControlPoints[3]);
				dir = Vector2.right.Rotate(tz);
			}			
		}		
				
		return entity.gameObject.GetTransformedCollider(targetPos, dir);
	}

	/// <summary>
	/// Samples t = i/TrajectoryPoints, so the last point lies at (N−1)/N rather than at the curve
	/// end. In two-phase moves only the turn-back curve is drawn.
	/// </summary>
	private Vector3[] CalcLinePositions() {
		var arr =  new Vector3[CombatConfig.Instance.TrajectoryPoints];
		for (int i = 0; i < CombatConfig.Instance.TrajectoryPoints; i++) {
			arr[i] = Utils.CalculateBezierPoint( (float)i / (float)CombatConfig.Instance.TrajectoryPoints, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);						
		}
		return arr;
	}

	public override void OnStartSimulation() {
		var entity = (WhaleCombatEntity)this.entity;
		entity.GetComponent<Rigidbody2D>().isKinematic = false;

		var tm = entity.GetComponentInChildren<TextMesh>();
		if (tm != null) {
			tm.text = "Move";
		}

		NotifyLog (target);

		endDir = GetOptimalRoute ();
		// The start heading and target direction chosen here decide which branch OnUpdate and
		// GetFutureBox follow for the whole move.
		OnePhaseMovement = Vector2.Angle (entity.Direction, endDir) < entity.AngleThreshold2Phases;

		if (!OnePhaseMovement) {
			var angleDiff = 1f - Mathf.Cos(Vector2.Angle(entity.Direction,endDir) * Mathf.Deg2Rad * 0.5f);

			bezierControlPoints = GetBezierControlPointsTurnBack((entity.Direction.AngleCCW(endDir) > 180f));
			var length1 = Utils.CalculateBezierLength(bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3], 0f, angleDiff, 10);
				
			bezierControlPoints2 = GetBezierControlPointsTurnBack2();
			var length2 = Utils.CalculateBezierLength(bezierControlPoints2[0], bezierControlPoints2[1], bezierControlPoints2[2], bezierControlPoints2[3], 0f, 1f, 10);
			
			var totalLength = length1 + length2;
			var percent = length1/totalLength;
			// Worked example: angleDiff 0.5, length1 1 and length2 3 give percent 0.25 and
			// timeMultFirstPhase 2. Eased time 0–0.25 then covers first-curve parameters 0–0.5,
			// and firstPhaseEnd in OnUpdate comes to 0.25 when StartTurnDirection equals this
			// heading.
			timeMultFirstPhase = angleDiff / percent;
		}


		var line = entity.GetComponentInChildren<LineRenderer>();
		if (line != null) {
			line.SetVertexCount (CombatConfig.Instance.TrajectoryPoints);
			var linePositions = CalcLinePositions ();
			for (int i = 0; i < CombatConfig.Instance.TrajectoryPoints; i++) {
				line.SetPosition (i, linePositions [i]);
			}			
		}		

		entity.TriggerAnimation (startTurnAnimHash);
	}

	public override void OnUpdate( float time ) {		
		// A target within 0.01 of the turn's start position means no move, so the entity is left
		// untouched.
		if (Vector2.Distance(entity.StartTurnPosition, target) < 0.01f) {
			return;
		}

		Vector3 finalPos;var finalAngle = 0f;
		var turnAngle = 0f;
		var ease = 0f;
		var WhaleEnt = (WhaleCombatEntity)entity;
		switch(WhaleEnt.ease) {
		case 0:
			ease = CombatConfig.Instance.AccelOnStart.Evaluate(time);
			break;
		case 1:
			ease = CombatConfig.Instance.AccelOnMid.Evaluate(time);
			break;
		case 2:
			ease = CombatConfig.Instance.AccelOnEnd.Evaluate(time);
			break;
		}
		if (OnePhaseMovement) {
			finalPos = Utils.CalculateBezierPoint(ease, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);						
			finalAngle = Utils.CalculateBezierZAngle(ease, bezierControlPoints[0],bezierControlPoints[1],bezierControlPoints[2],bezierControlPoints[3]);
			turnAngle = Utils.CalculateBezierZAngle(Mathf.Min ( ease + OnePhaseTurnLookAhead, 1f), bezierControlPoints [0], bezierControlPoints [1], bezierControlPoints [2], bezierControlPoints [3]);
		}
		else {
			// first calc angle
			var angleDiff = 1f - Mathf.Cos(Vector2.Angle(entity.StartTurnDirection,endDir) * Mathf.Deg2Rad * 0.5f);

			var initEase = ease * timeMultFirstPhase;
			var firstPhaseEnd = angleDiff / timeMultFirstPhase;
			var endEase = (ease-firstPhaseEnd) / (1f - firstPhaseEnd);

			if (ease > firstPhaseEnd) {
				finalPos = Utils.CalculateBezierPoint(endEase, bezierControlPoints2[0], bezierControlPoints2[1], bezierControlPoints2[2], bezierControlPoints2[3]);						
				finalAngle = Utils.CalculateBezierZAngle(endEase, bezierControlPoints2[0],bezierControlPoints2[1],bezierControlPoints2[2],bezierControlPoints2[3]);
				turnAngle = Utils.CalculateBezierZAngle(Mathf.Min(endEase + 0.15f, 1f), bezierControlPoints2 [0], bezierControlPoints2 [1], bezierControlPoints2 [2], bezierControlPoints2 [3]);
			} else {
				finalPos = Utils.CalculateBezierPoint(initEase, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);						
				finalAngle = Utils.CalculateBezierZAngle(initEase, bezierControlPoints[0],bezierControlPoints[1],bezierControlPoints[2],bezierControlPoints[3]);


				// blend turnAngle
				var turnAngle1 = Utils.CalculateBezierZAngle(Mathf.Min(endEase + TwoPhasesTurnLookAhead, 1f), bezierControlPoints2 [0], bezierControlPoints2 [1], bezierControlPoints2 [2], bezierControlPoints2 [3]);
				var turnZ1 = Vector2.right.Rotate(turnAngle1);

				var turnAngle2 = Utils.CalculateBezierZAngle(Mathf.Min(initEase + TwoPhasesTurnLookAhead, 1f), bezierControlPoints [0], bezierControlPoints [1], bezierControlPoints [2], bezierControlPoints [3]);
				var turnZ2 = Vector2.right.Rotate(turnAngle2);

				// The blend weight rises from 0 to 1 as initEase goes from firstPhaseEnd −
				// look-ahead to firstPhaseEnd, easing the aim from the first curve's look-ahead
				// toward the second's.
				var nextEase = Mathf.Clamp01((initEase - firstPhaseEnd + TwoPhasesTurnLookAhead) / TwoPhasesTurnLookAhead);
				var lerpDir = Utils.SlerpDirections(turnZ2, turnZ1, nextEase);
				turnAngle = Vector2.right.AngleCCW(lerpDir);
			}			
		}
		entity.transform.position = finalPos;		
		entity.transform.eulerAngles = new Vector3(0f,0f,finalAngle);

		var turnDir = Vector2.right.Rotate(turnAngle );
		// The signed angle from the heading to the look-ahead direction is wrapped into (−180,
		// 180], negated and normalised by TurnMaxAngle: 17.5° counter-clockwise gives −0.5, then
		// it is scaled by TurnEaseIn at the current ease.
		var finalTurnAngle = entity.Direction.AngleCCW( turnDir );
		if (finalTurnAngle > 180f) {
			finalTurnAngle -= 360f;
		}
		var wCombatEntity = (WhaleCombatEntity)entity;
		var finalTurnFactor = Mathf.Clamp(-finalTurnAngle / TurnMaxAngle, -1f, 1f);
		wCombatEntity.SetTurnFactor( finalTurnFactor * wCombatEntity.TurnEaseIn.Evaluate( ease ) );
	}

	public override void OnPostUpdate( float time ) {
		
	}

	/// <summary>
	/// Restores the kinematic body set loose in OnStartSimulation and counts one more immersed turn
	/// when the whale is immersed.
	/// </summary>
	public override void OnEndSimulation () {
		entity.GetComponent<Rigidbody2D>().isKinematic = true;

		var weent = (WhaleCombatEntity)entity;
		if (weent.Immersed) {
			weent.TurnsImmersed++;
		}

		entity.TriggerAnimation (endTurnHash);
	}


}
