/*
 * Rope variant of the harpoon throw. Once the boat carries a Tied effect, it can no longer change
 * target. A hit that leaves the whale alive ties the boat to it and slows the whale down.
 */
using UnityEngine;

public class HarpoonRopeCombatCommand : HarpoonCombatCommand
{
    public HarpoonRopeCombatCommand(CombatEntity en) : base(en) { }
    public override CombatManager.Command GetCommand() { return CombatManager.Command.HarpoonWithRope; }

    public override bool CanChangeTarget() { return !entity.HasEffect(CombatManager.Effect.Tied); }
    public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) 
    {
        if (entity.HasEffect(CombatManager.Effect.Tied))
            return false;

        return base.CanChangeTargetEntity(target, ref pos);
    }

    public override void OnUpdate(float time)
    {
    }

    /// <summary>
    /// The boat gets a Tied effect naming the whale, and the whale's Slowdown effect records this
    /// boat.
    /// </summary>
    void TieTarget()
    {
        TiedCombatEffect effect = (TiedCombatEffect)entity.AddEffect(CombatManager.Effect.Tied);
        effect.TiedWhale = (WhaleCombatEntity)target;
        SlowdownCombatEffect effect2 = (SlowdownCombatEffect)target.AddEffect(CombatManager.Effect.Slowdown);
        effect2.AddTiedWhaleboat((WhaleboatCombatEntity)entity);
    }

    public override void OnHarpoonHit()
    {
        switch (Outcome)
        {
            case HarpoonOutcome.Hit:
                HandleHit(target, GetDamage());
                // This is checked after the damage is dealt, so a killing blow doesn't tie the
                // boat.
                if (target.IsAlive)
                {
                    TieTarget();
                }
                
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

    public override void OnEndSimulation()
    {
    }
}
