/*
 * Close control of a non-city harbor GUI: it reports its GUIType and UIIndex as its identity and
 * passes hover and main-action clicks to NonCityHarborGUIManager.
 */
using UnityEngine;

public class NonCityHarborCloseGUIComponent : GUIComponent
{
    public GameObject UIHighlightObject;
    public int UIIndex;

    public NonCityHarborGUIManager.HarborGUIType GUIType;

    // ======================================= //
    // ------------- Public functions -------- //
    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    // ------------------------------ //
    // -------- Highlight GUI ------- //
    public override bool OnHover()
    {
        // The cast throws if Manager is not a NonCityHarborGUIManager.
        NonCityHarborGUIManager manager = (NonCityHarborGUIManager)Manager;
        return manager.OnMouseOver(this);
    }

    // ---------------------------- //
    // -------- Click GUI --------- //
    public override bool OnClick(bool mainAction)
    {
        if (mainAction == true)
        {
            NonCityHarborGUIManager manager = (NonCityHarborGUIManager)Manager;
            return manager.OnClick(this);
        }
        // Clicks other than the main action are not handled and return false.
        return false;
    }

    // ---------------------------------------- //
    // ------------- Special Effects ---------- //
    public void ShowHighlight(bool highlighted)
    {
        UIHighlightObject.SetActive(highlighted);
    }
}
