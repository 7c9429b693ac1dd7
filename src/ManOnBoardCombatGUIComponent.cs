/*
 * Passes drag-over and drop events for a seated crew member to the combat GUI manager, which
 * decides the result.
 */
using UnityEngine;

public class ManOnBoardCombatGUIComponent : CombatEntityGUIComponent
{
    public override bool OnDragOver()
    {
        CombatGUIManager manager = (CombatGUIManager)Manager;
        return manager.OnDragOver(this);
    }

    public override bool OnDrop()
    {
        CombatGUIManager manager = (CombatGUIManager)Manager;
        return manager.OnDrop(this);
    }
}
