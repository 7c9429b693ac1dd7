/*
 * Clickable route pin whose sprite can be swapped. Hover and every click are forwarded to the
 * NavigationGUIManager.
 */
using UnityEngine;

public class NavigationRoutePinGUIComponent : GUIComponent {

    public GameObject UISpriteObject;

    public int UIIndex = 0;
    public NavigationGUIManager.NavigationGUIType GUIType;

    public override int GetGuiID() {
        return (int)GUIType;
    }

    public override int GetGuiIndex() {
        return UIIndex;
    }

    public override bool OnHover() {
        var navigationGUIManager = (NavigationGUIManager)Manager;
        return navigationGUIManager.OnMouseOver(this);
    }

    /// <summary>
    /// Unlike the popup components, the click is forwarded whatever the value of mainAction.
    /// </summary>
    public override bool OnClick(bool mainAction) {
        var navigationGUIManager = (NavigationGUIManager)Manager;
        return navigationGUIManager.OnClick(this);
    }

    public void ChangeIcon(Sprite sprite) {
        SpriteRenderer sr = UISpriteObject.GetComponent<SpriteRenderer>();
        sr.sprite = sprite;
    }
}
