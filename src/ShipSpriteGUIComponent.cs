/*
 * Swaps the sprite shown on its linked object, and reports its type and index to the manager as ID
 * and position.
 */
using UnityEngine;

public class ShipSpriteGUIComponent : GUIComponent
{
    public GameObject UISpriteObject;
    public int UIIndex;
    public ShipGUIManager.ShipGUIType GUIType;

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
        SpriteRenderer sprendr = UISpriteObject.GetComponent<SpriteRenderer>();
        sprendr.sprite = sprite;
    }
}
