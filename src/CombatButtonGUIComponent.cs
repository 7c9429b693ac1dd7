/*
 * Passes hover, click and double-click on this element to the owning Combat2GUIManager,
 * identifying itself by GUIType as an int and by UIIndex. Only main-action clicks are forwarded;
 * others return false.
 */
using UnityEngine;
using UnityEngine.Events;

public class CombatButtonGUIComponent : GUIComponent
{
    public int UIIndex;
    public Combat2GUIManager.CombatGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public override bool OnHover()
    {
        // The explicit cast throws if Manager is not a Combat2GUIManager.
        Combat2GUIManager cm = (Combat2GUIManager)Manager;
        return cm.OnHover(this);
    }

    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            Combat2GUIManager cm = (Combat2GUIManager)Manager;
            return cm.OnClick(this);
        }
        return false;
    }

    public override bool OnDoubleClick(bool mainAction)
    {
        if (mainAction)
        {
            Combat2GUIManager cm = (Combat2GUIManager)Manager;
            return cm.OnDoubleClick(this);
        }
        return false;
    }
}
