/*
 * Icon for the escape command. Main-action clicks and confirmed clicks go to the combat GUI
 * manager, whose answer is returned; other actions return false.
 */
using UnityEngine;


public class EscapeCommandIconGUIComponent : CommandIconGUIComponent {

	public EscapeCommandIconGUIComponent() {
	}

	public override bool OnClick (bool mainAction){
		if (mainAction) {
			CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;
			return combatGUIManager.OnClick(this);

		}

		return false;

	}

	public override bool OnClickConfirmed (bool mainAction){
		if (mainAction) {
			CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;
			return combatGUIManager.OnClickConfirmed(this);

		}
		return false;
	}

	override public void SetCommandActive (bool active){

	}

	override public CombatManager.Command GetCommand () {
		return (CombatManager.Command.Escape);
	}
}
