/*
 * Sprite slot on the game-over screen. GetGuiID returns its GUIType so the manager can route
 * updates here, and Change swaps the SpriteRenderer's sprite.
 */
using UnityEngine;
public class GameOverSpriteGUIComponent : GUIComponent
{
    public GameObject UISpriteObject;
    public int UIIndex;
    public GameOverGUIManager.GameOverGUIType GUIType;
    public override int GetGuiID()
    {
        return (int)this.GUIType;
    }
    public override int GetGuiIndex()
    {
        return this.UIIndex;
    }

    public void Change(Sprite image)
    {
        var r = this.UISpriteObject.GetComponent<SpriteRenderer>();
        r.sprite = image;
    }
}
