/*
 * Plans and resolves a boat's harpoon throw at a whale. Aiming goes through CanChangeTargetEntity
 * or SetTarget, which clamp the aimed point into the throw cone and range. OnStartSimulation
 * starts the harpooner's throw animation and adds a ThrowHarpoon effect to the boat.
 * OnHarpoonThrow rolls the outcome when the harpoon leaves, and OnHarpoonHit later applies it, so
 * the two must run in that order; until the roll, Outcome keeps its default value Hit. The
 * harpooner's Hunting skill is read once, in the constructor, and feeds hit chance, damage and
 * critical chance.
 */
using System.Collections.Generic;
using UnityEngine;

public class HarpoonCombatCommand : CombatCommand
{
    private static int ThrowHash = Animator.StringToHash("Throw");

    public HarpoonCombatCommand(CombatEntity en)
    {
        entity = en;
        // The level is cached here, so later changes to the harpooner's Hunting value don't reach
        // this command. The entity must be a WhaleboatCombatEntity, since GetHarpooner casts it.
        HarpoonerLevel = GetHarpoonerLevel();
    }

    public override CombatManager.Command GetCommand() { return CombatManager.Command.Harpoon; }
    public override string GetCommandName() { return "Throw Harpoon"; }

    public override bool IsValid()
    {
        return target != null;
    }

