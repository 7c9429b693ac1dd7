/*
 * Newspaper element that shows only a sprite. Its GUIType and UIIndex are returned as its GUI ID
 * and index, and the manager sets its image through Change.
 */
using UnityEngine;

public class NewspaperGUISpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;

	public int UIIndex;
	public NewspaperGUIManager.NewspaperGUIType GUIType;

	public override int GetGuiID() 
	{
		return (int) GUIType;
	}

	public override int GetGuiIndex() 
	{
		return UIIndex;
	}

	public void Change(Sprite sprite)
	{
		SpriteRenderer sr = UISpriteObject.GetComponent<SpriteRenderer>();
		sr.sprite = sprite;
	}
}
