/*
 * Models a crew member seated in a whaleboat. It is made from an overboard crew member by copying
 * that member's stats, health and subtype. It is then bound to a seat whose index picks the crew
 * role and the start animation. Its facing follows the boat, and it is knocked into the water only
 * by Overboard or Capsize critical hits.
 */
using System;
using UnityEngine;

public class ManOnBoardCombatEntity : CombatEntity
{
    public enum CrewType { Harpooner, Oarsman, Helmsman }
    public WhaleboatCombatEntity Whaleboat;
    public CrewType position;
    public int Hunting, Sailing, Science, Crafting;
    public bool HasAmphibiousAttack;

    private static int InitHarpooner = Animator.StringToHash("Init_Harpooner");
    private static int InitHelmsman = Animator.StringToHash("Init_Helmsman");
    private static int InitOarsman = Animator.StringToHash("Init_Oarsman");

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
        return CombatManager.Entity.ManOnBoard;
    }

    public override Vector2 Direction
    {
        // The oarsman faces the stern, so his direction is the boat's direction reversed; the
        // other roles share the boat's heading.
        get { return position == CrewType.Oarsman ? -Whaleboat.Direction : Whaleboat.Direction; }
    }


    public override int GetLevel()
    {
        // An IDDB of -1 sums the four stats; any other IDDB takes the highest one. With stats 2,
        // 3, 1 and 4 the level is 10 or 4.
        if (IDDB == -1)
            return Hunting + Sailing + Science + Crafting;
        return Mathf.Max(Hunting, Sailing, Science, Crafting);
    }

    public void OnWhaleboatHit(CombatEntity collided, CollisionRule.MovementReactions Reaction)
    {
        // The hit reaction only plays while the man is still parented. Zeroing the local rotation
        // keeps him lined up with the boat after the hit animation.
        if (transform.parent != null)
        {
            TriggerAnimation(HitHash);
            transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }

    void FallOffWhaleboat()
    {
        AddEffectInstantly(CombatManager.Effect.FallOffWhaleboat);
        // The cast relies on AddEffectInstantly returning the HitCombatEffect for the Hit effect,
        // so that its push settings can be set below.
        HitCombatEffect effect = (HitCombatEffect)AddEffectInstantly(CombatManager.Effect.Hit);
        // He is thrown sideways from the boat, to the left or right with even odds, within 45
        // degrees of that side direction.
        Vector2 dir = (UnityEngine.Random.value < 0.5f) ? Whaleboat.Direction.Perp() : -Whaleboat.Direction.Perp();
        effect.MoveAwayDir = dir;
        effect.MaxAngleMove = 45.0f;
        effect.MaxAngleYaw = 60.0f;
        effect.MinDistance = 0.6f;
        effect.MaxDistanceMultiplier = 10;
    }

    public override void DealCriticalDamage(CombatEntity dealer, float damage, CombatManager.CriticalEffect criticalEffect)
    {
        // Only Overboard and Capsize do anything here; other critical effects leave the man
        // aboard, and this override applies no damage.
        switch (criticalEffect)
        {
            case CombatManager.CriticalEffect.Overboard:
            case CombatManager.CriticalEffect.Capsize:
                FallOffWhaleboat();
                break;
        }
    }

    public override bool OnCreateFromAnotherEntity(CombatEntity fromEntity)
    {
        ManOverBoardCombatEntity manOverBoard = (ManOverBoardCombatEntity)fromEntity;
        // A null source returns false, so no fields are copied.
        if (manOverBoard == null)
            return false;
        IDDB = fromEntity.IDDB;
        Hunting = manOverBoard.Hunting;
        Sailing = manOverBoard.Sailing;
        Science = manOverBoard.Science;
        Crafting = manOverBoard.Crafting;
        Health = fromEntity.Health;
        HealthMax = fromEntity.HealthMax;
        SubType = fromEntity.SubType;
        HasAmphibiousAttack = manOverBoard.HasAmphibiousAttack;

        return true;
    }

    public override bool OnAttachToEntity(CombatEntity parentEntity, int pos)
    {
        Whaleboat = (WhaleboatCombatEntity)parentEntity;
        // The seat index is cast to CrewType: 0 is Harpooner, 1 Oarsman and 2 Helmsman. Any other
        // index plays no start animation but still counts as attached.
        position = (CrewType)pos;

        switch (position)
        {
            case CrewType.Harpooner:
                TriggerAnimation(InitHarpooner);
                break;
            case CrewType.Oarsman:
                TriggerAnimation(InitOarsman);
                break;
            case CrewType.Helmsman:
                TriggerAnimation(InitHelmsman);
                break;
        }
        return true;
    }
}
