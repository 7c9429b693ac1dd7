/*
 * An upgrades button that reports its type and index, and sends hover and main-action clicks, with
 * itself, to its ShipUpgradesGUIManager.
 */
using UnityEngine;

public class ShipUpgradesButtonGUIComponent : GUIComponent
{
    public int UIIndex;
    public ShipUpgradesGUIManager.ShipUpgradesGUIType GUIType;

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
        return ((ShipUpgradesGUIManager)Manager).OnHover(this);
    }

    public override bool OnClick(bool mainAction)
    {
        // Any other click returns false without reaching the manager.
        if (mainAction)
            return ((ShipUpgradesGUIManager)Manager).OnClick(this);
        else
            return false;
    }
}
