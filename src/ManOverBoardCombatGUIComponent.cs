/*
 * Passes main-action clicks on an overboard crew member to the combat GUI manager; other clicks
 * return false.
 */
using UnityEngine;

public class ManOverBoardCombatGUIComponent : CombatEntityGUIComponent
{
    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            CombatGUIManager manager = (CombatGUIManager)Manager;
            return manager.OnClick(this);
        }
        return false;
    }
}
