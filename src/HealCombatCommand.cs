/*
 * Targets one man aboard the acting whaleboat. The command is valid only while such a man is
 * chosen, since SetTarget on a free point clears the target. Starting the simulation only logs the
 * chosen target.
 */
using UnityEngine;

public class HealCombatCommand : CombatCommand
{
    public HealCombatCommand(CombatEntity en) { entity = en; }
    public override CombatManager.Command GetCommand() { return CombatManager.Command.Heal; }
    public override string GetCommandName() { return "Heal"; }

    public override bool IsValid() { return target != null; }

    public override bool CanChangeTarget() { return true; }
    /// <summary>
    /// Rejects anything but a man on board, and any man not aboard this boat. On success the aim
    /// point snaps to the man's position.
    /// </summary>
    public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos)
    {
        if (target.GetEntityType() != CombatManager.Entity.ManOnBoard)
            return false;

        WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
        if (null == whaleboat || !whaleboat.HasManOnBoard(target))
            return false;

        pos = target.transform.position;
        return true;
    }

    public override Vector3 GetTarget() { return target.transform.position; }

    public override void SetTarget(ref Vector3 pos)
    {
        target = null;
    }

    public override void SetTargetEntity(CombatEntity targetEntity, ref Vector3 pos)
    {
        if (CanChangeTargetEntity(targetEntity, ref pos))
        {
            pos = targetEntity.transform.position; ;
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
        return new Vector3[2] { entity.transform.position, target.transform.position };
    }

    public override Vector2[] GetFutureBox(float time) { return entity.GetStartingBox(); }

    public override void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction)
    {
        // Unlike the harpoon throw, a push-away collision cancels healing at any point in the
        // turn.
        if (Reaction == CollisionRule.MovementReactions.MoveAway)
            entity.Manager.CancelCommand(entity);
    }

    public override void OnStartSimulation() 
    {
        NotifyLog(target);
    }
    public override void OnUpdate(float time) { }
    public override void OnPostUpdate(float time) { }
    public override void OnEndSimulation() { }

    protected CombatEntity target;
}
