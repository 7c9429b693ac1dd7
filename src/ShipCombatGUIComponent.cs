/// <summary>
/// Entity marker for the ship. Only a main-action click is passed to the CombatGUIManager, and a
/// secondary action returns false.
/// </summary>
public class ShipCombatGUIComponent : CombatEntityGUIComponent {
    public ShipCombatGUIComponent() {
    }
    public override bool OnClick(bool mainAction) {
        if (mainAction) {
            CombatGUIManager guiManager = (CombatGUIManager)(object)Manager;
            return guiManager.OnClick((CombatEntityGUIComponent)this);
        }
        return false;
    }
}
