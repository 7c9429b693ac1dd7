/*
 * A popup button reports its GUI type and index to the shared GUI code, passes main-action clicks
 * and all hovers to its GenericPopupGUIManager, and shows whichever sprite Change is given.
 */
using UnityEngine;

public class GenericPopupButtonGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public GenericPopupGUIManager.PopupGUIType GUIType;

	public override int GetGuiID(){ return (int)GUIType; }
	public override int GetGuiIndex() { return UIIndex; }
	/// <summary>
	/// Clicks that are not the main action are not handled and return false.
	/// </summary>
	public override bool OnClick(bool mainAction) { if(mainAction){ GenericPopupGUIManager manager = (GenericPopupGUIManager)Manager; return manager.OnClick(this); } return false; }
	public override bool OnHover() { GenericPopupGUIManager manager = (GenericPopupGUIManager)Manager; return manager.OnHover(this); }

	public void Change(Sprite image)
	{
		SpriteRenderer sr = UISpriteObject.GetComponent<SpriteRenderer>();
		sr.sprite = image;
	}
}
