/*
 * Plans and plays a whaleboat's move order along a cubic Bezier curve. SetTarget clamps the chosen
 * point to the boat's reach, gets a final heading from how far the target lies off the bow, builds
 * four control points and samples a preview line. These control points must exist before
 * GetFinalDirection, GetFutureBox or OnUpdate is called. During simulation the boat follows the
 * curve by normalised time, while the helmsman and the boat turn by a look-ahead heading, and the
 * rowing animations start and stop with the turn.
 */
using System;
using UnityEngine;

[Serializable]
public class MoveCombatCommand : CombatCommand
{
    /// <summary>
    /// TurnLookAhead is the normalised-time lead for reading the coming heading. TurnMaxAngle is
    /// the heading change, in degrees, that gives a full turn factor of 1.
    /// </summary>
    public float TurnLookAhead;
    public float TurnMaxAngle;

    private Vector2 target;
    private Vector2[] bezierControlPoints;
    private Vector3[] linePositions;

    private static int RowHash = Animator.StringToHash("Row");

    public MoveCombatCommand(CombatEntity en)
    {
        entity = en;
        // Starts as the invalid marker, so IsValid stays false until SetTarget runs.
        target = Utils.CreateInvalidVector2();

        TurnLookAhead = 0.15f;
        TurnMaxAngle = 20.0f;
    }

    public override CombatManager.Command GetCommand()
    {
        return CombatManager.Command.Move;
    }

    public override string GetCommandName()
    {
        return "Move";
    }

    public override bool IsValid()
    {
        return !target.IsInvalid();
    }

    public override bool CanChangeTarget()
    {
        return true;
    }

