/*
 * A charge with the same flow as AIChargeCombatCommand but a shorter, wider reach, a hit box
 * pushed forward, 20 damage and a Capsize critical.
 */
using UnityEngine;

public class AIJumpCombatCommand : AIChargeCombatCommand 
{
	public AIJumpCombatCommand(CombatEntity en) : base(en) {
		MaxAngle = 90.0f;
		MaxDistance = 2.0f;
				
		HitBox = new Rect ();
		HitBox.size = new Vector2 (2.0f, 0.7f);
		HitBox.center = new Vector2 (1.0f, 0.0f);
		Damage = 20.0f;
		
		Critical = CombatManager.CriticalEffect.Capsize;

		startTurnAnimHash = Animator.StringToHash("Jump");

		// Used instead of the Jump animation when the whale starts the jump immersed.
		ImmersedAnimHash = Animator.StringToHash("Jump_immersed");
		DifferentAnimOnImmersed = true;
	}


	public override CombatManager.Command GetCommand ()
	{
		return CombatManager.Command.AI_Jump;
	}
	
	public override string GetCommandName ()
	{
		return "Jump";
	}
}
