/*
 * Command that lets a ship leave combat. It is valid only when the combat manager reports at least
 * one whaleboat able to escape with it. It has no target or path, and at simulation start it asks
 * the combat manager to run the escape and logs itself.
 */
using System.Collections.Generic;
using System.Collections.Generic;
using UnityEngine;


public class EscapeCombatCommand : CombatCommand {

	List<WhaleboatCombatEntity> escapingWhaleboats;

	public EscapeCombatCommand(CombatEntity en) {
		entity = en;
	}

	/// <summary>
	/// Filled on first access and then kept, so the list from the first call is reused for the rest
	/// of this command's life.
	/// </summary>
	public List<WhaleboatCombatEntity> EscapingWhaleboats {
		get {
			if (escapingWhaleboats == null) {
				escapingWhaleboats = entity.Manager.GetWhaleboatsAbleToEscape((ShipCombatEntity)entity);
			}
			return escapingWhaleboats;
		}
	}

	public override CombatManager.Command GetCommand() { 
		return CombatManager.Command.Escape;
	}

	public override string GetCommandName() { 
		return "Escape";
	}
	
	public override bool IsValid() {
		return EscapingWhaleboats.Count > 0;
	}
	
	public override bool CanChangeTarget() {
		return (EscapingWhaleboats.Count > 0);
		
	}
	
	public override bool CanChangeTargetEntity(CombatEntity target, ref Vector3 pos) {
		return false;
		
	}
	
	public override Vector3 GetTarget() {
		return entity.transform.position;
	}
	
	public override void SetTarget (ref Vector3 pos) {
		// Only moves the given position to the entity's UI centre and leaves the command
		// unchanged.
		pos = entity.GetComponent<CombatEntityGUIComponent>().UICenterPosition;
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

		return (null);
	}

	public override void OnStartSimulation() {
		entity.Manager.Escape((ShipCombatEntity)entity);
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
