/*
 * Abstract Unity component for one combatant in a simulated turn. It holds health, the current
 * command and the live effect list, and forwards each simulation call to them. The manager drives
 * the order: OnStartSimulation resets per-turn hit state and starts the command and effects,
 * OnUpdate and OnPostUpdate run each step and record the last pose and time, and OnEndSimulation
 * stores the pose the next turn starts from. Effects never enter the live list directly; additions
 * and removals are queued in two deferred lists, the instant one flushed at simulation start and
 * after every step, the other in OnPostStart and OnEndTurn. Collisions arrive through
 * HandleCollision, which may rewind the entity to its last recorded pose or queue a hit effect
 * that pushes it away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class CombatEntity : MonoBehaviour
{
    /// <summary>
    /// Parameter names are hashed once so Animator calls skip string lookups; "Turn" is the float
    /// that SetTurnFactor writes.
    /// </summary>
    protected static int TurnHash = Animator.StringToHash("Turn");
    public static int DieHash = Animator.StringToHash("Die");
    public static int HitHash = Animator.StringToHash("Hit");

    public CombatManager Manager;
    public int SubType = 0;

    public float HealthMax;
    public float Health;
    public int IDDB = 0;
    public HorizScaleSliceController healthController;
    public string Name;
    public GameObject EntityObject;
    public List<BoxCollider2D> AdditionalColliders;
    public GameObject RightHandSocket;
    public bool AttackDetection = false;

    public enum HitType
    {
        NoHit,
        Collision,
        Attack
    }

    protected Vector2 startTurnPosition = new Vector2();
    protected Vector2 startTurnDirection = new Vector2();

    protected Vector2 lastPosition = new Vector2();
    protected Vector2 lastDirection = new Vector2();
    /// <summary>
    /// float.MaxValue means no step time has been recorded yet, and Velocity and UpdateTime return
    /// invalid values while it holds. OnStartSimulation sets it to 0 and every OnPostUpdate sets it
    /// to the manager's current time.
    /// </summary>
    protected float lastTime = float.MaxValue;
    protected CombatCommand currentCommand = null;

    protected List<CombatEffect> effects;

    protected TooltipComponent tooltip;

    /// <summary>
    /// Both queues write into effects. This one is flushed only in OnPostStart and OnEndTurn, while
    /// the instant queue is flushed at simulation start and after each step.
    /// </summary>
    private DeferredUpdateList<CombatEffect> effectsDef;
    private DeferredUpdateList<CombatEffect> effectsInstantDef;
    private FloatingTextManager floatingTextManager;
    private CombatCollisionManager collisionManager = null;

    /// <summary>
    /// Reset in OnStartSimulation. CanBeHit reads them so that one dealer can hit this entity only
    /// once per turn.
    /// </summary>
    private HitType hitTypeThisTurn;
    private CombatEntity hitter;

    /* Animator parameters*/
    protected Animator animator;

    public abstract CombatManager.Entity GetEntityType();

    protected virtual void Awake()
    {
        effects = new List<CombatEffect>();

        effectsDef = new DeferredUpdateList<CombatEffect>();
        effectsInstantDef = new DeferredUpdateList<CombatEffect>();

        lastTime = float.MaxValue;

        if (healthController != null)
        {
            healthController.UpdateMaterial();
        }
        tooltip = GetComponent<TooltipComponent>();

        floatingTextManager = FindObjectOfType<FloatingTextManager>();

        // Manager is dereferenced here, so it has to be assigned before Awake runs.
        collisionManager = Manager.GetComponent<CombatCollisionManager>();

        if(EntityObject != null)
        {
            // If EntityObject is unset, animator stays null and the animation helpers below do
            // nothing, with GetAnimationParameter returning 0.
            this.animator = EntityObject.GetComponent<Animator>();
        }
    }

    /**
     *  Current command.
     **/
    public CombatCommand CurrentCommand
    {
        set
        {
            this.currentCommand = value;
        }

        get
        {
            return currentCommand;
        }
    }

    
    /** 
     * Trigger Animator property. 
     * 
     * hashName: int, name hash of the Animator property
     **/
    public void TriggerAnimation(int hashName)
    {
        if(this.animator != null)
        {
            this.animator.SetTrigger(hashName);
        }
    }

    /** 
     * Get float Animator property. 
     * 
     * hashName: int, name hash of the Animator property
     **/
    public float GetAnimationParameter(int hashName)
    {
        if (this.animator != null)
        {
            return this.animator.GetFloat(hashName);
        }
        return 0;
    }
    /** 
     * Set float Animator property. 
     * 
     * hashName: int, name hash of the Animator property
     **/
    public void SetAnimationParameter(int hashName, float value)
    {
        if (this.animator != null)
        {
            this.animator.SetFloat(hashName, value);
        }
    }

    /* 
     * Set turnFactor (animation parameter)
     **/
    public virtual void SetTurnFactor(float maxTurnFactor)
    {
        // Keeps the parameter within -1..1, so 2.5 is written as 1 and -3 as -1.
        SetAnimationParameter(TurnHash, Mathf.Clamp(maxTurnFactor, -1, 1));
    }

    /**
     *  Health percent. 
     **/
    public float HealthRatio
    {
        get
        {
            // Stays within 0..1 as long as Health stays between 0 and HealthMax. DealDamage clamps
            // the lower end.
            return this.Health / this.HealthMax;
        }
    }

    /** Is alive? */
    public bool IsAlive
    {
        get
        {
            return this.Health > 0;
        }
    }

    /**
     * Position and direction at the start of the turn.
     **/
    public Vector2 StartTurnPosition
    {
        get
        {
            return this.startTurnPosition;
        }
    }
    public Vector2 StartTurnDirection
    {
        get
        {
            return this.startTurnDirection;
        }
    }

    /**
     * Entity level. 
     * Non-existing levels should return 0.
     **/
    public virtual int GetLevel()
    {
        return 0;
    }

    /**
     * Entity SubType. 
     * Non-existing subtypes should return 0.
     **/
    public virtual int GetEntitySubType()
    {
        return 0;
    }

    /**
     * A wild entity has hit this entity!
     **/
    public void OnEntityHit(CombatEntity other, HitType hit)
    {
        this.hitter = other;
        this.hitTypeThisTurn = hit;
    }

    /**
     * Entity died with... a lot of pride!
     **/
    public virtual void OnDie()
    {

    }

    /**
     * Entity was hit by another's harpoon.
     **/
    public virtual void OnHitByHarpoon(CombatEntity harpooner, Vector2 HarpoonDir)
    {

    }

    /**
     * Deals damage.
     **/
    public void DealDamage(CombatEntity dealer, float damage)
    {
        // if damage is disabled, do nothing
        if (Manager.DisableDamage)
        {
            return;
        }

        // The log gets the rounded, unclamped amount, so 7.6 damage against 3 remaining health
        // logs 8.
        Singleton<CombatLog>.Instance.AddDamage(dealer, Mathf.RoundToInt(damage), this);

        // Clamping at zero makes the equality test below exact: Health 5 minus damage 8 gives 0,
        // not -3.
        this.Health = Mathf.Max(0, this.Health - damage);

        if (this.Health == 0)
        {
            Singleton<CombatLog>.Instance.AddCustom(this, "gets killed");
            // OnDie runs before Manager.Kill, so subclass death handling sees the entity before
            // the manager processes its removal.
            OnDie();
            Manager.Kill(this);
        }

        if (this.healthController != null)
        {
            //animación de daño
            this.healthController.SliceFactor = this.HealthRatio;
            this.healthController.UpdateMaterial();


        }
        if (floatingTextManager != null)
        {

            // The text floats from the entity's position to a point one unit up and shifted
            // randomly between -1 and 1 on x. The unrounded float damage is what gets displayed.
            Vector3 randomPoint = base.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 1, 0);
            floatingTextManager.CreateFloatingText(damage.ToString(), base.transform.position, randomPoint, 0.8f);
        }
    }
    protected virtual void Overboard(Vector2 Direction)
    {

    }
    protected virtual void Capsize(Vector2 Direction)
    {
    }
    /**
     * Deals special critical damage.
     **/
    public virtual void DealCriticalDamage(CombatEntity dealer, float damage, CombatManager.CriticalEffect criticalEffect)
    {
        // In this base version, damage and criticalEffect are unused and only the log and text are
        // produced; overrides supply any real effect.
        Singleton<CombatLog>.Instance.AddCritical(dealer);

    
        if (floatingTextManager != null)
        {
            Vector3 randomPoint = base.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 1, 0);

            floatingTextManager.CreateFloatingText("CRITICAL", base.transform.position, randomPoint, 1f);
        }
    }

    public void MissTarget(CombatEntity dealer)
    {
        Singleton<CombatLog>.Instance.AddMiss(dealer);

        if (floatingTextManager != null)
        {
            Vector3 randomPoint = base.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 1, 0);
            floatingTextManager.CreateFloatingText("MISS", base.transform.position, randomPoint, 1f);
        }
    }

    /**
     * The name says it, retrieves the distance being used for calculating the damage on a command.
     **/
    public virtual float GetDistanceForDamageCalculation()
    {
        // float.MaxValue means "no opinion". The first effect with a real distance wins, then the
        // command, otherwise 0. For example, effects returning MaxValue and 3 give 3, and the
        // command is never asked.
        foreach (CombatEffect effect in this.effects)
        {
            float distance = effect.GetDistanceForDamageCalculation();
            if (distance != float.MaxValue)
            {
                return distance;
            }
        }

        if (currentCommand != null)
        {
            float distance = this.currentCommand.GetDistanceForDamageCalculation();
            if (distance != float.MaxValue)
            {
                return distance;
            }
        }

        return 0.0f;
    }

    /**
     * Returns a list of available commands of a given entity
     **/
    public virtual List<CombatManager.Command> GetAvailableCommands()
    {
        return new List<CombatManager.Command>();
    }

    /**
     * Remove effect of desired type (instant, after turn)
     **/
    public CombatEffect RemoveEffect(CombatManager.Effect effectType)
    {
        // The removal is only queued, so the returned effect stays in effects and HasEffect still
        // reports it until the next UpdateEffects. A missing type makes Find return null, and that
        // null is passed to the queue.
        CombatEffect effect = this.effects.Find(e => e.GetEffectType() == effectType);

        this.effectsDef.RemoveElement(effect);

        return effect;
    }
    /**
     * Add effect of desired type (after turn)
     **/
    public CombatEffect AddEffect(CombatManager.Effect effectType)
    {
        // A new effect is created on every call, and it is returned only if the deferred queue
        // accepts it; otherwise the result is null.
        CombatEffect newEffect = Manager.Factory.CreateEffect(this, effectType);

        if (this.effectsDef.AddElement(newEffect))
        {
            return newEffect;
        }

        return null;
    }

    /**
     * Remove effect of desired type (instant)
     **/
    public CombatEffect RemoveEffectInstantly(CombatManager.Effect effectType)
    {
        CombatEffect effect = this.effects.Find(e => e.GetEffectType() == effectType);

        this.effectsInstantDef.RemoveElement(effect);

        return effect;
    }

    /**
     * Add effect of desired type (instant)
     **/
    public CombatEffect AddEffectInstantly(CombatManager.Effect effectType)
    {
        CombatEffect newEffect = Manager.Factory.CreateEffect(this, effectType);

        // A Hit or other effect of this type already pending in the instant queue is returned
        // instead, so two collisions in the same step don't queue duplicates. The freshly created
        // effect is then dropped. Live effects are not checked here.
        CombatEffect alreadyAddedEffect = this.effectsInstantDef.GetAdded().Find(e => e.GetEffectType() == effectType);
        if (alreadyAddedEffect != null)
        {
            return alreadyAddedEffect;
        }

        if (this.effectsInstantDef.AddElement(newEffect))
        {
            return newEffect;
        }

        return null;
    }

    /**
     * Does this entity has active effect type?
     **/
    public bool HasEffect(CombatManager.Effect effectType)
    {
        // Only the live list is searched, so queued additions and removals are invisible until
        // their queue is flushed.
        return this.effects.Find(e => e.GetEffectType() == effectType) != null;
    }

    public CombatEffect GetEffect(CombatManager.Effect effectType)
    {
        return this.effects.Find(e => e.GetEffectType() == effectType);
    }

    private void UpdateEffects()
    {
        // OnAdd and OnRemove are sent by message name before the list is rewritten, so effect
        // classes must define methods with exactly these names to react.
        this.effectsDef.SendMessageToAdded("OnAdd");
        this.effectsDef.SendMessageToRemoved("OnRemove");
        this.effectsDef.UpdateList(ref this.effects);
    }

    private void UpdateEffectsInstantly()
    {
        this.effectsInstantDef.SendMessageToAdded("OnAdd");
        this.effectsInstantDef.SendMessageToRemoved("OnRemove");
        this.effectsInstantDef.UpdateList(ref this.effects);
    }

    public Vector2[] GetFutureBox(float time)
    {
        // Priority is the first effect that predicts a box, then the command, and finally the
        // current collider. The command's box is computed even when an effect overrides it.
        Vector2[] commandBox = null;
        if (this.currentCommand != null)
        {
            commandBox = this.currentCommand.GetFutureBox(time);
        }

        Vector2[] effectBox = null;
        foreach (CombatEffect effect in this.effects)
        {
            Vector2[] box = effect.GetFutureBox(time);
            if (box != null)
            {
                effectBox = box;
                break;
            }
        }

        if (effectBox != null)
        {
            return effectBox;
        }
        if (commandBox != null)
        {
            return commandBox;
        }

        return this.GetCurrentBox();
    }

    public virtual Vector2 GetDesiredMoveDirection()
    {
        // Samples the predicted box one time unit ahead and points from the current position
        // toward its average point.
        Vector2 averageDirection = Utils.GetAveragePoint(GetFutureBox(1));
        return (averageDirection - (Vector2)transform.position).normalized;
    }

    /**
     * Setter and getter for the collision OR trigger with this entity.
     * */
    public bool GetPhysicsCollision()
    {
        // Collision versus trigger behaviour is encoded only by the object's layer, so this
        // compares the layer against the collidable mask's index.
        return this.gameObject.layer == Singleton<CombatConfig>.Instance.CollidableEntityMask.ToIndex();
    }

    public void SetPhysicsCollision(bool value)
    {
        if (value)
        {
            this.gameObject.layer = Singleton<CombatConfig>.Instance.CollidableEntityMask.ToIndex();
        }
        else
        {
            this.gameObject.layer = Singleton<CombatConfig>.Instance.EntityMask.ToIndex();
        }
    }

    public Vector2 GetFinalDirection()
    {
        if (currentCommand != null)
        {
            return currentCommand.GetFinalDirection();
        }
        return this.Direction;
    }

    public Vector2 GetTarget()
    {
        if (currentCommand != null)
        {
            return currentCommand.GetTarget();
        }

        return transform.position;
    }

    public virtual bool WillBeImmersedAtEndTurn()
    {
        return false;
    }

    public float GetCollisionFactor()
    {
        float currentCommandFactor = 0;
        if (currentCommand != null)
        {
            // The command distance is halved and clamped: a distance of 1 gives 0.5, and 2 or more
            // gives 1.
            currentCommandFactor = Mathf.Clamp01(currentCommand.GetDistanceForDamageCalculation() / 2);
        }

        // Shrinks as the turn advances. CurrentTime 0.3 gives 0.7.
        float timeFactor = 1 - Manager.CurrentTime;

        // A turn of 90 degrees between the start and final heading gives 0.5.
        float directionChangeFactor = Vector2.Angle(StartTurnDirection, GetFinalDirection()) / 180;

        float factor = Mathf.Max(currentCommandFactor, directionChangeFactor);
        factor = Mathf.Min(timeFactor, factor);
        // Example: a command factor of 0.5 and a direction factor of 0.25 give a max of 0.5. With
        // a time factor of 0.7 the min stays 0.5, and the floor leaves 0.5. The result is never
        // below 0.5.
        return Mathf.Max(0.5f, factor);
    }

    public void AddHitEffect(CombatEntity collided)
    {
        // Points from the collided entity toward this one.
        Vector2 collisionDir = (transform.position - collided.transform.position).normalized;
        Vector2 orientation;

        // When the collider's heading points away from this entity, that heading is used;
        // otherwise its FaceDirection is used. The two differ only where a subclass overrides
        // FaceDirection.
        if (Vector2.Dot(collided.Direction, collisionDir) < 0)
        {
            orientation = collided.Direction;
        }
        else
        {
            orientation = collided.FaceDirection;
        }

        // The sign shows which side of the collider's orientation this entity lies on. Both
        // branches below pick the perpendicular pointing toward that side, so this entity is
        // pushed away sideways.
        float orientationDot = Vector2.Dot(orientation.Perp(), collisionDir);

        bool aheadCollision = orientationDot > 0;

        Vector2 moveDirection = aheadCollision ? orientation.Perp() : -orientation.Perp();

        // GetCollisionFactor is at least 0.5, so the yaw multiplier is at least half the
        // configured multiplier plus 1.
        float multiplier = Singleton<CombatConfig>.Instance.OnHitMoveAwayAngleMultiplier * collided.GetCollisionFactor() + 1;


        // The cast expects the factory to build a HitCombatEffect for Effect.Hit. If a Hit is
        // already pending this step, that one is reused and its fields are overwritten.
        HitCombatEffect hitEffect = (HitCombatEffect)AddEffectInstantly(CombatManager.Effect.Hit);
        hitEffect.MoveAwayDir = moveDirection;
        hitEffect.MaxAngleMove = 45;
        hitEffect.MaxAngleYaw = 60*multiplier;
        hitEffect.MinDistance = Singleton<CombatConfig>.Instance.OnHitMoveAwayDistance * collided.GetCollisionFactor();
        hitEffect.MaxDistanceMultiplier = 10;
    }

    public virtual void HandleCollision(CollisionRule.MovementReactions Reaction, CollisionRule.SpecialCondition Condition, CombatEntity collided)
    {
        switch (Reaction)
        {
            case CollisionRule.MovementReactions.Stop:
                // Rewinds to the pose recorded at the last post-update, or at simulation start if
                // no step has finished yet.
                transform.position = lastPosition;
                float angle = Vector2.right.AngleCCW(lastDirection);
                transform.eulerAngles = new Vector3(0, 0, angle);
                break;

            case CollisionRule.MovementReactions.Continue:
                break;

            case CollisionRule.MovementReactions.MoveAway:
                if (IsAlive && !HasEffect(CombatManager.Effect.Tied))
                {
                    AddHitEffect(collided);
                }
                break;

            case CollisionRule.MovementReactions.StopOrMoveAway:
                // If returning to the last pose would still collide, the entity is pushed away
                // instead; otherwise it is rewound like Stop.
                if (collisionManager.WillCollide(this, lastPosition, lastDirection))
                {
                    if (IsAlive && !HasEffect(CombatManager.Effect.Tied))
                    {
                        AddHitEffect(collided);
                    }
                }
                else
                {
                    transform.position = lastPosition;
                    float angle2 = Vector2.right.AngleCCW(lastDirection);
                    transform.eulerAngles = new Vector3(0, 0, angle2);
                }
                break;
        }

        // Runs for every reaction, including Continue, after any position change above.
        OnHit(collided, Reaction);
    }

    public virtual void OnHit(CombatEntity collided, CollisionRule.MovementReactions Reaction)
    {
        foreach (CombatEffect effect in this.effects)
        {
            effect.OnHit(collided, Reaction);
        }

        if (this.currentCommand != null)
        {
            this.currentCommand.OnHit(collided, Reaction);
        }
    }

    public virtual bool CanBeHit(CombatEntity dealer, HitType hit)
    {
        // An attacker colliding with its body never counts as a hit, except a whale hitting
        // something other than its own attack target.
        if (dealer.currentCommand != null && dealer.currentCommand.IsAnAttackCommand() && hit == HitType.Collision)
        {
            if (dealer.GetEntityType() == CombatManager.Entity.Whale)
            {
                WhaleCombatEntity whale = (WhaleCombatEntity)dealer;
                if (whale.AttackTarget == this)
                {
                    return false;
                }
            }
            else
            {
                    //El resto de ataques no tienen efecto ocn colisiones o ataques.
                    return false;
             }
        }

        // Only one hit per dealer per turn is allowed.
        if (hitTypeThisTurn != HitType.NoHit && dealer == hitter)
        {
            return false;
        }

        // While a live Hit effect is pushing this entity, no further hits land. A Hit still
        // pending in the queue does not block.
        if (HasEffect(CombatManager.Effect.Hit))
        {
            return false;
        }

        return true;
    }

    public void OnUpdate(float time)
    {
        // Effects update before the command, and OnPostUpdate runs them in the reverse order.
        for (int i = 0; i < effects.Count; ++i)
        {
            effects[i].OnUpdate(time);
        }

        if (currentCommand != null)
        {
            currentCommand.OnUpdate(time);
        }
    }

    public void OnPostUpdate(float time)
    {
        if (currentCommand != null)
        {
            currentCommand.OnPostUpdate(time);
        }

        for (int i = 0; i < effects.Count; ++i)
        {
            effects[i].OnPostUpdate(time);
        }

        // Effects queued during this step, such as hit effects from collisions, become live before
        // the next step. Only then is the pose recorded for rewinds and Velocity.
        UpdateEffectsInstantly();

        lastTime = Manager.CurrentTime;
        lastPosition = transform.position;
        lastDirection = Direction;
    }

    public virtual void OnStartSimulation()
    {
        this.lastPosition = transform.position;
        this.lastDirection = Direction;
        this.hitTypeThisTurn = HitType.NoHit;
        this.hitter = null;

        // AI entities must carry a WhaleCombatAIController. Think runs before the validity check
        // below, so a command it sets is validated too.
        if (this.IsAI())
        {
            this.GetComponent<WhaleCombatAIController>().Think();
        }

        for (int i = 0; i < effects.Count; ++i)
        {
            effects[i].OnStartSimulation();
        }

        // Invalid commands are dropped before they start, and the entity simulates the turn with
        // no command.
        if (this.currentCommand != null && !this.currentCommand.IsValid())
        {
            this.currentCommand = null;
        }

        if (currentCommand != null)
        {
            currentCommand.OnStartSimulation();
        }

        UpdateEffectsInstantly();
        // With lastTime at 0, the first step's Velocity and UpdateTime are measured from the turn
        // start.
        lastTime = 0;
    }

    public void OnPostStart()
    {
        UpdateEffects();
    }

    public void OnEndSimulation()
    {
        if (currentCommand != null)
        {
            currentCommand.OnEndSimulation();
        }

        for (int i = 0; i < effects.Count; ++i)
        {
            effects[i].OnEndSimulation();
        }

        // The final pose becomes the next turn's start, which GetStartingBox and
        // GetCollisionFactor read.
        startTurnPosition = transform.position;
        startTurnDirection = Direction;
    }

    public void OnEndTurn()
    {
        UpdateEffects();

        UpdateTooltip();
    }


    protected virtual void UpdateTooltip()
    {

    }

    public virtual void OnDeath(CombatEntity entity)
    {

    }

    public Vector2[] GetStartingBox()
    {
        return this.gameObject.GetTransformedCollider(StartTurnPosition, StartTurnDirection);
    }

    public Vector2[] GetCurrentBox()
    {
        return this.gameObject.GetTransformedCollider(Vector2.zero);
    }

    public List<Vector2[]> GetCurrentBoxes()
    {
        List<Vector2[]> listOfBoxes = new List<Vector2[]>();
        // During attack detection, only the command's hit box is reported, replacing the body
        // colliders.
        if (AttackDetection && currentCommand != null)
        {
            listOfBoxes.Add(currentCommand.GetHitBox());
            return listOfBoxes;
        }

        // The root collider is used only when there are no additional colliders, and
        // AdditionalColliders must not be null.
        if(AdditionalColliders.Count == 0)
        {
            this.gameObject.GetTransformedCollider(Vector2.zero);
            listOfBoxes.Add(this.gameObject.GetTransformedCollider(Vector2.zero));
        }

        foreach (BoxCollider2D col in AdditionalColliders)
        {
            listOfBoxes.Add(col.gameObject.GetTransformedCollider(Vector2.zero));
        }

        return listOfBoxes;
    }

    public virtual Vector2 Direction
    {
        set
        {
            // Keeps the x and y rotation and sets z to the counter-clockwise angle from the right
            // vector; the getter rotates the right vector back by that angle.
            this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, Vector2.right.AngleCCW(value));
        }
        get
        {
            return Vector2.right.Rotate(this.transform.eulerAngles.z);
        }
    }
    public virtual Vector2 FaceDirection
    {
        get
        {
            return Direction;
        }
    }

    public Vector2 Velocity
    {
        get
        {
            // Needs a recorded time, a valid current time and nonzero elapsed time. Moving (1,0)
            // over 0.25 time units gives (4,0); otherwise an invalid vector is returned.
            if (lastTime != float.MaxValue && Manager.CurrentTime != float.MaxValue && Manager.CurrentTime != lastTime)
            {
                return ((Vector2) transform.position - lastPosition) / (Manager.CurrentTime - lastTime);
            }

            return Utils.CreateInvalidVector2();
        }
    }

    public float UpdateTime
    {
        get
        {
            if (lastTime != float.MaxValue && Manager.CurrentTime != float.MaxValue && Manager.CurrentTime != lastTime)
            {
                // Uses the same guards as Velocity, and float.MaxValue signals that no elapsed
                // time is available.
                return Manager.CurrentTime - lastTime;
            }

            return float.MaxValue;
        }
    }
    public virtual bool IsReady()
    {
        return true;
    }

    public virtual void Init()
    {
        // Clears any command and takes the current pose as the turn start.
        this.currentCommand = null;
        this.startTurnPosition = transform.position;
        this.startTurnDirection = Direction;
    }

    /**
     * Is this entity controlled by the AI?
     **/
    public virtual bool IsAI()
    {
        return false;
    }

    #region Sub Entities

    /**
     * This will be called only for parent entities.
     **/
    public virtual bool OnAttachSubEntity(CombatEntity subEntity, int position)
    {
        return false;
    }

    /**
     * This will be called only for sub entities added to parents.
     **/
    public virtual bool OnAttachToEntity(CombatEntity parentEntity, int position)
    {
        return false;
    }

    #endregion

    /** 
     This function containts specific setup for this entity if it's a copy from another entity
    */
    public virtual bool OnCreateFromAnotherEntity(CombatEntity fromEntity)
    {
        return false;
    }

    public virtual void OnAdd()
    {

    }

    public virtual void OnRemove()
    {

    }
}
