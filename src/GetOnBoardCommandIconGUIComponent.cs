/*
 * Icon for the get on board command. Main-action clicks and confirmed clicks go to the combat GUI
 * manager, and other actions return false. It also passes drag start, drag cancel and drag success
 * to the same manager.
 */
using UnityEngine;

public class GetOnBoardCommandIconGUIComponent : CommandIconGUIComponent {

	public GetOnBoardCommandIconGUIComponent() {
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

	public override bool OnDragStart() {

		CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;
		// Returns the manager's answer on whether the drag may begin.
		return combatGUIManager.OnDragStart (this);

	}
	
	public override void OnDragCancelled () {

		CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;
		combatGUIManager.OnDragCancelled (this);
	}

	public override void OnDragSuccessful () {

		CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;
		combatGUIManager.OnDragSuccessful (this);
	}

	override public void SetCommandActive (bool active){

	}

	override public CombatManager.Command GetCommand () {
		return (CombatManager.Command.GetOnBoard);
	}

}
