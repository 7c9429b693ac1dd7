/*
 * Whale combat entity holding the immersion, blow, aggression and attack-target state that
 * WhaleCombatAIController reads through CanAttack, HasToEmerge and IsExhausted. Animation
 * callbacks flip Immersed and set HasToBlow, and a harpoon hit makes the whale aggressive and
 * notifies the controller. A Slowdown effect, scaled by SlowdownTiedFactor, drives exhaustion and
 * the distance multiplier. The collider offset is restored at simulation start and moved to follow
 * the body while immersed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WhaleCombatEntity : CombatEntity
{
    public bool Immersed;
    public bool HasToBlow;
    /// <summary>
    /// Zeroed on both immersion and emergence; a nonzero value at emergence sets HasToBlow.
    /// </summary>
    public int TurnsImmersed;

    public bool Aggressive;
    public CombatEntity AttackTarget;
    public AttackRecord LastAttack;
    public float SlowdownTiedFactor;

    public AnimationCurve TurnEaseIn;
    public int ease;

    public float AngleThreshold2Phases;
    public float MaxTurningAngle;
    public List<string> HittableStates;

    /// <summary>
    /// Animator hashes of HittableStates, built once in Awake and compared with layer 1's current
    /// state on a harpoon hit.
    /// </summary>
    private int[] HittableStatesHash;

    public EnemiesDB.EnemyCategory WhaleType;
    public EnemiesDB.EnemyAge WhaleAge;

    public CombatEntity LastShotMan;

    private readonly int LHitHash = Animator.StringToHash("Hit_Left");
    private readonly int RHitHash = Animator.StringToHash("Hit_Right");

    private WhaleCombatAIController aiController;

    /// <summary>
    /// Collider offset captured in Awake and restored at each simulation start.
    /// </summary>
    private Vector2 StartingCenterBox;

    /// <summary>
    /// Cleared by Init and set by OnAnimReady only while the manager is not running; IsReady
    /// reports it.
    /// </summary>
    private bool AnimReady = false;

    protected override void Awake()
	{
        base.Awake();

        aiController = GetComponent<WhaleCombatAIController>();

        HasToBlow = false;
        TurnsImmersed = 0;

        List<int> hashableHittableStates = new List<int>();
        foreach (string s in HittableStates)
        {
            hashableHittableStates.Add(Animator.StringToHash(s));
        }
        HittableStatesHash = hashableHittableStates.ToArray();

        BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
        StartingCenterBox = boxCollider.offset;
    }

    public override CombatManager.Entity GetEntityType()
    {
        return CombatManager.Entity.Whale;
    }

    public override bool IsAI()
    {
        return true;
    }


    public override List<CombatManager.Command> GetAvailableCommands()
    {
        return aiController.AvailableCommands;
    }

    public override void OnStartSimulation()
    {
        BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
        boxCollider.offset = StartingCenterBox;

        base.OnStartSimulation();
    }

    public override void Init()
    {
        base.Init();

        // update hitbox
        if (this.Immersed)
        {
            // While immersed, the hitbox follows EntityObject projected to z = 0, converted into
            // this transform's local space and added to the original offset.
            Vector3 position = Camera.main.WorldPointToZ0(this.EntityObject.transform.position);
            Vector3 positionLocalEntity = this.transform.InverseTransformPoint(position);

            BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
            // then also add/compute offset. Offset is in local co-ords
            boxCollider.offset = (Vector2)positionLocalEntity + StartingCenterBox;
        }

        AnimReady = false;
    }

    public void OnAnimReady()
	{
        if (!Manager.Running)
        {
            AnimReady = true;
        }
	}

    public override bool IsReady()
	{
        return AnimReady;
	}

    public override void OnHitByHarpoon(CombatEntity harpooner, Vector2 HarpoonDir)
    {
        if (!Aggressive)
        {
            CombatLog.Instance.AddCustom(this, "[AI|Hit] turns aggressive");
        }

        Aggressive = true;
        LastShotMan = harpooner;

        aiController.OnHitByHarpoon();

        // A hit animation plays only if animator layer 1 is in a hittable state. A positive dot of
        // the harpoon direction with the facing's perpendicular picks the right-side trigger, and
        // zero or negative picks the left.
        int currAnimHash = animator.GetCurrentAnimatorStateInfo(1).fullPathHash;
        foreach (int state in HittableStatesHash)
        {
            if (state == currAnimHash)
            {
                if (Vector2.Dot(Direction.Perp(), HarpoonDir) > 0)
                {
                    animator.SetTrigger(RHitHash);
                }
                else
                {
                    animator.SetTrigger(LHitHash);
                }
            }
        }
    }



    /// <summary>
    /// Scales the turn parameter by MaxTurningAngle and negates it. For example, a parameter of 0.5
    /// with a maximum of 60 gives -30°.
    /// </summary>
    public float GetTurningAngle()
    {
        float turning = GetAnimationParameter(TurnHash);
        return -(turning * MaxTurningAngle);
    }

    public override Vector2 FaceDirection
    {
        get
        {
            float angle = GetTurningAngle();
            return Direction.Rotate(angle);
        }
    }

    public void AddLastAttack()
    {
        LastAttack.Position = this.transform.position;
        LastAttack.Direction = Direction;
        LastAttack.Target = AttackTarget;
        LastAttack.Turn = Manager.CurrentTurn;
    }

    public void OnAnimImmersed()
    {
        Immersed = true;
        TurnsImmersed = 0;
        HasToBlow = false;
    }

    /// <summary>
    /// A blow is owed only if the whale spent at least one counted turn immersed.
    /// </summary>
    public void OnAnimEmerged()
    {
        Immersed = false;
        if (TurnsImmersed != 0)
        {
            HasToBlow = true;
        }

        TurnsImmersed = 0;
    }

    protected override void UpdateTooltip()
    {
        if (tooltip != null)
        {
            string tooltipString = "Whale HP " + Health + "/" + HealthMax + "\n";
            if (HasEffect(CombatManager.Effect.Slowdown))
            {
                SlowdownCombatEffect effectSlowdown = (SlowdownCombatEffect)GetEffect(CombatManager.Effect.Slowdown);

                tooltipString = tooltipString + "Tied";

                if (IsExhausted())
                {
                    tooltipString = tooltipString + " / Exhausted" + "\n";
                }
                else
                {
                    tooltipString = tooltipString + " / Slowed down " + (int)(effectSlowdown.GetSpeedModifier(SlowdownTiedFactor) * 100) + "%" + "\n";
                }
            }

            tooltip.TooltipText = tooltipString;
        }
    }

    /// <summary>
    /// While immersed, it reports true with no command or an emerge command. While surfaced, it
    /// reports true for an immerse or any attack command.
    /// </summary>
    public override bool WillBeImmersedAtEndTurn()
    {
        if (Immersed)
        {
            return currentCommand == null || currentCommand.GetCommand() == CombatManager.Command.AI_Emerge;
        }
        else
        {
            bool willBeImmersing = currentCommand != null && currentCommand.GetCommand() == CombatManager.Command.AI_Immerse;
            bool willBeAttacking = currentCommand != null && currentCommand.IsAnAttackCommand();
            return willBeImmersing || willBeAttacking;
        }
    }

    /// <summary>
    /// Exhaustion blocks every attack. A charge needs the whale surfaced with no pending blow.
    /// Other attacks are refused only when the whale is surfaced with a pending blow.
    /// </summary>
    public bool CanAttack(CombatManager.Command attackType)
    {
        if (IsExhausted())
            return false;

        //can't charge if immersed, or while it has to blow
        if (attackType == CombatManager.Command.AI_Charge)
        {
            return !Immersed && !HasToBlow;
        }

        // if it can still attack in the immerged form, attacking is always an option
        return Immersed || !Immersed && !HasToBlow;
    }

    /// <summary>
    /// Forced after more than 2 turns immersed, or when exhausted after at least one turn immersed.
    /// </summary>
    public bool HasToEmerge()
    {
        return TurnsImmersed > 2 || ((IsExhausted() && TurnsImmersed != 0));
    }

    /// <summary>
    /// Exhausted only when the slowdown's speed modifier exceeds 1.
    /// </summary>
    public bool IsExhausted()
    {
        if (HasEffect(CombatManager.Effect.Slowdown))
        {
            SlowdownCombatEffect effectSlowdown = (SlowdownCombatEffect)GetEffect(CombatManager.Effect.Slowdown);
            if (effectSlowdown.GetSpeedModifier(SlowdownTiedFactor) > 1)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns 1 minus the speed modifier, floored at 0. For example, 0.4 gives 0.6, and any
    /// modifier of 1 or more gives 0.
    /// </summary>
    public float GetDistanceMultiplier()
    {
        if (HasEffect(CombatManager.Effect.Slowdown))
        {
            SlowdownCombatEffect effectSlowdown = (SlowdownCombatEffect)GetEffect(CombatManager.Effect.Slowdown);
            return Mathf.Max(0, 1 - effectSlowdown.GetSpeedModifier(SlowdownTiedFactor));
        }

        return 1f;
    }

    /// <summary>
    /// Adds a separate double-damage hit on top of whatever the base critical handling does.
    /// </summary>
    public override void DealCriticalDamage(CombatEntity dealer, float damage, CombatManager.CriticalEffect criticalEffect)
    {
        base.DealCriticalDamage(dealer, damage, criticalEffect);

        DealDamage(dealer, damage * 2f);
    }

    /// <summary>
    /// Cancels the pending command before the death effect is applied.
    /// </summary>
    public override void OnDie()
    {
        Manager.CancelCommand(this);
        AddEffectInstantly(CombatManager.Effect.Death);
    }
}
