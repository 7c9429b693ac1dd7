/*
 * Slides an entity from where it stood when the effect was added to a move-away spot the combat
 * manager picks along Direction, over the rest of the turn. OnAdd fixes the start point, end point
 * and start time. OnUpdate and GetFutureBox blend between the two points, and the effect removes
 * itself when the simulation ends.
 */
using UnityEngine;

public class OverboardCombatEffect : CombatEffect
{
    public Vector2 Direction;

    protected Vector3 StartPosition;
    protected Vector3 EndPosition;
    protected float StartTime;

    public OverboardCombatEffect(CombatEntity en) : base(en) { }

    public override CombatManager.Effect GetEffectType()
    {
        return CombatManager.Effect.Overboard;
    }

    public override string GetEffectName()
    {
        return "Overboard";
    }

    public override Vector2[] GetFutureBox(float time)
    {
        // Rescales turn time so that StartTime becomes 0 and 1 stays 1. For an effect added at
        // 0.4, time 0.7 gives 0.5.
        float t = (time - StartTime) / (1.0f - StartTime);
        // Predicts from the position at the hit, matching OnUpdate.
        Vector2 position = Vector3.Lerp(StartPosition, EndPosition, t);
        return entity.gameObject.GetTransformedCollider(position, entity.StartTurnDirection);
    }

    public override float GetDistanceForDamageCalculation()
    {
        // Damage distance is measured from the turn's start position, not from the point of the
        // hit.
        return Vector2.Distance(EndPosition, entity.StartTurnPosition);
    }

    public override void OnAdd()
    {
        StartPosition = entity.transform.position;
        // Direction has to be set before the effect is added, because the end point is computed
        // here from it.
        EndPosition = entity.Manager.GetMoveAwayPosition(entity, Direction, 30.0f, 0.5f, 5);
        StartTime = entity.Manager.CurrentTime;
        if (entity.CurrentCommand != null)
            entity.CurrentCommand.OnHit(entity, CollisionRule.MovementReactions.MoveAway);
        NotifyLog();
    }

    public override void OnRemove() { }

    public override void OnStartSimulation() { }

    public override void OnUpdate(float time)
    {
        float t = (time - StartTime) / (1.0f - StartTime);
        entity.transform.position = Vector3.Lerp(StartPosition, EndPosition, t);
    }

    public override void OnPostUpdate(float time) { }

    public override void OnEndSimulation()
    {
        entity.RemoveEffect(GetEffectType());
    }
}
