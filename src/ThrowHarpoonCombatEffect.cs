/*
 * A combat effect that animates a harpoon flying from Harpooner to Target. OnAdd creates the
 * harpoon through the entity's HarpoonController. OnHarpoonThrow then reads the current
 * HarpoonCombatCommand, sets the flight window from the current time plus ThrowDuration, and
 * starts the throw, or destroys the harpoon when there is no command. OnUpdate moves the harpoon
 * by the fraction of the window that has passed. Once the end time is reached, it destroys the
 * harpoon on a miss or registers a hit, then notifies the command. OnEndSimulation removes the
 * effect from its entity.
 */
using UnityEngine;

public class ThrowHarpoonCombatEffect : CombatEffect {

	public ThrowHarpoonCombatEffect(CombatEntity en)
		: base(en) {
		ThrowDuration = 0.2f;
	}

	public override CombatManager.Effect GetEffectType() {
		return CombatManager.Effect.ThrowHarpoon;
	}
	public override string GetEffectName() {
		return "Throw Harpoon";
	}
	public override Vector2[] GetFutureBox(float time) {
		return null;
	}
	public override float GetDistanceForDamageCalculation() {
		return 0;
	}

	public override void OnAdd() {
		harpoonController = entity.GetComponent<HarpoonController>();
		// The rope flag is read from the current command and also kept for a removal with no
		// current command, so create, throw and destroy agree on whether a rope is used.
		UsesRope = entity.CurrentCommand.GetCommand() == CombatManager.Command.HarpoonWithRope;
		harpoonController.CreateHarpoon(Harpooner, UsesRope);
	}
	public override void OnRemove() {

	}

	public CombatEntity Harpooner;
	public WhaleCombatEntity Target;
	public float ThrowDuration;

	private bool HarpoonThrown = false;
	private HarpoonController harpoonController;
	private float StartTime;
	private float EndTime;
	private bool Miss;
	private bool UsesRope;

	public void OnHarpoonThrow() {
		HarpoonCombatCommand command = (HarpoonCombatCommand)entity.CurrentCommand;
		if (command != null) {
			command.OnHarpoonThrow();
			StartTime = entity.Manager.CurrentTime;
			// The end time is capped at 1. For example, a StartTime of 0.5 gives an EndTime of
			// 0.7, while a StartTime of 0.9 gives min(1, 1.1) = 1, which shortens the flight.
			EndTime = Mathf.Min(1f, StartTime + ThrowDuration);
			harpoonController.ThrowHarpoon(Harpooner, Target, entity.CurrentCommand.GetCommand() == CombatManager.Command.HarpoonWithRope, command.Outcome, EndTime);
			// Any outcome other than Hit is treated as a miss once the flight ends.
			Miss = command.Outcome != HarpoonOutcome.Hit;
			HarpoonThrown = true;
		}
		else {
			harpoonController.HarpoonDestroy(UsesRope);
		}
	}

	public override void OnStartSimulation() {

	}
	public override void OnUpdate(float time) {
		if (HarpoonThrown) {
			if (time >= EndTime) {
				// The flag is cleared first so that the hit or miss is handled once and later
				// updates do nothing.
				HarpoonThrown = false;
				if (Miss) {
					harpoonController.HarpoonDestroy(entity.CurrentCommand.GetCommand() == CombatManager.Command.HarpoonWithRope);
				}
				else {
					harpoonController.HarpoonHit();
				}
				HarpoonCombatCommand command = (HarpoonCombatCommand)entity.CurrentCommand;
				command.OnHarpoonHit();
			}
			else {
				// For example, with StartTime 0.5, EndTime 0.7 and time 0.6, percent is 0.5; the
				// clamp keeps the value between 0 and 1.
				float percent = Mathf.Clamp01((time - StartTime) / (EndTime - StartTime));
				harpoonController.UpdateHarpoonPosition(percent);
			}
		}
	}
	public override void OnPostUpdate(float time) {

	}

	public override void OnEndSimulation() {
		entity.RemoveEffect(GetEffectType());
	}
}
