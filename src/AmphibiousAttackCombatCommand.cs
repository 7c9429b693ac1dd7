/*
 * Harpoon throw made by a man overboard at a whale, built on the HarpoonCombatCommand flow. It
 * replaces harpoon-range targeting with a distance clamp plus a line-of-sight raycast. The
 * harpooner level comes from the man's Hunting value, and the hit chance falls with distance.
 * Starting the simulation triggers the attack animation, logs the command and attaches a
 * ThrowHarpoon effect aimed at the whale.
 */
using UnityEngine;

public class AmphibiousAttackCombatCommand : HarpoonCombatCommand
{
	public AmphibiousAttackCombatCommand(CombatEntity en) : base(en){}

	static int AmphibiousAttackHash = Animator.StringToHash("AmphibiousAttack");

	override public CombatManager.Command GetCommand() { return CombatManager.Command.AmphibiousAttack; }

	override public string GetCommandName() { return "Amphibious Attack"; }
	/// <summary>
	/// Valid only while a whale is targeted; SetTarget on a bare point clears the target.
	/// </summary>
	override public bool IsValid() { return target != null; }
	override public bool CanChangeTarget() { return true; }
	
	override public bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos)
	{ // Do not check Harpoon Range
		// Only whales qualify; the point is clamped to the max distance, then a ray is cast from
		// the man to it, and the check succeeds only if the whale's BoxCollider2D is among the
		// entity-mask hits along that segment.
		if (target.GetEntityType() != CombatManager.Entity.Whale) return false;

		BoxCollider2D collider = target.GetComponent<BoxCollider2D>();
		Vector2 pos2 = pos;
		AdjustTargetInRange(ref pos2);
		Vector2 source = entity.transform.position;
		Vector2 direction = pos2 - source;
		// The value Unitize returns is used as the ray length.
		float magnitude = direction.Unitize();
		RaycastHit2D[] hits = Physics2D.RaycastAll(source, direction, magnitude, (int)Singleton<CombatConfig>.Instance.EntityMask);
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider == collider)
				return true;
		}
		return false;

	}

	private bool AdjustTargetInRange(ref Vector2 pos)
	{
		Vector2 adjusted = Utils.ClampPointDistance(entity.transform.position, pos, Singleton<CombatConfig>.Instance.AmphibiousAttackBaseMaxDistance);
		// Exact equality means the clamp left the point unchanged, so it was already within range.
		bool inRange = pos == adjusted;
		pos = adjusted;
		return inRange;
	}

	override public Vector3 GetTarget() { return target.EntityObject.transform.position; }
	
	override public void SetTarget(ref Vector3 pos)
	{
		Vector2 pos2 = pos;
		AdjustTargetInRange(ref pos2);
		pos = pos2;
		// Picking a free point drops any whale target, which makes IsValid false.
		target = null;
	}

	override public void SetTargetEntity(CombatEntity targetEntity, ref Vector3 pos)
	{
		if (CanChangeTargetEntity(targetEntity, ref pos))
		{
			// Snaps the marker onto the whale itself.
			pos = targetEntity.EntityObject.transform.position;
			target = targetEntity;
		}
		else
		{
			SetTarget(ref pos);
		}
	}

	override public Vector3 GetFinalDirection() { return Vector3.right; }
	override public Vector3[] GetLinePositions()
	{ 
		if (target == null) return null;
		return new Vector3[] { entity.transform.position, target.EntityObject.transform.position };
	}

	override public Vector2[] GetFutureBox(float time)
	{
		return entity.GetStartingBox();
	}

	//------
	override protected CombatEntity GetHarpooner()
	{
		return entity;
	}

	override protected int GetHarpoonerLevel()
	{
		ManOverBoardCombatEntity man = (ManOverBoardCombatEntity)entity;
		return man.Hunting;
	}

	override protected float GetBaseDamage()
	{
		return Singleton<CombatConfig>.Instance.HarpoonOverboardBaseDamage;
	}

	override protected HarpoonOutcome IsTargetHit()
	{
		WhaleCombatEntity whale = (WhaleCombatEntity) target;

		float distance = Vector2.Distance(entity.transform.position, whale.transform.position);
		// Example: at level 2 the reach is 2 + 1 = 3, so a distance of 1.5 gives 1 - 0.5 = 0.5,
		// and an immersed whale halves that to 0.25; at a distance of 3 or more the chance is zero
		// or below, so the throw cannot hit.
		float chancetohit =  1f - distance / (2f + GetHarpoonerLevel() * 0.5f);

		if (whale.Immersed)
			chancetohit *= 0.5f;

		Singleton<CombatLog>.Instance.AddCustom(entity, "has an hit chance of " + ((int)(chancetohit * 100)).ToString() + "%");

		if (Random.value < chancetohit)
		{
			return HarpoonOutcome.Hit; // Hit target
		}
		else
		{
			// A miss may still strike another entity, as found by the base class.
			OtherTargetHit = IsHittingAnotherTarget();
			if (OtherTargetHit != null)
			{
				return HarpoonOutcome.HitOther; // Hit OtherTargetHit
			}
			else
			{
				return HarpoonOutcome.Miss; // Hit nothing
			}
		}
	}

	//-----
	override public void OnStartSimulation()
	{
		entity.TriggerAnimation(AmphibiousAttackHash);
		NotifyLog(target);

		// Add Harpoon Effect
		ThrowHarpoonCombatEffect harpoonEffect = (ThrowHarpoonCombatEffect)entity.AddEffect(CombatManager.Effect.ThrowHarpoon);
		harpoonEffect.Harpooner = entity;
		// The cast relies on the target being a whale, which CanChangeTargetEntity enforces.
		harpoonEffect.Target = (WhaleCombatEntity)target;
	}

	override public void OnUpdate(float time){}
	override public void OnPostUpdate(float time) {}
	override public void OnEndSimulation() { }
}
