/*
 * Display-only marker for a route's destination. It sets the flag sprite, the days-left text and
 * its color, and the delay text, and adds no hover or click handling.
 */
using UnityEngine;

public class NavigationRouteTargetGUIComponent : GUIComponent {

    public GameObject UISpriteFlagObject;
    public GameObject UITextDaysLeftObject;
    public GameObject UITextDelayObject;

    public int UIIndex = 0;
    public NavigationGUIManager.NavigationGUIType GUIType;

    public override int GetGuiID() {
        return (int)GUIType;
    }

    public override int GetGuiIndex() {
        return UIIndex;
    }

    public void ChangeFlag(Sprite sprite) {
        SpriteRenderer sr = UISpriteFlagObject.GetComponent<SpriteRenderer>();
        sr.sprite = sprite;
    }

    public void ChangeDaysLeft(string text, Color color) {
        TextMesh daysLeftText = UITextDaysLeftObject.GetComponent<TextMesh>();
        daysLeftText.text = text;
        daysLeftText.color = color;
    }

    /// <summary>
    /// Sets only the text of the delay object; its color is left unchanged.
    /// </summary>
    public void ChangeDelay(string text) {
        TextMesh daysLeftText = UITextDelayObject.GetComponent<TextMesh>();
        daysLeftText.text = text;
    }
}
