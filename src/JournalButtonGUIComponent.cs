/*
 * A journal button identified by GUIType and UIIndex. It forwards clicks and hovers to its
 * Manager, cast to JournalGUIManager, and returns whether the manager handled them.
 */
using UnityEngine;

public class JournalButtonGUIComponent : GUIComponent 
{
    public GameObject UISpriteObject;
    public int UIIndex;
    public JournalGUIManager.JournalGUIType GUIType;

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
        // Only main-action clicks reach the manager; other clicks report unhandled.
        if (mainAction)
        {
            // The cast throws if Manager is not a JournalGUIManager.
            var manager = (JournalGUIManager)Manager;
            return manager.OnClick(this);
        }

        return false;
    }
	
    public override bool OnHover() 
    {
        var manager = (JournalGUIManager)Manager;
        return manager.OnHover(this);
    }

    public void Change(Sprite sprite)
    {
        var spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();
        
        spriteRenderer.sprite = sprite;
    }
}
