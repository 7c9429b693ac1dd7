/*
 * Swaps the sprite shown by a SpriteRenderer on an assigned object, reporting its inventory GUI
 * type as ID and its slot index.
 */
using UnityEngine;

public class InventorySpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public InventoryGUIManager.InventoryGUIType GUIType;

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
		SpriteRenderer spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
	}
}
