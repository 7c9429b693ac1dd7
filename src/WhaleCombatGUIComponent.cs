/*
 * Forwards drag-over and drop events on a whale's GUI element to the manager, cast to
 * CombatGUIManager, and returns its answer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WhaleCombatGUIComponent : CombatEntityGUIComponent
{
    public override bool OnDragOver()
    {
        CombatGUIManager managerGUI = (CombatGUIManager)Manager;
        return managerGUI.OnDragOver(this);
    }

    public override bool OnDrop()
    {
        CombatGUIManager managerGUI = (CombatGUIManager)Manager;
        return managerGUI.OnDrop(this);
    }
}
