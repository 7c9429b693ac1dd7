/*
 * Plans and plays a whaleboat quick turn as two cubic Bezier halves joined end to start. The
 * target is fixed at QuickturnTargetOffset ahead of the bow, so SetTarget ignores the chosen
 * point, builds both halves and samples a preview line. Normalised time 0 to 0.5 runs the first
 * half and 0.5 to 1 the second, each stretched to 0 to 1, and OnUpdate and GetFutureBox place and
 * turn the boat the same way. Any hit reported to the command cancels it.
 */
using System;
using UnityEngine;

[Serializable]
public class QuickturnCombatCommand : CombatCommand
{
    private Vector2[] bezierControlPointsHalf1, bezierControlPointsHalf2;
    private Vector3[] linePositions;
    
    public QuickturnCombatCommand(CombatEntity en)
    {
        entity = en;
        bezierControlPointsHalf1 = null;
        bezierControlPointsHalf2 = null;
    }

    public override CombatManager.Command GetCommand()
    {
        return CombatManager.Command.QuickTurn;
    }

    public override string GetCommandName()
    {
        return "Quick Turn";
    }

    public override bool IsValid()
    {
        // Valid once SetTarget has built the control points; both halves are set together.
        return bezierControlPointsHalf1 != null;
    }

    public override bool CanChangeTarget()
    {
        return true;
    }

