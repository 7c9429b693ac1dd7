/// <summary>
/// Command icon for the quick turn. A main-action click or confirmation is passed to the
/// CombatGUIManager, which is reached by casting Manager through object. A secondary action returns
/// false without forwarding. The icon has no drag handling, and activation changes are ignored.
/// </summary>
public class QuickturnCommandIconGUIComponent : CommandIconGUIComponent {
    public QuickturnCommandIconGUIComponent() {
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
        return CombatManager.Command.QuickTurn;
    }
}
