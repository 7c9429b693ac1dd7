using UnityEngine;

/// <summary>
/// This effect will take over the transform of the entity using it, and make it move into view
/// </summary>
public class DeathCombatEffect : CombatEffect 
{
	public float EndZ;
	float StartTime = 0.0f;
	float StartZ = 0.0f;

	bool Emerge = false;

	public DeathCombatEffect(CombatEntity en) : base(en)
	{
		// Clamp at 225, this will make the whale go out just following the animation
		EndZ = 0.225f;
	}
	
	
	public override CombatManager.Effect GetEffectType() { return CombatManager.Effect.Death; }
	public override string GetEffectName() { return "Death"; }
	
	
	// Box will remain the initial one
	public override Vector2[] GetFutureBox(float time) { return null; }
	public override float GetDistanceForDamageCalculation() { return 0.0f; }
	
	// Turn on, take control of the whale (both rotation and position), tell it to die 
	public override void OnAdd()
	{
		StartTime = entity.Manager.CurrentTime;
		
		Emerge = false;
		
		if(entity.GetEntityType() == CombatManager.Entity.Whale)
		{
			WhaleCombatEntity whale = (WhaleCombatEntity)entity;
			
			// An immersed whale emerges while dying
			Emerge = whale.Immersed;
			// Start depth is captured once, so the lerp runs from where the whale was when dying
			// began.
			StartZ = entity.EntityObject.transform.localPosition.z;
		}
		
		entity.TriggerAnimation(CombatEntity.DieHash);
		// Stop turning
		entity.SetTurnFactor(0.0f);
	}
	
	public override void OnRemove()
	{
	}
	
	public override void OnStartSimulation()
	{
	}
	
	public override void OnUpdate(float time)
	{
		// Emerge separated from the whale
		// Only happens to whales
		if(Emerge)
		{
			// If I apply this logic on each frame, simulation happens smooth
			float realTime = (time - StartTime) / (1.0f - StartTime);
			
			// Lerp position only from z axis
			Vector3 start = new Vector3(entity.EntityObject.transform.localPosition.x, entity.EntityObject.transform.localPosition.y, StartZ);
			// x and y are read each frame so only depth is driven by this effect.
			Vector3 end   = new Vector3(entity.EntityObject.transform.localPosition.x, entity.EntityObject.transform.localPosition.y, EndZ);
			
			entity.EntityObject.transform.localPosition = Vector3.Lerp(start, end, realTime);
		}
	}
	
	public override void OnPostUpdate(float time)
	{
	}
	
	public override void OnEndSimulation()
	{
		// Disable the effect when the simulation ends
		entity.RemoveEffect(GetEffectType());
	}
}
