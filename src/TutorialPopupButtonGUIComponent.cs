/*
 * Clickable Prev, Next or Close area of the tutorial popup: it reports GUIType as its GUI id and
 * UIIndex as its index, and forwards hovers and main-action clicks to TutorialPopupGUIManager.
 */
using UnityEngine;

public class TutorialPopupButtonGUIComponent : GUIComponent 
{
    public int UIIndex;
    public TutorialPopupGUIManager.TutorialPopupGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            // Manager must be a TutorialPopupGUIManager, or the cast throws.
            var tmanager = (TutorialPopupGUIManager)Manager;
            return tmanager.OnClick(this);
        }

        return false;
    }

    public override bool OnHover()
    {
        var tmanager = (TutorialPopupGUIManager)Manager;
        return tmanager.OnHover(this);
    }
}
