/*
 * Load/save button that passes main clicks and hovers to its Manager, cast to LoadSaveGUIManager.
 * Other clicks return false. It also recolors its label and swaps its background sprite.
 */
using UnityEngine;

public class LoadSaveButtonGUIComponent : GUIComponent {

	public GameObject UITextObject;
	public GameObject UISpriteObject;
	public int UIIndex;
	public LoadSaveGUIManager.LoadSaveGUIType GUIType;

	public override int GetGuiID() {
		return (int)GUIType;
	}

	public override int GetGuiIndex() {
		return UIIndex;
	}

	public override bool OnClick(bool mainAction) {
		if(mainAction) {
			var manager = (LoadSaveGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}

	public override bool OnHover() {
		var manager = (LoadSaveGUIManager)Manager;
		return manager.OnHover(this);
	}

	public void SetColor(Color color) {
		var text = UITextObject.GetComponent<TextMesh>();
		text.color = color;
	}

	public void ChangeBack(Sprite sprite) {
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
	}
}
