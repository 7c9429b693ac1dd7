/*
 * Routes clicks, drag-overs and drops on a whaleboat to the CombatGUIManager, which decides the
 * result. Only main-action clicks are forwarded; other clicks return false.
 */
using UnityEngine;

public class WhaleboatCombatGUIComponent : CombatEntityGUIComponent
{
    public override bool OnClick(bool mainAction)
    {
        if(mainAction)
        {
            // Manager must be a CombatGUIManager, or the cast throws InvalidCastException.
            CombatGUIManager simplemanager = (CombatGUIManager)Manager;
            return simplemanager.OnClick((CombatEntityGUIComponent)this);
        }
        return false;
    }

    public override bool OnDragOver()
    {
        CombatGUIManager m = (CombatGUIManager)Manager;
        return m.OnDragOver(this);
    }

    public override bool OnDrop()
    {
        CombatGUIManager m = (CombatGUIManager)Manager;
        return m.OnDrop(this);
    }
}
