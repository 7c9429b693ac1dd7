/*
 * Turns clicks and drags on the harpoon command icon into calls on the combat GUI manager, passing
 * the icon itself so the manager knows which command was chosen. Only the main click action is
 * forwarded; any other click returns false.
 */
using UnityEngine;

public class HarpoonCommandIconGUIComponent : CommandIconGUIComponent
{

    public HarpoonCommandIconGUIComponent() {}

    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
            return ((CombatGUIManager)Manager).OnClick(this);
        return false;
    }

    public override bool OnClickConfirmed(bool mainAction)
    {
        if (mainAction)
            return ((CombatGUIManager)Manager).OnClickConfirmed(this);
        return false;
    }

    public override bool OnDragStart()
    {
        return ((CombatGUIManager)Manager).OnDragStart(this);
    }

    public override void OnDragCancelled()
    {
        ((CombatGUIManager)Manager).OnDragCancelled(this);
    }

    public override void OnDragSuccessful()
    {
        ((CombatGUIManager)Manager).OnDragSuccessful(this);
    }

    public override void SetCommandActive(bool active) { }

    public override CombatManager.Command GetCommand() { return CombatManager.Command.Harpoon; }
}
