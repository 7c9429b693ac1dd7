/*
 * Abstract base for a combat entity's command. Subclasses supply targeting, trajectory lines,
 * predicted hit boxes and the simulation hooks. The base class supplies a default damage distance,
 * a default hit box and helpers that record the command in the combat log.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class CombatCommand {
    /// <summary>
    /// Owning entity. Subclasses must assign it before the base methods run, because every one of
    /// them dereferences it.
    /// </summary>
    protected CombatEntity entity;
	/// <summary>
	/// Static, so the hash is computed once and shared by all commands.
	/// </summary>
	public static int endTurnHash = Animator.StringToHash ("EndTurn");
	protected int startTurnAnimHash;

    virtual public float GetDistanceForDamageCalculation () {
        // GetTarget returns a Vector3, which converts to Vector2 and drops z, so this is a planar
        // distance. For example, target (3,4,z) from start (0,0) gives 5.
        return Vector2.Distance (GetTarget (), entity.StartTurnPosition);
    }

    virtual public Vector2[] GetHitBox () {
        return entity.gameObject.GetTransformedCollider (Vector2.zero);
    }

	public abstract bool IsValid ();
    public abstract bool CanChangeTarget ();
    public abstract bool CanChangeTargetEntity (CombatEntity target, ref Vector3 pos);
    public abstract void SetTarget (ref Vector3 pos);
    public abstract void SetTargetEntity (CombatEntity target, ref Vector3 pos);
    public abstract Vector3 GetTarget ();
	public abstract Vector3 GetFinalDirection ();
    public abstract Vector3[] GetLinePositions ();
    public abstract Vector2[] GetFutureBox (float time);
    public abstract CombatManager.Command GetCommand ();
    public abstract string GetCommandName ();
	virtual public bool IsAnAttackCommand () { return false; }

    public abstract void OnStartSimulation ();
    public abstract void OnUpdate (float time);
    public abstract void OnPostUpdate (float time);
    public abstract void OnEndSimulation ();

    virtual public void OnCommandCancelled () {}
    virtual public void OnHit (CombatEntity other, CollisionRule.MovementReactions Reaction) {}

	/// <summary>
	/// The three overloads differ only in the target passed on to the CombatLog singleton: none, a
	/// position or an entity.
	/// </summary>
	public void NotifyLog () {
		CombatLog.Instance.AddUseCommand (entity, this);
	}

	public void NotifyLog (Vector2 target) {
		CombatLog.Instance.AddUseCommand (entity, this, target);
	}

	public void NotifyLog (CombatEntity target) {
		CombatLog.Instance.AddUseCommand (entity, this, target);
	}
}
