/*
 * Models a crew member in the water, made from a seated crew member by copying that member's
 * position, heading, stats, health and subtype. It offers swimming, boarding, righting and, when
 * enabled, an amphibious attack. The whaleboat it is boarding or righting cannot hit it. Each
 * simulation start clears leftover hit state, and critical hits add double damage and a push away.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ManOverBoardCombatEntity : CombatEntity
{
    public int Hunting, Sailing, Science, Crafting;
    public bool HasAmphibiousAttack;

    private static int InitOverboard = Animator.StringToHash("Init_Overboard");

    protected override void Awake()
    {
        base.Awake();
    }

    public override int GetEntitySubType()
    {
        return (int)SubType;
    }

    public override CombatManager.Entity GetEntityType()
    {
        return CombatManager.Entity.ManOverBoard;
    }

    public override int GetLevel()
    {
        // Same level rule as the seated crew member: an IDDB of -1 sums the stats, otherwise the
        // highest stat is used.
        if (IDDB == -1)
            return Hunting + Sailing + Science + Crafting;
        return Mathf.Max(Hunting, Sailing, Science, Crafting);
    }

    public override bool CanBeHit(CombatEntity dealer, HitType hit)
    {
        // Hits from the whaleboat that is the target of the current GetOnBoard command are
        // ignored, so climbing in does not count as a collision.
        if (CurrentCommand != null && CurrentCommand.GetCommand() == CombatManager.Command.GetOnBoard)
        {
            GetOnBoardCombatCommand command = (GetOnBoardCombatCommand)CurrentCommand;
            if (command.target == dealer)
                return false;
        }

        // The same exemption applies to the whaleboat being righted.
        if (CurrentCommand != null && CurrentCommand.GetCommand() == CombatManager.Command.RightWhaleboat)
        {
            RightWhaleboatCombatCommand command = (RightWhaleboatCombatCommand)CurrentCommand;
            if (command.target == dealer)
                return false;
        }

        return base.CanBeHit(dealer, hit);
    }

    public override void OnStartSimulation()
    {
        // Clears end-turn and hit triggers left from the last turn and removes any lingering Hit
        // effect before the base start runs, so the new turn does not replay the old hit reaction.
        animator.ResetTrigger(CombatCommand.endTurnHash);
        animator.ResetTrigger(HitHash);
        if (HasEffect(CombatManager.Effect.Hit))
            RemoveEffectInstantly(CombatManager.Effect.Hit);

        base.OnStartSimulation();
    }

    public override void OnDie()
    {
        TriggerAnimation(DieHash);
    }

    public override void DealCriticalDamage(CombatEntity dealer, float damage, CombatManager.CriticalEffect criticalEffect)
    {
        base.DealCriticalDamage(dealer, damage, criticalEffect);
        // After the base handling, a normal hit of twice the damage is dealt (5 becomes 10), and a
        // move-away reaction pushes the swimmer from the dealer.
        DealDamage(dealer, damage * 2.0f);
        HandleCollision(CollisionRule.MovementReactions.MoveAway, CollisionRule.SpecialCondition.Standard, dealer);
    }

    public override bool OnCreateFromAnotherEntity(CombatEntity fromEntity)
    {
        ManOnBoardCombatEntity manOnBoard = (ManOnBoardCombatEntity)fromEntity;
        if (manOnBoard == null)
            return false;
        // Keeps the seated man's world position and only his z rotation, so the swimmer starts
        // where he fell, upright in the 2D plane.
        transform.position = fromEntity.transform.position;
        transform.localEulerAngles = new Vector3(0.0f, 0.0f, fromEntity.transform.localEulerAngles.z);
        IDDB = fromEntity.IDDB;
        Hunting = manOnBoard.Hunting;
        Sailing = manOnBoard.Sailing;
        Science = manOnBoard.Science;
        Crafting = manOnBoard.Crafting;
        Health = fromEntity.Health;
        HealthMax = fromEntity.HealthMax;
        SubType = fromEntity.SubType;
        HasAmphibiousAttack = manOnBoard.HasAmphibiousAttack;

        TriggerAnimation(InitOverboard);
        return true;
    }

    public override List<CombatManager.Command> GetAvailableCommands()
    {
        List<CombatManager.Command> ret = new List<CombatManager.Command>();
        ret.Add(CombatManager.Command.Swim);
        ret.Add(CombatManager.Command.GetOnBoard);
        if (HasAmphibiousAttack)
            ret.Add(CombatManager.Command.AmphibiousAttack);
        ret.Add(CombatManager.Command.RightWhaleboat);
        // Sorting by enum value makes the list follow the Command enum's order, not the order the
        // commands were added.
        return ret.OrderBy(c => (int)c).ToList();
    }
}
