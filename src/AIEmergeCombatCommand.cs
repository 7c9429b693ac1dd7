/*
 * A move command built on AIMoveCombatCommand that limits the move to 2 units within 90 degrees
 * and plays the Emerge animation.
 */
using UnityEngine;

public class AIEmergeCombatCommand : AIMoveCombatCommand
{
	public AIEmergeCombatCommand (CombatEntity en) : base (en)
	{
		MaxDistance = 2.0f;
		MaxAngle = 90.0f;
		startTurnAnimHash = Animator.StringToHash("Emerge");
	}
	
	public override CombatManager.Command GetCommand ()
	{
		return CombatManager.Command.AI_Emerge;
	}
	
	public override string GetCommandName ()
	{
		return "Emerge";
	}

    public override void OnStartSimulation()
    {
        // The base start runs first, so the label set here is the one left showing.
        base.OnStartSimulation();
        TextMesh textMesh = entity.GetComponentInChildren<TextMesh>();

        if (textMesh != null)
        {
            textMesh.text = "Emerge";
        }
    }
}
