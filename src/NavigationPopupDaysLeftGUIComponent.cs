/*
 * Clickable popup icon showing days left. It reports its GUI type and index, forwards hover and
 * main-action clicks to the NavigationGUIManager, and can swap its sprite and toggle a blinking
 * overlay.
 */
using UnityEngine;

public class NavigationPopupDaysLeftGUIComponent : GUIComponent {

    public GameObject UISpriteObject;
    public GameObject UISpriteOverlay;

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

    /// <summary>
    /// Only the main action is forwarded; other clicks return false.
    /// </summary>
    public override bool OnClick(bool mainAction) {
        if (mainAction) {
            var navigationGUIManager = (NavigationGUIManager)Manager;
            return navigationGUIManager.OnClick(this);
        }

        return false;
    }

    public void ChangeIcon(Sprite sprite, bool blinking) {
        SpriteRenderer sr = UISpriteObject.GetComponent<SpriteRenderer>();
        sr.sprite = sprite;
        UISpriteOverlay.SetActive(blinking);
    }
}
