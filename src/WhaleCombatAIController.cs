/*
 * Chooses the whale's command each turn by scoring every available CombatCommand with a scorer for
 * its command type, letting that scorer set the command's target, and keeping the highest score.
 * Think refreshes the attack target, calls CalculateNextCommand, stores the winner on the entity,
 * then clears the harpoon flag. currentMovementPhase carries over between turns: the winning
 * solution's phase becomes the state that the next turn's aggressive move target and attack
 * scorers read. This drives a cycle of align, move to, attack, move away and align again.
 * SetCommands must run before CalculateNextCommand or GetCommand, because both iterate the
 * commands array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WhaleCombatAIController : MonoBehaviour
{
    /// <summary>
    /// Phases of the aggressive attack cycle; each solution reports one, and only the winner's
    /// phase is stored.
    /// </summary>
    public enum AttackMovementPhase
    {
        MoveTo,
        Attack,
        MoveAway,
        Align,
        NoAttackMove
	}

    /// <summary>
    /// Set by SetCommands; CalculateNextCommand and GetCommand iterate it, so it must not be null
    /// when they run.
    /// </summary>
    private CombatCommand[] commands;

    private WhaleCombatEntity entity;

    /// <summary>
    /// Invalid unless DebugChangeTarget set it; CalculateNextCommand resets it, so a debug target
    /// steers only one decision.
    /// </summary>
    private Vector2 debugTarget;
    /// <summary>
    /// Passive wander target kept across calls; CalculateMoveTarget replaces it when it is invalid
    /// or lies within half a move range of the whale.
    /// </summary>
    private Vector2 moveTarget;

    /// <summary>
    /// Starts at NoAttackMove and is overwritten with the winning solution's phase on every
    /// CalculateNextCommand.
    /// </summary>
    private AttackMovementPhase currentMovementPhase;

    /// <summary>
    /// Set by OnHitByHarpoon and cleared at the end of Think, so ChangeAttackTarget sees only hits
    /// since the previous Think.
    /// </summary>
    public bool HasBeenHarpoonedThisTurn;

    public List<CombatManager.Command> AvailableCommands;
    public CombatManager Manager;

    private void Awake()
	{
        entity = GetComponent<WhaleCombatEntity>();
        debugTarget = Utils.CreateInvalidVector2();
        moveTarget = Utils.CreateInvalidVector2();
        currentMovementPhase = AttackMovementPhase.NoAttackMove;
    }

    public void ClearCommands()
    {
        commands = null;
    }

    public void SetCommands(CombatCommand[] Commands)
    {
        commands = Commands;
    }

    public List<CombatManager.Command> GetCommands()
    {
        return AvailableCommands;
    }

    public void OnHitByHarpoon()
    {
        HasBeenHarpoonedThisTurn = true;
    }

    /// <summary>
    /// Scores 1, the highest value any scorer returns, and keeps the current phase so a debug move
    /// does not advance the attack cycle.
    /// </summary>
    private CommandSolution GetDebugMoveSolution(CombatCommand command)
    {
        AIMoveCombatCommand moveCommand = (AIMoveCombatCommand)command;
        Vector3 targetCopy = debugTarget;
        moveCommand.SetTarget(ref targetCopy);

        return new CommandSolution(command, 1f, currentMovementPhase);
    }

    /// <summary>
    /// A charge scores 0.9 only when the whale is aggressive, has a target the command accepts, and
    /// CanAttack allows a charge; otherwise it scores 0.
    /// </summary>
    private CommandSolution GetChargeSolution(CombatCommand command)
    {
        AIChargeCombatCommand chargeCommand = (AIChargeCombatCommand)command;

        float value = 0f;

        // it's doing something away from an attack, update the attack target if there is one
        if (entity.Aggressive && entity.AttackTarget != null)
        {
            Vector3 targetCopy = entity.AttackTarget.transform.position;
            if (chargeCommand.CanChangeTargetEntity(entity.AttackTarget, ref targetCopy))
            {
                Vector3 targetCopy2 = entity.AttackTarget.transform.position;
                chargeCommand.SetTarget(ref targetCopy2);
                value = entity.CanAttack(chargeCommand.GetCommand()) ? 0.9f : 0f;
            }
        }

        return new CommandSolution(command, value, AttackMovementPhase.Attack);
    }

    private CommandSolution GetJumpSolution(CombatCommand command)
    {
        AIJumpCombatCommand jumpCommand = (AIJumpCombatCommand)command;

        float value = 0f;

        // Unlike the charge, a jump is not offered while moving away or straight after an attack
        // phase, so the whale has to come around before striking again.
        if (entity.Aggressive && currentMovementPhase != AttackMovementPhase.MoveAway && currentMovementPhase != AttackMovementPhase.Attack && entity.AttackTarget != null)
        {
            Vector3 targetCopy = entity.AttackTarget.transform.position;
            if (jumpCommand.CanChangeTargetEntity(entity.AttackTarget, ref targetCopy))
            {
                Vector3 targetCopy2 = entity.AttackTarget.transform.position;
                jumpCommand.SetTarget(ref targetCopy2);
                value = entity.CanAttack(jumpCommand.GetCommand()) ? 0.9f : 0f;
            }
        }

        // The Attack phase is reported even at score 0; it only takes effect if this solution
        // wins.
        return new CommandSolution(command, value, AttackMovementPhase.Attack);
    }

    public CommandSolution GetTailSlapSolution(CombatCommand command)
    {
        AITailSlapCombatCommand jumpCommand = (AITailSlapCombatCommand)command;

        float value = 0f;

        // Same gating as the jump, but the 0.95 score beats the jump's 0.9 when both are possible,
        // so the tail slap is preferred.
        if (entity.Aggressive && currentMovementPhase != AttackMovementPhase.MoveAway && currentMovementPhase != AttackMovementPhase.Attack && entity.AttackTarget != null)
        {
            Vector3 targetCopy = entity.AttackTarget.transform.position;
            if (jumpCommand.CanChangeTargetEntity(entity.AttackTarget, ref targetCopy))
            {
                Vector3 targetCopy2 = entity.AttackTarget.transform.position;
                // The tail slap is given the target entity as well as its position, whereas the
                // jump only receives a position.
                jumpCommand.SetTargetEntity(entity.AttackTarget, ref targetCopy2);
                value = entity.CanAttack(jumpCommand.GetCommand()) ? 0.95f : 0f;
            }
        }

        return new CommandSolution(command, value, AttackMovementPhase.Attack);
    }

    private CommandSolution GetMoveSolution(CombatCommand command)
    {
        AIMoveCombatCommand moveCommand = (AIMoveCombatCommand)command;
        Vector3 targetCopy = moveTarget;
        moveCommand.SetTarget(ref targetCopy);

        // An exhausted whale scores moving at 0, leaving it to whatever other command scores
        // higher.
        if (entity.IsExhausted())
        {
            return new CommandSolution(command, 0f, currentMovementPhase);
        }
        else
        {
            return new CommandSolution(command, 0.5f, currentMovementPhase);
        }
    }

    /// <summary>
    /// Move scorer used by CalculateNextCommand. Aggressive whales take their target and next phase
    /// from the attack-cycle state machine, and passive whales wander. The score of 0.5 lets a
    /// ready attack (0.9 or 0.95) or a forced blow, immerse or emerge (1) outrank it.
    /// </summary>
    private CommandSolution GetMove2Solution(CombatCommand command)
	{
        AIMoveCombatCommand moveCommand = (AIMoveCombatCommand)command;

        Vector3 targetCopy;
        AttackMovementPhase phase;
        if (entity.Aggressive)
        {
            // The Vector2 result converts to a Vector3 with z set to 0.
            targetCopy = GetAggressiveMoveTarget(out phase);
        }
        else
        {
            targetCopy = GetPassiveMoveTarget();
            phase = AttackMovementPhase.NoAttackMove;
        }

        moveCommand.SetTarget(ref targetCopy);

        if (entity.IsExhausted())
        {
            return new CommandSolution(command, 0f, phase);
        }
        else
        {
            return new CommandSolution(command, 0.5f, phase);
        }
    }

    /// <summary>
    /// Diving scores a random 0.25 to 0.6 each call, so among moderate options it wins only some of
    /// the time; already immersed or exhausted scores 0.
    /// </summary>
    private CommandSolution GetImmerseSolution(CombatCommand command)
    {
        AIImmerseCombatCommand moveCommand = (AIImmerseCombatCommand)command;
        Vector3 targetCopy = moveTarget;
        moveCommand.SetTarget(ref targetCopy);

        if (entity.Immersed || entity.IsExhausted())
        {
            return new CommandSolution(command, 0f, currentMovementPhase);
        }
        else
        {
            return new CommandSolution(command, UnityEngine.Random.Range(0.25f, 0.6f), currentMovementPhase);
        }
    }

    private CommandSolution GetEmergeSolution(CombatCommand command)
    {
        AIEmergeCombatCommand moveCommand = (AIEmergeCombatCommand)command;
        Vector3 targetCopy = moveTarget;
        moveCommand.SetTarget(ref targetCopy);

        if (!entity.Immersed)
        {
            return new CommandSolution(command, 0f, currentMovementPhase);
        }

        // A forced emergence scores a fixed 0.75 so it beats ordinary moves; otherwise it gets the
        // same random range as diving.
        if (entity.HasToEmerge())
        {
            return new CommandSolution(command, 0.75f, currentMovementPhase);
        }
        else
        {
            return new CommandSolution(command, UnityEngine.Random.Range(0.25f, 0.6f), currentMovementPhase);
        }
    }

    /// <summary>
    /// Immerse scorer used by CalculateNextCommand. It scores 1 whenever the whale is surfaced
    /// without a pending blow, which outranks moves and attacks. Its target is one unit toward the
    /// attack target, or invalid if there is none.
    /// </summary>
    private CommandSolution GetImmerseSolution2(CombatCommand command)
    {
        AIImmerseCombatCommand moveCommand = (AIImmerseCombatCommand)command;

        Vector3 targetCopy = GetAlignTarget();
        moveCommand.SetTarget(ref targetCopy);

        if (!entity.Immersed && !entity.HasToBlow)
        {
            return new CommandSolution(command, 1f, AttackMovementPhase.Align);
        }
        else
        {
            return new CommandSolution(command, 0f, AttackMovementPhase.Align);
        }
    }

    /// <summary>
    /// Emerge scorer used by CalculateNextCommand. It scores 1 only while the whale is immersed in
    /// the MoveAway phase, and then only with probability HealthRatio. For example, at a ratio of
    /// 0.3, Random.value falls below it about 30% of the time. The target is four units straight
    /// ahead.
    /// </summary>
    private CommandSolution GetEmergeSolution2(CombatCommand command)
    {
        AIEmergeCombatCommand moveCommand = (AIEmergeCombatCommand)command;
        Vector3 targetCopy = GetMoveAwayTarget();
        moveCommand.SetTarget(ref targetCopy);

        if (entity.Immersed && currentMovementPhase == AttackMovementPhase.MoveAway)
        {
            float hpRatio = entity.HealthRatio;
            float randomRatio = UnityEngine.Random.value;
            if (randomRatio < hpRatio)
            {
                return new CommandSolution(command, 1f, AttackMovementPhase.MoveAway);
            }
        }

        return new CommandSolution(command, 0f, AttackMovementPhase.MoveAway);
    }

    /// <summary>
    /// Blowing scores 1 whenever HasToBlow is set, which happens on surfacing after time immersed,
    /// and it moves the cycle to MoveAway.
    /// </summary>
    private CommandSolution GetBlowSolution(CombatCommand command)
    {
        if (entity.HasToBlow)
        {
            return new CommandSolution(command, 1f, AttackMovementPhase.MoveAway);
        }
        else
        {
            return new CommandSolution(command, 0f, AttackMovementPhase.MoveAway);
        }
    }

    /// <summary>
    /// The small positive score lets doing nothing win only when every other scorer returned 0; it
    /// keeps the current phase.
    /// </summary>
    private CommandSolution GetDoNothingSolution(CombatCommand command)
    {
        return new CommandSolution(command, 0.01f, currentMovementPhase);
    }

    /// <summary>
    /// Each command type goes to one scorer, and types without a branch here, such as AI_Charge,
    /// are not considered. OrderByDescending is a stable sort, so on tied scores the command that
    /// comes earlier in commands wins. With no scored commands, sols[0] throws.
    /// </summary>
    public CombatCommand CalculateNextCommand()
    {
        List<CommandSolution> solutions = new List<CommandSolution>();

        foreach (CombatCommand comm in commands)
        {
            if (comm.GetCommand() == CombatManager.Command.AI_Move)
            {
                if (debugTarget.IsInvalid())
                {
                    solutions.Add(GetMove2Solution(comm));
                }
                else
                {
                    solutions.Add(GetDebugMoveSolution(comm));
                }
            }
            else if (comm.GetCommand() == CombatManager.Command.AI_Immerse)
            {
                solutions.Add(GetImmerseSolution2(comm));
            }
            else if (comm.GetCommand() == CombatManager.Command.AI_Emerge)
            {
                solutions.Add(GetEmergeSolution2(comm));
            }
            else if (comm.GetCommand() == CombatManager.Command.AI_Blow)
            {
                solutions.Add(GetBlowSolution(comm));
            }
            else if (comm.GetCommand() == CombatManager.Command.AI_Jump)
            {
                solutions.Add(GetJumpSolution(comm));
            }
            else if (comm.GetCommand() == CombatManager.Command.AI_TailSlap)
            {
                solutions.Add(GetTailSlapSolution(comm));
            }
            else if (comm.GetCommand() == CombatManager.Command.AI_DoNothing)
            {
                solutions.Add(GetDoNothingSolution(comm));
            }
        }

        // Cleared after scoring so the debug target affects only this decision.
        debugTarget = Utils.CreateInvalidVector2();

        // sort solutions descending
        List<CommandSolution> sols = solutions.OrderByDescending(c => c.value).ToList();

        // The winner's phase becomes next turn's state, even when the winner is an attack, a blow
        // or doing nothing.
        currentMovementPhase = sols[0].phase;

        DebugLogMoveTarget(sols[0]);

        return sols[0].command;
    }

    /// <summary>
    /// Linear search that returns the first command of the given type, or null when there is none.
    /// </summary>
    public CombatCommand GetCommand(CombatManager.Command comm)
    {
        foreach (CombatCommand c in commands)
        {
            if (c.GetCommand() == comm)
            {
                return c;
            }
        }

        return null;
    }

	#region AI Functions

	/// <summary>
	/// Logs only the movement-type commands (move, immerse, emerge), tagged with the phase that
	/// chose their target.
	/// </summary>
	private void DebugLogMoveTarget(CommandSolution solution)
    {
        if (solution.command.GetCommand() == CombatManager.Command.AI_Move || solution.command.GetCommand() == CombatManager.Command.AI_Immerse || solution.command.GetCommand() == CombatManager.Command.AI_Emerge)
        {
            string movementAction = string.Empty;
            switch (solution.phase)
			{
                case AttackMovementPhase.MoveTo:
                    movementAction = "MoveTo";
                    break;
                case AttackMovementPhase.Attack:
                    movementAction = "Attack";
                    break;
                case AttackMovementPhase.MoveAway:
                    movementAction = "MoveAway";
                    break;
                case AttackMovementPhase.Align:
                    movementAction = "Align";
                    break;
                case AttackMovementPhase.NoAttackMove:
                    movementAction = "NoAttackMove";
                    break;
            }
            string logString = "[AI|" + movementAction + "] changed target position to " + solution.command.GetTarget().ToLogString();
            CombatLog.Instance.AddCustom(entity, logString);
        }
	}

    #region Aggresive

    /// <summary>
    /// Chooses the target in priority order. A nearest man overboard replaces any target that is
    /// not a living man overboard. Failing that, the nearest whaleboat replaces a missing or dead
    /// target. It also replaces any non-man-overboard target when the whale was harpooned this turn
    /// while moving away or aligning. Each change is logged, and the method returns after the first
    /// one.
    /// </summary>
    private void ChangeAttackTarget()
    {
        if (!entity.Aggressive)
            return;

        // attack man overboard
        if (entity.AttackTarget == null || entity.AttackTarget.GetEntityType() != CombatManager.Entity.ManOverBoard || !entity.AttackTarget.IsAlive)
        {
            CombatEntity target1 = Manager.GetClosestEntity(CombatManager.Entity.ManOverBoard, entity.transform.position);
            if (target1 != null)
            {
                CombatLog.Instance.AddCustom(entity, "[AI|AttackMan] changed attack target to " + target1.Name);
                entity.AttackTarget = target1;
                return;
            }
        }

        // if being shot at, the whale should aim towards the harpooner
        bool harpoonedAttackMove = false;
        // Being harpooned only forces a retarget during MoveAway or Align, not while closing in or
        // attacking.
        if (this.HasBeenHarpoonedThisTurn)
        {
            if (this.currentMovementPhase == AttackMovementPhase.MoveAway || currentMovementPhase == AttackMovementPhase.Align)
            {
                harpoonedAttackMove = true;
            }
        }
        

        // attack whaleboat
        if (entity.AttackTarget == null || !entity.AttackTarget.IsAlive ||
            (harpoonedAttackMove && entity.AttackTarget.GetEntityType() != CombatManager.Entity.ManOverBoard))
        {
            CombatEntity target2 = Manager.GetClosestEntity(CombatManager.Entity.WhaleBoat, entity.transform.position);
            if (target2 != null)
            {
                CombatLog.Instance.AddCustom(entity, "[AI|AttackWhaleboat] changed attack target to " + target2.Name);
                entity.AttackTarget = target2;
                return;
            }
        }
    }

    /// <summary>
    /// Attack-cycle state machine. NoAttackMove and Align switch to MoveTo once the whale faces
    /// within 45° of the target, and keep aligning otherwise. MoveTo stays MoveTo until an attack
    /// wins. Attack always leads to MoveAway, and MoveAway switches to Align once the whale faces
    /// more than 135° from the target.
    /// </summary>
    private Vector2 GetAggressiveMoveTarget(out AttackMovementPhase phase)
    {
        Vector2 target = Utils.CreateInvalidVector2();
        phase = AttackMovementPhase.NoAttackMove;

        switch (currentMovementPhase)
        {
            case AttackMovementPhase.NoAttackMove:
                if (IsAligned())
                {
                    target = GetMoveToTarget();
                    phase = AttackMovementPhase.MoveTo;
                }
                else
                {
                    target = GetAlignTarget();
                    phase = AttackMovementPhase.Align;
                }
                break;
            case AttackMovementPhase.MoveTo:
                target = GetMoveToTarget();
                phase = AttackMovementPhase.MoveTo;
                break;
            case AttackMovementPhase.Attack:
                target = GetMoveAwayTarget();
                phase = AttackMovementPhase.MoveAway;
                break;
            case AttackMovementPhase.MoveAway:
                if (IsMovingAway())
                {
                    target = GetAlignTarget();
                    phase = AttackMovementPhase.Align;
                }
                else
                {
                    target = GetMoveAwayTarget();
                    phase = AttackMovementPhase.MoveAway;
                }
                break;
            case AttackMovementPhase.Align:
                if (IsAligned())
                {
                    target = GetMoveToTarget();
                    phase = AttackMovementPhase.MoveTo;
                }
                else
                {
                    target = GetAlignTarget();
                    phase = AttackMovementPhase.Align;
                }
                break;
        }

        return target;
    }

    #endregion

    #region Passive

    /// <summary>
    /// Tries up to 20 random headings from 0 to 360°, each at a length from 0.5 to 4 times the move
    /// command's max distance, and returns the first point inside mapRect. For example, a max
    /// distance of 10 gives lengths of 5 to 40.
    /// </summary>
    private Vector2 GetPassiveMoveTarget()
    {
        // An AI_Move command must be in commands; otherwise moveCommand is null and GetMaxDistance
        // fails.
        AIMoveCombatCommand moveCommand = (AIMoveCombatCommand)GetCommand(CombatManager.Command.AI_Move);

        // avoid going outside the world
        for (int i = 0; i < 20; i++)
        {
            float random = UnityEngine.Random.Range(0f, 360f);
            Vector2 rotation = UnityEngine.Vector2.right.Rotate(random);
            float length = UnityEngine.Random.Range(moveCommand.GetMaxDistance() * 0.5f, moveCommand.GetMaxDistance() * 4f);
            Vector2 target = (Vector2)entity.transform.position + (rotation * length);
            if (Manager.mapRect.Contains(target))
            {
                return target;
            }
        }

        // else go back
        Vector2 backTarget = (Vector2)entity.transform.position - entity.Direction * moveCommand.GetMaxDistance();
        return backTarget;
    }

    /// <summary>
    /// Aggressive whales retarget first, then pick a point from their recent attack history or head
    /// straight at the target. Passive whales keep or renew the wander target.
    /// </summary>
    private Vector2 CalculateMoveTarget()
	{
        AIMoveCombatCommand moveCommand = (AIMoveCombatCommand)GetCommand(CombatManager.Command.AI_Move);

        if (entity.Aggressive)
        {
            ChangeAttackTarget();

            // if attacks were successful 2 turns in a row, go straight ahead (otherwise it will have a harder time catching up to the target unless it's 8-ruled)
            if (entity.LastAttack.Target == entity.AttackTarget && Manager.CurrentTurn == entity.LastAttack.Turn + 1)
            {
                Vector2 target = (Vector2)entity.transform.position + entity.Direction * moveCommand.GetMaxDistance() * 0.75f;
                Vector2 closestTarget = Manager.mapRect.GetClosestPoint(target);

                CombatLog.Instance.AddCustom(entity, "[AI|8RuleTurn1] changed target position to " + closestTarget.ToLogString());

                return closestTarget;
            }
            // if attacks were successful 3 turns in a row and still aggressive, it probably cannot catch up (or is trying to frontally 8-rule)
            if (entity.LastAttack.Target == entity.AttackTarget && Manager.CurrentTurn == entity.LastAttack.Turn + 2)
            {
                Vector2 target1 = (Vector2)entity.transform.position + entity.Direction.Perp() * moveCommand.GetMaxDistance() * 0.75f;
                Vector2 target2 = (Vector2)entity.transform.position - entity.Direction.Perp() * moveCommand.GetMaxDistance() * 0.75f;

                List<Vector2> validTargets = new List<Vector2>();

                if (Manager.mapRect.Contains(target1))
                {
                    validTargets.Add(target1);
                }
                if (Manager.mapRect.Contains(target2))
                {
                    validTargets.Add(target2);
                }

                if (validTargets.Count > 0)
                {
                    int i = UnityEngine.Random.Range(0, validTargets.Count);

                    CombatLog.Instance.AddCustom(entity, "[AI|8RuleTurn2] changed target position to " + validTargets[i].ToLogString());

                    return validTargets[i];
                }
            }
            
            // Reads AttackTarget directly, so a target must exist at this point.
            CombatLog.Instance.AddCustom(entity, "[AI|MoveToAttack] changed target position to " + entity.AttackTarget.transform.position.ToLogStringXY());
            return (Vector2)entity.AttackTarget.transform.position;
        }
        else
        {
            // The current wander target is reused until the whale comes within half a move range
            // of it.
            if (moveTarget.IsInvalid() || Vector2.Distance(moveTarget, entity.transform.position) < moveCommand.GetMaxDistance() * 0.5f)
            {
                moveTarget = GetPassiveMoveTarget();

                CombatLog.Instance.AddCustom(entity, "[AI|MovePassive] changed target position to " + moveTarget.ToLogString());
            }

            return moveTarget;
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Stops short of the target by a third of the collider width. For example, at distance 10 with
    /// a collider width of 6, whaleSize is 2 and the point lies 8 units along the line. The 0.01
    /// floor keeps the point from landing behind the whale when it is already close.
    /// </summary>
    private Vector2 GetMoveToTarget()
    {
        if (entity.AttackTarget == null)
            return Utils.CreateInvalidVector2();

        Vector2 p1 = entity.transform.position;
        Vector2 p2 = entity.AttackTarget.transform.position;
        float whaleSize = entity.GetComponent<BoxCollider2D>().size.x * 0.33f;
        Vector2 direction = (p2 - p1).normalized;
        float distance = Vector2.Distance(p1, p2);
        float target2distance = Mathf.Max(0.01f, distance - whaleSize);
        Vector2 pointAtDistance = p1 + direction * target2distance;
        return pointAtDistance;
    }

    /// <summary>
    /// Four units along the current facing, not clamped to the map.
    /// </summary>
    private Vector2 GetMoveAwayTarget()
	{
        Vector2 awayPoint = (Vector2)entity.transform.position + entity.Direction * 4f; 
        return awayPoint;
    }

    /// <summary>
    /// A point one unit from the whale toward the target, giving the move a heading rather than a
    /// destination; it is invalid without a target.
    /// </summary>
    private Vector2 GetAlignTarget()
	{
        if (entity.AttackTarget == null)
            return Utils.CreateInvalidVector2();

        Vector2 p1 = entity.transform.position;
        Vector2 p2 = entity.AttackTarget.transform.position;
        Vector2 direction = (p2 - p1).normalized;
        Vector2 toPoint = p1 + direction; 
        return toPoint;
    }

    /// <summary>
    /// True within 45° of the target's direction; false without a target.
    /// </summary>
    private bool IsAligned()
    {
        if (entity.AttackTarget == null)
            return false;

        Vector2 p1 = entity.transform.position;
        Vector2 p2 = entity.AttackTarget.transform.position;
        Vector2 direction = (p2 - p1).normalized;
        float angle = Vector2.Angle(entity.Direction, direction);
        return angle < 45f;
    }

    /// <summary>
    /// True beyond 135°, i.e. roughly facing away; between 45° and 135° neither this nor IsAligned
    /// holds.
    /// </summary>
    private bool IsMovingAway()
    {
        if (entity.AttackTarget == null)
            return false;

        Vector2 p1 = entity.transform.position;
        Vector2 p2 = entity.AttackTarget.transform.position;
        Vector2 direction = (p2 - p1).normalized;
        float angle = Vector2.Angle(entity.Direction, direction);
        return angle > 135f;
    }

    /// <summary>
    /// Retargets before scoring so the scorers see the new target. The harpoon flag is cleared only
    /// after it was used by ChangeAttackTarget.
    /// </summary>
    public void Think()
    {
        ChangeAttackTarget();
        entity.CurrentCommand = CalculateNextCommand();

        HasBeenHarpoonedThisTurn = false;
    }

    /// <summary>
    /// Takes effect on the next CalculateNextCommand and only for that call.
    /// </summary>
    public void DebugChangeTarget(Vector2 target)
	{
        debugTarget = target;
	}
}
