/*
 * Icon for the cut rope command. Only the main action is handled, passing clicks and confirmed
 * clicks to the combat GUI manager and returning its answer; other actions give false.
 */
using UnityEngine;

public class CutRopeCommandIconGUIComponent : CommandIconGUIComponent {

	public CutRopeCommandIconGUIComponent() {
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
		return (CombatManager.Command.CutRope);
	}
}
