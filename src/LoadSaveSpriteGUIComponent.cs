/*
 * A sprite element of the load/save GUI: its ID is the GUIType ordinal and its index is UIIndex,
 * and Change swaps the sprite on UISpriteObject.
 */
using UnityEngine;

public class LoadSaveSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;

	public int UIIndex;

	public LoadSaveGUIManager.LoadSaveGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Change(Sprite image)
	{
		SpriteRenderer component = UISpriteObject.GetComponent<SpriteRenderer>();
		component.sprite = image;
	}
}
