/*
 * A tavern GUI element that forwards main-action clicks and hovers to its TavernGUIManager and
 * reports GUIType and UIIndex as its ID and index. Change swaps the sprite shown on
 * UISpriteObject.
 */
using UnityEngine;

public class TavernHelpGUIComponent : GUIComponent {	
	public GameObject UISpriteObject;

	public int UIIndex;
	public TavernGUIManager.TavernGUIType GUIType;
	
	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			TavernGUIManager manager = (TavernGUIManager)Manager;
			return manager.OnClick(this);
		}
		// A secondary action is ignored and reported as unhandled.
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
	
	public void Change(Sprite sprite)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
	}
}
