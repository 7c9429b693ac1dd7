/*
 * A GUI button that reports GUIType as its ID and UIIndex as its index, and forwards hover and
 * main-action clicks to Manager cast to InfoBoxGUIManager.
 */
using UnityEngine;

public class InfoBoxButtonGUIComponent : GUIComponent
{
    public int UIIndex;
    public InfoBoxGUIManager.InfoBoxGUIType GUIType;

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
        InfoBoxGUIManager infoBoxManager = (InfoBoxGUIManager)Manager;
        return infoBoxManager.OnHover(this);
    }

    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            InfoBoxGUIManager infoBoxManager = (InfoBoxGUIManager)Manager;
            return infoBoxManager.OnClick(this);
        }

        // Clicks that are not the main action are not handled and return false.
        return false;
    }
}
