using UnityEngine;

/// <summary>
/// Icon for the amphibious attack command that passes input to CombatGUIManager. Clicks and
/// confirmations are forwarded only for the main action. Drag start, cancel and success are always
/// forwarded, so the target can be set by dragging.
/// </summary>
public class AmphibiousAttackCommandIconGUIComponent : CommandIconGUIComponent
{
	override public bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			CombatGUIManager manager = (CombatGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}

	override public bool OnClickConfirmed(bool mainAction)
	{
		if (mainAction)
		{
			CombatGUIManager manager = (CombatGUIManager)Manager;
			return manager.OnClickConfirmed(this);
		}
		return false;
	}
	
	override public bool OnDragStart()
	{
		CombatGUIManager manager = (CombatGUIManager)Manager;
		return manager.OnDragStart(this);
	}

	override public void OnDragCancelled()
	{
		CombatGUIManager manager = (CombatGUIManager)Manager;
		manager.OnDragCancelled(this);
	}
	
	override public void OnDragSuccessful()
	{
		CombatGUIManager manager = (CombatGUIManager)Manager;
		manager.OnDragSuccessful(this);
	}

	/// <summary>
	/// This icon has no active-state visuals.
	/// </summary>
	override public void SetCommandActive(bool active) { }
	override public CombatManager.Command GetCommand() { return CombatManager.Command.AmphibiousAttack; }
}
