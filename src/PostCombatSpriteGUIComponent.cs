/*
 * Post-combat sprite slot that reports its GUI type and index to the base class and swaps the
 * SpriteRenderer sprite on its target object.
 */
using UnityEngine;

public class PostCombatSpriteGUIComponent : GUIComponent
{
    public GameObject UISpriteObject;
    public int UIIndex;

    public PostCombatGUIManager.PostCombatGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public void Change(Sprite sprite)
    {
        var sr = UISpriteObject.GetComponent<SpriteRenderer>();
        sr.sprite = sprite;
    }
}
