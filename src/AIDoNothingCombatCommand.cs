/*
 * An AI command that keeps the entity where it is for the turn: it needs no target, ignores
 * attempts to set one, reports its current position and starting box as its plan, and on start
 * only labels the entity's text.
 */
using UnityEngine;

[System.Serializable]
public class AIDoNothingCombatCommand : CombatCommand 
{
	public AIDoNothingCombatCommand(CombatEntity en)
		: base()
	{
		entity = en;
	}
	
	
	public override CombatManager.Command GetCommand ()
	{
		return CombatManager.Command.AI_DoNothing;
	}
	
	public override string GetCommandName ()
	{
		return "Do Nothing";
	}
	
	/// <summary>
	/// Valid with no setup, since there is no target to check.
	/// </summary>
	public override bool IsValid ()
	{
		return true;
	}

	public override bool CanChangeTarget ()
	{
		return false;
	}
	
	public override bool CanChangeTargetEntity (CombatEntity target, ref Vector3 pos)
	{
		return false;
	}
	
	public override Vector3 GetTarget ()
	{
		return entity.transform.position;
	}
	
	public override void SetTarget (ref Vector3 pos)
	{
	}
	
	public override void SetTargetEntity (CombatEntity target, ref Vector3 pos)
	{
	}
	
	public override Vector3 GetFinalDirection ()
	{
		// Keeps the entity's current heading.
		return entity.transform.right;
	}
	
	public override Vector3[] GetLinePositions ()
	{
		return null;
	}

	/// <summary>
	/// The predicted box is the same at every time because the entity does not move.
	/// </summary>
	public override Vector2[] GetFutureBox (float time)
	{
		return entity.GetStartingBox();
	}
	
	public override void OnStartSimulation ()
	{
		TextMesh textMesh = entity.GetComponentInChildren<TextMesh>();
		
		if (textMesh != null) {
			textMesh.text = "Do Nothing";
		}
	}
	
	public override void OnUpdate (float time)
	{
	}
	
	public override void OnPostUpdate (float time)
	{
	}
	
	public override void OnEndSimulation ()
	{
	}
}
