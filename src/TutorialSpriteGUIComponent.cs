/*
 * Lets a tutorial manager find this sprite element by its tutorial GUI type and index, and swap or
 * tint the sprite on the linked object.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

public class TutorialSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex=0;
	public TutorialGUIManager.TutorialGUIType GUIType;
	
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
    	// Change image
    	SpriteRenderer spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>(); // spriteRenderer
    	spriteRenderer.sprite = sprite;
    }
    
    public void ChangeColor(Color color)
    {
    	// Change image color
    	SpriteRenderer spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>(); // spriteRenderer
    	spriteRenderer.color = color;
    }
}
