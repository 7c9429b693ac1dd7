/*
 * Moves a struck entity along an eased knockback path within the turn. OnAdd records the start,
 * asks the combat manager for the push-away end position and direction, and sets the hit
 * animations. OnUpdate and GetFutureBox then interpolate along the AccelOnStart curve, so the
 * movement and the predictions agree. The effect removes itself at the end of the simulation,
 * except on men overboard: OnUpdate doesn't move them, and OnSwimHitCompleted removes their
 * effect.
 */
using UnityEngine;

public class HitCombatEffect : CombatEffect
{
    public HitCombatEffect(CombatEntity en) : base(en) 
    {
        MinVelHitThreshold = 2.0f;
        MaxVelHitThreshold = 4.0f;
        HitDuration = 0.35f;
    }

    public override CombatManager.Effect GetEffectType() { return CombatManager.Effect.Hit; }
    public override string GetEffectName() { return "Hit"; }

    public override Vector2[] GetFutureBox(float time) 
    {
        // The movement follows the same eased curve as OnUpdate and finishes by EndTime.
        float t = Mathf.Clamp01((time - StartTime) / (EndTime - StartTime));
        float curveT = Singleton<CombatConfig>.Instance.AccelOnStart.Evaluate(t);

        Vector2 pos = Vector2.Lerp(StartPosition, EndPosition, curveT);
        Vector2 dir = Utils.SlerpDirections(StartDirection, EndDirection, curveT);

        return entity.gameObject.GetTransformedCollider(pos, dir);
    }

    /// <summary>
    /// Measures the push from where the entity began the turn to the end of the knockback.
    /// </summary>
    public override float GetDistanceForDamageCalculation()
    {
        return Vector2.Distance(EndPosition, entity.StartTurnPosition);
    }

    /// <summary>
    /// Snaps the entity to its final pose and removes the effect.
    /// </summary>
    public void OnSwimHitCompleted()
    {
        entity.transform.position = EndPosition;
        // AngleCCW from the right axis gives the Z rotation that faces EndDirection.
        float angle = Vector2.right.AngleCCW(EndDirection);
        entity.transform.eulerAngles = new Vector3(0, 0, angle);
        entity.RemoveEffect(GetEffectType());
    }

    public override void OnAdd()
    {
        StartPosition = entity.transform.position;
        StartDirection = entity.Direction;
        StartTime = entity.Manager.CurrentTime;

        float angleFactor = Vector2.Dot(entity.Direction, (EndPosition - (Vector2)entity.transform.position).normalized);
        float dis = Vector2.Distance(StartPosition, EndPosition);

        // The knockback ends at time 1 at the latest; starting at 0.8, it ends at 1.0 and lasts
        // 0.2 instead of 0.35.
        EndTime = Mathf.Min(StartTime + HitDuration, 1f);
        float time = EndTime - StartTime;
        float velocity = (dis / time);
        // Speed is mapped between the two thresholds onto 0..1. With thresholds of 2 and 4, a
        // speed of 3 gives 0.5 and a speed of 5 clamps to 1.
        float velocityT = Mathf.Clamp01((velocity - MinVelHitThreshold) / (MaxVelHitThreshold - MinVelHitThreshold));

        EndPosition = entity.Manager.GetMoveAwayPosition(entity, MoveAwayDir, MaxAngleMove, MaxAngleYaw, ref EndDirection,
            MinDistance, MaxDistanceMultiplier);

        // Only whaleboats get the force and direction parameters, and whales get no hit trigger at
        // all.
        if (entity.GetEntityType() == CombatManager.Entity.WhaleBoat)
        {
            entity.SetAnimationParameter(HitForceHash, velocityT);
            entity.SetAnimationParameter(HitDirHash, angleFactor);
        }

        if (entity.GetEntityType() != CombatManager.Entity.Whale)
            entity.TriggerAnimation(HitHash);

        NotifyLog();
    }

    public override void OnRemove() { }
    public override void OnStartSimulation() { }

    public override void OnUpdate(float time)
    {
        if (entity.GetEntityType() != CombatManager.Entity.ManOverBoard)
        {
            float t = Mathf.Clamp01((time - StartTime) / (EndTime - StartTime));

            float curveT = Singleton<CombatConfig>.Instance.AccelOnStart.Evaluate(t);

            entity.transform.position = Vector3.Lerp(StartPosition, EndPosition, curveT);
            Vector3 dir = Utils.SlerpDirections(StartDirection, EndDirection, curveT);
            float angle = Vector2.right.AngleCCW(dir);
            entity.transform.eulerAngles = new Vector3(0, 0, angle);
        }
    }

    public override void OnPostUpdate(float time) { }

    public override void OnEndSimulation() 
    {
        if (entity.GetEntityType() != CombatManager.Entity.ManOverBoard)
            entity.RemoveEffect(GetEffectType());

        if (entity.GetEntityType() == CombatManager.Entity.WhaleBoat)
            entity.TriggerAnimation(endHitHash);
    }

    /// <summary>
    /// OnAdd reads these push-away settings, so they must be set before it runs.
    /// </summary>
    public Vector2 MoveAwayDir;
    public float MaxAngleMove;
    public float MaxAngleYaw;
    public float MinDistance;
    public int MaxDistanceMultiplier;

    public float MinVelHitThreshold;
    public float MaxVelHitThreshold;

    public float HitDuration;

    private int HitHash = Animator.StringToHash("Hit");
    private int HitDirHash = Animator.StringToHash("HitDir");
    private int HitForceHash = Animator.StringToHash("HitForce");

    private int endHitHash = Animator.StringToHash("EndHit");

    protected Vector2 StartPosition;
    protected Vector2 StartDirection;

    protected Vector2 EndPosition;
    protected Vector2 EndDirection;

    protected float StartTime;
    protected float EndTime;
}
