/*
 * A combat command that makes a whale blow without moving. It targets the entity's own position,
 * faces along its right axis, has no path line and keeps its starting box. Starting the simulation
 * labels a child TextMesh and logs the command, and ending it clears the whale's HasToBlow flag.
 */
using UnityEngine;

public class AIBlowCombatCommand : CombatCommand
{
  public AIBlowCombatCommand(CombatEntity en) { entity = en; }
  public override CombatManager.Command GetCommand() { return CombatManager.Command.AI_Blow; }
  public override string GetCommandName() { return "Blow"; }
  public override bool IsValid() { return true; }
  public override bool CanChangeTarget() { return true; }
  public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) { return false; }
  public override Vector3 GetTarget() { return entity.transform.position; }
  public override void SetTarget(ref Vector3 pos) {}
  public override void SetTargetEntity(CombatEntity target, ref Vector3 pos) {}
  public override Vector3 GetFinalDirection() { return entity.transform.right; }
  public override Vector3[] GetLinePositions() { return null; }
  public override Vector2[] GetFutureBox(float time) { return entity.GetStartingBox(); }
  public override void OnStartSimulation() {
    var te = entity.GetComponentInChildren<TextMesh>();
    if (te!=null) te.text = "Blow";
    NotifyLog();
  }

  public override void OnUpdate(float time) {}
  public override void OnPostUpdate(float time) {}
  public override void OnEndSimulation() {
    // The cast throws for any entity that is not a WhaleCombatEntity, so this command only works
    // on whales.
    var whale = (WhaleCombatEntity)entity;
    whale.HasToBlow = false;
  }
}
