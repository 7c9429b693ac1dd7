/*
 * Command icon for abandoning a whaleboat; it forwards the main-action click and its confirmation
 * to CombatGUIManager and returns false for any other action.
 */
using UnityEngine;

public class AbandonWhaleboatCommandIconGUIComponent : CommandIconGUIComponent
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

	override public void SetCommandActive(bool active) { }
	override public CombatManager.Command GetCommand() { return CombatManager.Command.AbandonWhaleboat; }
}