    public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos)
    {
        return false;
    }

    private Vector2 GetOptimalRoute()
    {
        return target - (Vector2)entity.transform.position;
    }

    private float GetRudderAngle()
    {
        // The heading comes from the z rotation. The angle counter-clockwise from the heading to
        // the line to the target is used as the rudder angle.
        Vector2 direction = UnityEngine.Vector2.right.Rotate(entity.gameObject.transform.eulerAngles.z);
        return direction.AngleCCW(GetOptimalRoute());
    }

    private Vector2 AdjustTargetInRange(Vector2 pos)
    {
        WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
        Vector2 closestPoint;
        // With a helmsman the target may lie anywhere within a cone of WhaleBoatBaseMaxAngle
        // around the heading. Without one it is moved onto the straight line ahead.
        if (whaleboat.HasManAtPosition(ManOnBoardCombatEntity.CrewType.Helmsman))
        {
            closestPoint = Utils.GetClosestPointInCone((Vector2)entity.transform.position, entity.Direction, Singleton<CombatConfig>.Instance.WhaleBoatBaseMaxAngle, pos);
        }
        else
        {
            closestPoint = Utils.GetClosestPointInRay((Vector2)entity.transform.position, entity.Direction, pos);
        }

        Vector2 origin = (Vector2)entity.transform.position;
        // Reach shrinks with the cosine of the off-bow angle: dead ahead the full
        // WhaleBoatBaseMaxDistance is allowed, and at 60 degrees half of it.
        float x = Singleton<CombatConfig>.Instance.WhaleBoatBaseMaxDistance * Mathf.Cos(origin.AngleCCWTo(entity.Direction, closestPoint) * Mathf.Deg2Rad);

        return Utils.ClampPointDistance((Vector2)entity.transform.position, closestPoint, x);
    }

    private float GetFinalAngle()
    {
        float angle = Singleton<CombatConfig>.Instance.PxDForFinalAngle;
        // The final angle grows with the sine of the rudder angle. A target dead ahead gives 0 and
        // a straight path; one 90 degrees off gives PxDForFinalAngle times 100.
        return angle * Mathf.Sin(GetRudderAngle() * Mathf.Deg2Rad) * 100;
    }

    private Vector2[] GetBezierControlPoints(float finalAngle)
    {
        // The control points are the start, two inner points and the target. The inner points lie
        // along the start heading and backward along the final heading from the target.
        Vector2[] cp = new Vector2[4];

        Vector2 direction = UnityEngine.Vector2.right.Rotate(entity.gameObject.transform.eulerAngles.z);
        Vector2 reverseDirection = direction.Rotate(finalAngle);

        Ray2D ray1 = new Ray2D(entity.transform.position, direction);
        Ray2D ray2 = new Ray2D(target, reverseDirection);

        cp[0] = ray1.origin;
        cp[3] = ray2.origin;
        float t1, t2;
        // A near-zero final angle gives parallel rays that would not meet. The inner points then
        // sit a third of the straight distance along each ray, which makes an almost straight
        // curve.
        if (Mathf.Abs(finalAngle) < Singleton<CombatConfig>.Instance.EpsilonAngle)
        {
            float d = Vector2.Distance(ray1.origin, ray2.origin);
            cp[1] = ray1.GetPoint(d * 0.3333f);
            cp[2] = ray2.GetPoint(-d * 0.3333f);
        }
        else if (ray1.Intersect(ray2, out t1, out t2))
        {
            // When the rays meet, both inner offsets use CurvatureFactor times t1, the distance to
            // the meeting point along the start ray. The second offset is negated so its point
            // lies behind the target.
            cp[1] = ray1.GetPoint(t1 * Singleton<CombatConfig>.Instance.CurvatureFactor);
            cp[2] = ray2.GetPoint(-t1 * Singleton<CombatConfig>.Instance.CurvatureFactor);
        }
        else
        {
            // If the rays do not meet, the same one-third split is used.
            float d = Vector2.Distance(ray1.origin, ray2.origin);
            cp[1] = ray1.GetPoint(d * 0.3333f);
            cp[2] = ray2.GetPoint(-d * 0.3333f);
        }

        return cp;
    }

    private Vector3[] CalcLinePositions()
    {
        Vector3[] ret = new Vector3[Singleton<CombatConfig>.Instance.TrajectoryPoints];
        for (int i = 0; i < Singleton<CombatConfig>.Instance.TrajectoryPoints; i++)
        {
            // Samples at i/N for i from 0 to N-1, so the preview stops short of t = 1. With N = 20
            // it covers t = 0, 0.05, up to 0.95.
            ret[i] = Utils.CalculateBezierPoint((float)i / (float)Singleton<CombatConfig>.Instance.TrajectoryPoints, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);
        }
        return ret;
    }

    public override Vector3 GetTarget()
    {
        return target;
    }

    public override void SetTarget(ref Vector3 pos)
    {
        // Order matters. The target is clamped first, the caller's pos is overwritten with the
        // clamped point, and only then are the control points and preview built from it.
        target = AdjustTargetInRange(pos);
        pos = target;
        bezierControlPoints = GetBezierControlPoints(GetFinalAngle());
        linePositions = CalcLinePositions();
    }

    public override void SetTargetEntity(CombatEntity target, ref Vector3 pos) { }

    public override Vector3 GetFinalDirection()
    {
        // The final heading is the curve's tangent angle at t = 1.
        float zAngle = Utils.CalculateBezierZAngle(1.0f, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);
        return Vector2.right.Rotate(zAngle);
    }

    public override Vector3[] GetLinePositions()
    {
        return linePositions;
    }

    public override Vector2[] GetFutureBox(float time)
    {
        Vector2 position = Utils.CalculateBezierPoint(time, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);
        float zAngle = Utils.CalculateBezierZAngle(time, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);
        Vector2 direction = Vector2.right.Rotate(zAngle);
        return entity.gameObject.GetTransformedCollider(position, direction);
    }

    public override void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction)
    {
        // Any reaction other than Continue cancels the move through the manager.
        if (Reaction != CollisionRule.MovementReactions.Continue)
        {
            entity.Manager.CancelCommand(entity);
        }
    }

    public override void OnStartSimulation()
    {
        NotifyLog(target);

        WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
        ManOnBoardCombatEntity oarsman = whaleboat.GetManAtPosition(ManOnBoardCombatEntity.CrewType.Oarsman);
        // While moving, the rowing animation plays on the oarsman and on the boat's oars.
        oarsman.TriggerAnimation(RowHash);
        whaleboat.TriggerOarsAnimation(RowHash);
    }

    public override void OnUpdate(float time)
    {
        Vector3 pos = Utils.CalculateBezierPoint(time, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);
        float zAngle = Utils.CalculateBezierZAngle(time, bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);

        entity.gameObject.transform.position = pos;
        entity.gameObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, zAngle);

        // Looks TurnLookAhead ahead along the curve, capped at t = 1, to find the coming heading.
        float zAngle2 = Utils.CalculateBezierZAngle(Mathf.Min(time + TurnLookAhead, 1.0f), bezierControlPoints[0], bezierControlPoints[1], bezierControlPoints[2], bezierControlPoints[3]);
        float z = entity.Direction.AngleCCW(Vector2.right.Rotate(zAngle2));
        // Values above 180 become negative, so 350 becomes -10 and turns in each direction carry
        // opposite signs.
        if (z > 180)
            z = z - 360;

        WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
        ManOnBoardCombatEntity helmsman = whaleboat.GetManAtPosition(ManOnBoardCombatEntity.CrewType.Helmsman);
        // The signed heading change is divided by TurnMaxAngle and clamped to [-1, 1]. With 20
        // degrees, 10 gives 0.5 and 30 gives 1. The helmsman is optional, but the boat always gets
        // the factor.
        float turnFactor = Mathf.Clamp(z / (float)TurnMaxAngle, -1.0f, 1.0f);
        if (helmsman != null)
            helmsman.SetTurnFactor(turnFactor);
        whaleboat.SetTurnFactor(turnFactor);
    }

    public override void OnPostUpdate(float time) { }

    public override void OnEndSimulation()
    {
        WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
        ManOnBoardCombatEntity oarsman = whaleboat.GetManAtPosition(ManOnBoardCombatEntity.CrewType.Oarsman);
        // End-turn triggers stop the rowing on the oarsman and the oars.
        oarsman.TriggerAnimation(CombatCommand.endTurnHash);
        whaleboat.TriggerOarsAnimation(CombatCommand.endTurnHash);
    }
}