    public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos)
    {
        return false;
    }

    public override Vector3 GetTarget()
    {
        // Recomputed from the current position and heading on every call, so once the boat moves
        // the result changes.
        return entity.transform.position + (Vector3)entity.Direction * Singleton<CombatConfig>.Instance.QuickturnTargetOffset;
    }

    private void GetBezierControlPoints(out Vector2[] cpHalf1, out Vector2[] cpHalf2)
    {
        // QuickturnCurveAngle turns the heading into the sideways offset used for the first half's
        // last two points.
        Vector2 offsetDir = entity.Direction.Rotate(Singleton<CombatConfig>.Instance.QuickturnCurveAngle);

        cpHalf1 = new Vector2[4];
        cpHalf1[0] = entity.transform.position;
        cpHalf1[1] = GetTarget();
        // Example with offset 2, start (0,0), heading (1,0) and an offset direction of (0,1): the
        // first half is (0,0), (2,0), (0,2), (2,2).
        cpHalf1[2] = cpHalf1[0] + offsetDir * Singleton<CombatConfig>.Instance.QuickturnTargetOffset;
        cpHalf1[3] = cpHalf1[1] + offsetDir * Singleton<CombatConfig>.Instance.QuickturnTargetOffset;

        cpHalf2 = new Vector2[4];
        // The second half starts where the first ends and bends back to the target. In the example
        // it is (2,2), (4,2), (4,0), (2,0), ending 2 units ahead of the start.
        cpHalf2[0] = cpHalf1[3];
        cpHalf2[1] = cpHalf2[0] + entity.Direction * Singleton<CombatConfig>.Instance.QuickturnTargetOffset;
        cpHalf2[2] = cpHalf1[1] + entity.Direction * Singleton<CombatConfig>.Instance.QuickturnTargetOffset;
        cpHalf2[3] = cpHalf1[1];
    }

    private Vector3[] CalcLinePositions()
    {
        Vector3[] ret = new Vector3[Singleton<CombatConfig>.Instance.TrajectoryPoints];
        for (int i = 0; i < Singleton<CombatConfig>.Instance.TrajectoryPoints; i++)
        {
            float t = (float)i / (float)Singleton<CombatConfig>.Instance.TrajectoryPoints;
            // Uses the same 0.5 split as OnUpdate. Samples run from i/N for i below N, so the last
            // point falls just before t = 1.
            if (t < 0.5f)
                ret[i] = Utils.CalculateBezierPoint(t * 2, bezierControlPointsHalf1[0], bezierControlPointsHalf1[1], bezierControlPointsHalf1[2], bezierControlPointsHalf1[3]);
            else
                ret[i] = Utils.CalculateBezierPoint((t * 2) - 1, bezierControlPointsHalf2[0], bezierControlPointsHalf2[1], bezierControlPointsHalf2[2], bezierControlPointsHalf2[3]);
        }
        return ret;
    }

    public override void SetTarget(ref Vector3 pos)
    {
        // The chosen point is replaced by the fixed target ahead.
        pos = GetTarget();
        GetBezierControlPoints(out bezierControlPointsHalf1, out bezierControlPointsHalf2);
        linePositions = CalcLinePositions();
    }

    public override void SetTargetEntity(CombatEntity target, ref Vector3 pos) { }

    public override Vector3 GetFinalDirection()
    {
        // The final heading is the tangent at the end of the second half.
        float zAngle = Utils.CalculateBezierZAngle(1.0f, bezierControlPointsHalf2[0], bezierControlPointsHalf2[1], bezierControlPointsHalf2[2], bezierControlPointsHalf2[3]);
        return Vector2.right.Rotate(zAngle);
    }

    public override Vector3[] GetLinePositions()
    {
        return linePositions;
    }

    public override Vector2[] GetFutureBox(float time)
    {
        Vector3 position;
        float zAngle;
        if (time < 0.5f)
        {
            position = Utils.CalculateBezierPoint(time * 2, bezierControlPointsHalf1[0], bezierControlPointsHalf1[1], bezierControlPointsHalf1[2], bezierControlPointsHalf1[3]);
            zAngle = Utils.CalculateBezierZAngle(time * 2, bezierControlPointsHalf1[0], bezierControlPointsHalf1[1], bezierControlPointsHalf1[2], bezierControlPointsHalf1[3]);
        }
        else
        {
            position = Utils.CalculateBezierPoint(time * 2 - 1, bezierControlPointsHalf2[0], bezierControlPointsHalf2[1], bezierControlPointsHalf2[2], bezierControlPointsHalf2[3]);
            zAngle = Utils.CalculateBezierZAngle(time * 2 - 1, bezierControlPointsHalf2[0], bezierControlPointsHalf2[1], bezierControlPointsHalf2[2], bezierControlPointsHalf2[3]);
        }
        Vector2 direction = Vector2.right.Rotate(zAngle);
        return entity.gameObject.GetTransformedCollider(position, direction);
    }

    public override void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction)
    {
        // Unlike a move, any hit cancels the quick turn, whatever the reaction.
        entity.Manager.CancelCommand(entity);
    }

    public override void OnStartSimulation()
    {
        NotifyLog();
    }

    public override void OnUpdate(float time)
    {
        Vector3 pos;
        float zAngle;
        // At exactly 0.5 the second half is read at its start, which equals the first half's end,
        // so the path does not jump.
        if (time < 0.5f)
        {
            pos = Utils.CalculateBezierPoint(time * 2, bezierControlPointsHalf1[0], bezierControlPointsHalf1[1], bezierControlPointsHalf1[2], bezierControlPointsHalf1[3]);
            zAngle = Utils.CalculateBezierZAngle(time * 2, bezierControlPointsHalf1[0], bezierControlPointsHalf1[1], bezierControlPointsHalf1[2], bezierControlPointsHalf1[3]);
        }
        else
        {
            pos = Utils.CalculateBezierPoint(time * 2 - 1, bezierControlPointsHalf2[0], bezierControlPointsHalf2[1], bezierControlPointsHalf2[2], bezierControlPointsHalf2[3]);
            zAngle = Utils.CalculateBezierZAngle(time * 2 - 1, bezierControlPointsHalf2[0], bezierControlPointsHalf2[1], bezierControlPointsHalf2[2], bezierControlPointsHalf2[3]);
        }
        entity.gameObject.transform.position = pos;
        entity.gameObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, zAngle);
    }

    public override void OnPostUpdate(float time) { }

    public override void OnEndSimulation() { }
}
