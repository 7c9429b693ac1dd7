/*
 * Command for a whaleboat tied to a whale to cut the rope. It is valid only while the entity has
 * the Tied effect, offers no target to move, and reports the entity's own position and starting
 * box. At simulation start the harpooner plays the cut animation. OnRopeCut then removes the Tied
 * effect, takes the boat out of the whale's Slowdown effect and destroys the harpoon.
 */
using UnityEngine;

public class CutRopeCombatCommand : CombatCommand {

	static int CutRopeHash = Animator.StringToHash("CutRope");

	public CutRopeCombatCommand(CombatEntity en) {
		entity = en;
	}

	public override CombatManager.Command GetCommand() { 
		return CombatManager.Command.CutRope;
	}

	public override string GetCommandName() { 
		return "Cut Rope";
	}

	private bool IsTiedToWhale() {

		return (entity.HasEffect(CombatManager.Effect.Tied));

	}

	public override bool IsValid() {
		return IsTiedToWhale();
	}

	public override bool CanChangeTarget() {
		return (IsTiedToWhale());
	}

	public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) {
		return false;

	}
	
	public override Vector3 GetTarget() {
		return entity.transform.position;
	}
	
	public override void SetTarget (ref Vector3 pos) {
		return ;
	}

	public override void SetTargetEntity(CombatEntity targetEntity, ref Vector3 pos) {
		return ;
	}

	public override Vector3 GetFinalDirection()
    {
        return Vector3.right;
	}

	public override Vector3[] GetLinePositions() {
		return null;
	}

	public override Vector2[] GetFutureBox(float time) {

		return entity.GetStartingBox();
	}

    public void OnRopeCut()
    {
		// RemoveEffect hands back the removed Tied effect, whose TiedWhale leads to the Slowdown
		// effect that holds this boat.
		TiedCombatEffect comp = (TiedCombatEffect)entity.RemoveEffect(CombatManager.Effect.Tied);

		SlowdownCombatEffect effect = (SlowdownCombatEffect)comp.TiedWhale.GetEffect(CombatManager.Effect.Slowdown);
		effect.RemoveTiedWhaleboat((WhaleboatCombatEntity)entity);

		HarpoonController harpoonController = entity.GetComponent<HarpoonController>();
		harpoonController.HarpoonDestroy(true);
	}

	public override void OnStartSimulation() {
		// Needs the entity to be a whaleboat with a harpooner on board.
		WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
		ManOnBoardCombatEntity crew = whaleboat.GetManAtPosition(ManOnBoardCombatEntity.CrewType.Harpooner);
		crew.TriggerAnimation(CutRopeHash);
		NotifyLog();
	}

	public override void OnUpdate (float time) {
		return;
	}

	public override void OnPostUpdate(float time) {
		return;
	}

	public override void OnEndSimulation() {
		return;
	}
}
