/*
 * A pause menu entry on the tavern screen. Main-action clicks and hovers are forwarded to the
 * TavernGUIManager, and the entry reports GUIType and UIIndex as its ID and index. ChangeSprite
 * restyles the child sprite object and ChangeTextColor restyles the child text mesh.
 */
using UnityEngine;

public class TavernPauseMenuGUIComponent : GUIComponent
{
    public GameObject UISpriteObject;
    public GameObject UITextObject;

    public int UIIndex;
    public TavernGUIManager.TavernGUIType GUIType;
    
    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            TavernGUIManager manager = (TavernGUIManager)Manager;
            return manager.OnClick(this);
        }
        return false;
    }
    
    public override bool OnHover()
    {
        TavernGUIManager manager = (TavernGUIManager)Manager;
        return manager.OnHover(this);
    }
    
    public override int GetGuiID()
    {
        return (int)GUIType;
    }
    
    public override int GetGuiIndex()
    {
        return UIIndex;
    }
    
    public void ChangeSprite(Sprite sprite)
    {
        // UISpriteObject must carry a SpriteRenderer; otherwise this line throws instead of
        // changing anything.
        UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public void ChangeTextColor(Color color)
    {
        // UITextObject must carry a TextMesh for the color change to apply.
        UITextObject.GetComponent<TextMesh>().color = color;
    }
}
