/*
 * Abstract base for combat effects bound to one CombatEntity, with hooks for add, remove,
 * simulation start, update, post-update and simulation end. NotifyLog reports the effect and its
 * entity to the CombatLog singleton.
 */
using UnityEngine;
using System;

[System.Serializable]
public abstract class CombatEffect
{
	protected CombatEntity entity;

	public abstract CombatManager.Effect GetEffectType();

	public abstract string GetEffectName();

	public abstract float GetDistanceForDamageCalculation();

	public abstract void OnAdd();

	public abstract void OnRemove();

	public abstract void OnStartSimulation ();

	public abstract void OnUpdate(float time);

	public abstract void OnPostUpdate(float time);

	public abstract void OnEndSimulation ();

	public abstract Vector2 [] GetFutureBox(float time);

	public CombatEffect(CombatEntity en)
		: base()
	{
		entity = en;
	}

	public virtual void OnHit(CombatEntity other, CollisionRule.MovementReactions Reaction)
	{

	}

	public void NotifyLog()
	{
		Singleton<CombatLog>.Instance.AddEffect(entity, this);
	}



}
