/*
 * A popup sprite with no click or hover overrides; it reports its GUI type and index to the GUI
 * code, and Change swaps the sprite on its SpriteRenderer.
 */
using UnityEngine;

public class GenericPopupSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public GenericPopupGUIManager.PopupGUIType GUIType;

	public override int GetGuiID(){ return (int)GUIType; }
	public override int GetGuiIndex() { return UIIndex; }

	public void Change(Sprite image)
	{
		SpriteRenderer sr = UISpriteObject.GetComponent<SpriteRenderer>();
		sr.sprite = image;
	}
}
