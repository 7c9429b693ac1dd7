/*
 * Ties a clickable game-over sprite to its GameOverGUIManager: the GUI type enum serves as the GUI
 * ID and UIIndex as the index, and clicks and hovers are forwarded to the manager, which decides
 * the result.
 */
using UnityEngine;

public class GameOverButtonGUIComponent : GUIComponent{

    public GameObject UISpriteObject;
    public int UIIndex;
    public GameOverGUIManager.GameOverGUIType GUIType;
        
    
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
        // Non-main actions are ignored and report false.
        if (mainAction)
        {
            GameOverGUIManager manager = (GameOverGUIManager)Manager;
            return manager.OnClick(this);
        }
        else
            return false;
    }
    public override bool OnHover()
    {
        GameOverGUIManager manager = (GameOverGUIManager)Manager;
        return manager.OnHover(this);
    }
    public void Change(Sprite image)
    {
        var s = UISpriteObject.GetComponent<SpriteRenderer>();
        s.sprite = image;
    }
}
