/*
 * A jobs UI sprite element: it reports GUIType as its ID and UIIndex as its index, and swaps the
 * displayed sprite.
 */
using UnityEngine;

public class JobsSpriteGUIComponent : GUIComponent 
{
    public GameObject UISpriteObject;
    public int UIIndex;
    public JobsGUIManager.JobsGUIType GUIType;
	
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
        // UISpriteObject must carry a SpriteRenderer, or the assignment below fails.
        var spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();

        spriteRenderer.sprite = sprite;
    }
}
