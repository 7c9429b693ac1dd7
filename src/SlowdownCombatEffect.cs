/*
 * Effect that slows a whale while whaleboats are tied to it. The effect keeps the tied boats
 * without duplicates. It grows a speed modifier with each turn tied, and it removes itself once no
 * boats remain. Each attack can break ropes with a chance equal to the whale's health ratio.
 * Physics collision is turned on at simulation start, turned off while the whale is immersed, and
 * turned off again at simulation end and on removal.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlowdownCombatEffect : CombatEffect {
	/// <summary>
	/// Starts at 1. It is raised each turn in OnEndSimulation and reset to 1 when the whale becomes
	/// exhausted.
	/// </summary>
	public int TurnsTied;
	public float ExhaustionBonus;
    public int ExhaustionCount;
    public List<WhaleboatCombatEntity> TiedWhaleboats;

    public SlowdownCombatEffect(CombatEntity en) : base(en) {
        TurnsTied = 1;
        ExhaustionCount = 0;
        ExhaustionBonus = 0.2f;
        TiedWhaleboats = new List<WhaleboatCombatEntity>();
	}

	public override CombatManager.Effect GetEffectType() {
		return CombatManager.Effect.Slowdown;
	}

	public override string GetEffectName() {
		return "Slowdown";
	}

	/// <summary>
	/// Ignores a boat that is already in the list.
	/// </summary>
	public void AddTiedWhaleboat(WhaleboatCombatEntity whaleboat) {
		if(!TiedWhaleboats.Contains(whaleboat)) {
			TiedWhaleboats.Add(whaleboat);
		}
	}

	public void RemoveTiedWhaleboat(WhaleboatCombatEntity whaleboat) {
		TiedWhaleboats.Remove(whaleboat);

		if(TiedWhaleboats.Count == 0) {
			entity.RemoveEffect(GetEffectType());
		}
	}

	/// <summary>
	/// Computed as turns tied times factor times boat count, plus the exhaustion term. For example,
	/// 2 turns, factor 0.3, 2 boats and 1 exhaustion give 2*0.3*2 + 1*0.2 = 1.4.
	/// </summary>
	public float GetSpeedModifier(float baseFactor) {
		return TurnsTied * baseFactor * TiedWhaleboats.Count + ExhaustionCount * ExhaustionBonus;
	}

	/// <summary>
	/// Same formula with one fewer turn. OnEndSimulation calls it right after raising TurnsTied, so
	/// it measures the turn that just ended.
	/// </summary>
	public float GetSpeedModifierPreviousTurn(float baseFactor) {
		return (TurnsTied - 1) * baseFactor * TiedWhaleboats.Count + ExhaustionCount * ExhaustionBonus;
	}

	public override Vector2[] GetFutureBox(float time) {
		return null;
	}

	public override float GetDistanceForDamageCalculation() {
		// The maximum float value is returned as the damage distance.
		return float.MaxValue;
	}

	public void OnAttack() {
		List<WhaleboatCombatEntity> remainingWhaleboats = new List<WhaleboatCombatEntity>();
		// Each boat is tested on its own. Random.value below HealthRatio breaks the rope, so a
		// whale at 0.8 health frees each boat 80% of the time.
		for(int i = 0; i < TiedWhaleboats.Count; i++) {
			float healthRatio = entity.HealthRatio;

			float rand = UnityEngine.Random.value;
			if(rand < healthRatio) {
				Singleton<CombatLog>.Instance.AddCustom(entity, "breaks rope");

				TiedWhaleboats[i].RemoveEffect(CombatManager.Effect.Tied);
				HarpoonController hc = TiedWhaleboats[i].GetComponent<HarpoonController>();
				// Breaking the rope also removes the Tied effect from the boat and destroys its
				// harpoon.
				hc.HarpoonDestroy(true);
			} else {
				remainingWhaleboats.Add(TiedWhaleboats[i]);
			}
		}
			
		// The list is replaced only after the loop, so indices stay stable while iterating.
		TiedWhaleboats = remainingWhaleboats;

		if(TiedWhaleboats.Count == 0) {
			entity.RemoveEffect(GetEffectType());
			return;
		}
	}

	public override void OnAdd() {
	}

	public override void OnRemove() {
		entity.SetPhysicsCollision(false);
	}

    public override void OnStartSimulation() {
		WhaleCombatEntity whale = (WhaleCombatEntity)entity;
		entity.SetPhysicsCollision(true);

        if (whale.IsExhausted()) {
            Singleton<CombatLog>.Instance.AddCustom(entity, "is exhausted");
        } else {
            NotifyLog();
        }
    }
    public override void OnUpdate(float time) {
		
	}

	public override void OnPostUpdate(float time) {
		WhaleCombatEntity whale = (WhaleCombatEntity)entity;

		// Collision is switched off while the whale is under water and switched back on when it
		// surfaces.
		if(whale.Immersed) {
			entity.SetPhysicsCollision(false);
		} else {
			entity.SetPhysicsCollision(true);
		}
	}

	public override void OnEndSimulation() {
		WhaleCombatEntity whale = (WhaleCombatEntity)entity;

		TurnsTied++;

		// For example, with factor 0.5 and 1 boat, a value of 1.0 is reached after 2 turns. The
		// whale then recovers from exhaustion: the counter resets to 1 and ExhaustionCount rises,
		// adding a lasting 0.2.
		if(GetSpeedModifierPreviousTurn(whale.SlowdownTiedFactor) >= 1f) {
			Singleton<CombatLog>.Instance.AddCustom(entity, "recovers from exhaustion");
			TurnsTied = 1;
			ExhaustionCount++;
		}

		entity.SetPhysicsCollision(false);
        
	}
}
