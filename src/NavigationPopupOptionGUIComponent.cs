/*
 * One clickable option in a navigation popup, carrying the Selection it stands for. Hover and
 * main-action clicks are passed to the NavigationGUIManager, and other clicks return false.
 */
using UnityEngine;

public class NavigationPopupOptionGUIComponent : GUIComponent {

    public NavigationPopupOptionsGUIComponent.Selection Option;

    public int UIIndex = 0;
    public NavigationGUIManager.NavigationGUIType GUIType;

    public override int GetGuiID() {
        return (int)GUIType;
    }

    public override int GetGuiIndex() {
        return UIIndex;
    }
    
    public override bool OnHover() {
        // Manager must be a NavigationGUIManager, or the cast throws.
        var navigationGUIManager = (NavigationGUIManager)Manager;
        return navigationGUIManager.OnMouseOver(this);
    }

    public override bool OnClick(bool mainAction) {
        if (mainAction) {
            var navigationGUIManager = (NavigationGUIManager)Manager;
            return navigationGUIManager.OnClick(this);
        }

        return false;
    }
}