    public override bool CanChangeTarget() { return true; }
    /// <summary>
    /// Accepts only a whale that a ray from the boat to the clamped aim point passes through. The
    /// clamping works on a copy, so the caller's pos is left unchanged.
    /// </summary>
    public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos)
    {
        if (target.GetEntityType() != CombatManager.Entity.Whale)
            return false;

        BoxCollider2D whaleCollider = target.GetComponent<BoxCollider2D>();
        Vector2 posFixed = pos;
        AdjustTargetInRange(ref posFixed);
        Vector2 origin = entity.transform.position;
        Vector2 dir = posFixed - origin;
        float dis = dir.Unitize();

        // Every hit along the ray is checked, so other entities in front of the whale don't block
        // the line.
        RaycastHit2D[] hits = Physics2D.RaycastAll(origin, dir, dis, Singleton<CombatConfig>.Instance.EntityMask);

        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider == whaleCollider)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Moves pos to the closest point inside the throw cone, then pulls it back within the maximum
    /// distance. Returns true only when neither step changed it.
    /// </summary>
    private bool AdjustTargetInRange(ref Vector2 pos)
    {
        Vector2 posFixed = Utils.GetClosestPointInCone(entity.transform.position, entity.Direction, 
            Singleton<CombatConfig>.Instance.HarpoonBaseMaxAngle, pos);

        posFixed = Utils.ClampPointDistance(entity.transform.position, posFixed, Singleton<CombatConfig>.Instance.HarpoonBaseMaxDistance);

        bool wasInRange = (pos == posFixed);
        pos = posFixed;
        return wasInRange;
    }

    public override Vector3 GetTarget()
    {
        return target.EntityObject.transform.position;
    }

    /// <summary>
    /// Writes the clamped point back to the caller and clears the target, which leaves IsValid
    /// false until a whale is picked.
    /// </summary>
    public override void SetTarget(ref Vector3 pos) 
    {
        Vector2 posFixed = pos;
        AdjustTargetInRange(ref posFixed);
        pos = posFixed;
        target = null;
    }

    public override void SetTargetEntity(CombatEntity targetEntity, ref Vector3 pos)
    {
        if (CanChangeTargetEntity(targetEntity, ref pos))
        {
            pos = targetEntity.EntityObject.transform.position;
            target = targetEntity;
        }
        else
        {
            SetTarget(ref pos);
        }
    }

    public override Vector3 GetFinalDirection() { return Vector3.right; }

    public override Vector3[] GetLinePositions()
    {
        if (target == null)
            return null;
        return new Vector3[2] { entity.transform.position, target.EntityObject.transform.position };
    }

    public override Vector2[] GetFutureBox(float time) { return entity.GetStartingBox(); }

    public override void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction)
    {
        // A push-away collision cancels the throw only before the harpoon has left. Once
        // OnHarpoonThrow sets Thrown, collisions no longer affect the command.
        if (Reaction == CollisionRule.MovementReactions.MoveAway && !Thrown)
            entity.Manager.CancelCommand(entity);
    }

    public void OnHarpoonThrow()
    {
        CalculateHit();
        Thrown = true;
    }

    public virtual void OnHarpoonHit()
    {
        switch (Outcome) {
            case HarpoonOutcome.Hit:
                HandleHit(target, GetDamage());
                target.OnHitByHarpoon(GetHarpooner(), (target.transform.position - entity.transform.position).normalized);
                break;
            case HarpoonOutcome.Miss:
                HandleMiss();
                break;
            case HarpoonOutcome.HitOther:
                HandleHitOther();
                break;
        }
    }

    protected virtual float GetBaseDamage()
    {
        return Singleton<CombatConfig>.Instance.HarpoonBaseDamage;
    }

    protected virtual float GetDamage()
    {
        // For example, a base damage of 10 with Hunting 2 deals 12.
        return GetBaseDamage() + HarpoonerLevel;
    }

    protected virtual CombatEntity GetHarpooner()
    {
        WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
        ManOnBoardCombatEntity harpooner = whaleboat.GetManAtPosition(ManOnBoardCombatEntity.CrewType.Harpooner);
        return harpooner;
    }

    protected virtual int GetHarpoonerLevel()
    {
        return ((ManOnBoardCombatEntity)GetHarpooner()).Hunting;
    }

    protected virtual HarpoonOutcome IsTargetHit()
    {
        WhaleCombatEntity whale = (WhaleCombatEntity)target;
        float dis = Vector2.Distance(entity.transform.position, whale.transform.position);
        // The chance falls linearly with distance and reaches zero at a distance of 2 plus the
        // level. With level 2 at distance 2 it is 1 - 2/4 = 0.5, which is logged as 50%.
        float chance = 1.0f - dis / (2f + HarpoonerLevel);

        Singleton<CombatLog>.Instance.AddCustom(entity, "has an hit chance of " + ((int)(chance * 100f)).ToString() + "%");

        if (Random.value < chance)
            return HarpoonOutcome.Hit;

        // Only a throw that misses the whale can stray into a nearby boat or man overboard; if
        // none is struck, the outcome is a plain miss.
        OtherTargetHit = IsHittingAnotherTarget();
        if (OtherTargetHit != null)
            return HarpoonOutcome.HitOther;

        return HarpoonOutcome.Miss;
    }

    protected virtual bool IsCriticalHit()
    {
        // The chance grows linearly with the level; a multiplier of 0.05 at level 2 gives 0.1.
        return Random.value < Singleton<CombatConfig>.Instance.HarpoonCriticalChanceMultiplier * HarpoonerLevel;
    }

    protected CombatEntity IsHittingAnotherTarget()
    {
        // Candidates are looked for within one unit of the whale's center, skipping the whale and
        // the throwing boat.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(target.transform.position, 1f, Singleton<CombatConfig>.Instance.EntityMask);

        List<CombatEntity> possibleTargets = new List<CombatEntity>();

        foreach (Collider2D c in colliders) {
            CombatEntity en = c.GetComponent<CombatEntity>();
            if (en == null || en == target || en == entity)
                continue;
            if (en.GetEntityType() != CombatManager.Entity.WhaleBoat && en.GetEntityType() != CombatManager.Entity.ManOverBoard)
                continue;

            possibleTargets.Add(en);
        }

        // Each candidate adds the same chance, so two candidates at 0.15 each give 0.3. With no
        // candidates the chance is zero and null is returned. The entity struck is picked
        // uniformly from the candidates.
        float chanceToHit = possibleTargets.Count * Singleton<CombatConfig>.Instance.HarpoonChanceToHitCloseEntites;
        float rng = Random.value;

        if (rng < chanceToHit)
        {
            int idx = Random.Range(0, possibleTargets.Count);
            return possibleTargets[idx];
        }

        return null;
    }

    protected virtual void HandleHitOther()
    {
        HandleHit(OtherTargetHit, GetDamage());
    }

    protected virtual void HandleMiss()
    {
        target.MissTarget(entity);
    }

    protected void HandleHit(CombatEntity hitEntity, float damage)
    {
        // A critical hit deals the damage together with a Bleed effect instead of as plain damage.
        if (IsCriticalHit())
            hitEntity.DealCriticalDamage(entity, damage, CombatManager.CriticalEffect.Bleed);
        else
            hitEntity.DealDamage(entity, damage);
    }

    protected void CalculateHit()
    {
        Outcome = IsTargetHit();
    }

    public override void OnStartSimulation() 
    {
        NotifyLog(target);
        WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
        ManOnBoardCombatEntity harpooner = whaleboat.GetManAtPosition(ManOnBoardCombatEntity.CrewType.Harpooner);
        harpooner.TriggerAnimation(ThrowHash);

        // The effect receives the harpooner and the whale, so target must be a whale when the
        // simulation starts.
        ThrowHarpoonCombatEffect effect = (ThrowHarpoonCombatEffect)whaleboat.AddEffect(CombatManager.Effect.ThrowHarpoon);
        effect.Harpooner = harpooner;
        effect.Target = (WhaleCombatEntity)target;
    }

    public override void OnUpdate(float time) {}
    public override void OnPostUpdate(float time) {}
    public override void OnEndSimulation() {}

    public HarpoonOutcome Outcome;
    protected CombatEntity target;
    protected bool Thrown = false;
    protected CombatEntity OtherTargetHit = null;
    private int HarpoonerLevel;
}

public enum HarpoonOutcome
{
    Hit,
    Miss,
    HitOther
}
