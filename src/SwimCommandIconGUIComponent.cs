/*
 * Command icon for swimming. A main-action click or confirmation is forwarded to the
 * CombatGUIManager, and a secondary action returns false. Drag start, cancel and success are
 * always forwarded, so the destination can be dragged out. The manager is reached by casting
 * Manager through object. Activation changes are ignored.
 */
using UnityEngine;

public class SwimCommandIconGUIComponent : CommandIconGUIComponent {
    public SwimCommandIconGUIComponent() {
    }
    public override bool OnDragStart() {
        CombatGUIManager guiManager = (CombatGUIManager)(object)Manager;
        return guiManager.OnDragStart(this);
    }
    public override void OnDragCancelled() {
        CombatGUIManager guiManager = (CombatGUIManager)(object)Manager;
        guiManager.OnDragCancelled(this);
    }
    public override void OnDragSuccessful() {
        CombatGUIManager guiManager = (CombatGUIManager)(object)Manager;
        guiManager.OnDragSuccessful(this);
    }
    public override bool OnClick(bool mainAction) {
        if (mainAction) {
            CombatGUIManager guiManager = (CombatGUIManager)(object)Manager;
            return guiManager.OnClick((CommandIconGUIComponent)this);
        }
        return false;
    }
    public override bool OnClickConfirmed(bool mainAction) {
        if (mainAction) {
            CombatGUIManager guiManager = (CombatGUIManager)(object)Manager;
            return guiManager.OnClickConfirmed(this);
        }
        return false;
    }
    public override void SetCommandActive(bool active) {
    }
    public override CombatManager.Command GetCommand() {
        return CombatManager.Command.Swim;
    }
}
