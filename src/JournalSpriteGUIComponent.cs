/*
 * Journal sprite element that reports GUIType as its ID and UIIndex as its index, and swaps the
 * sprite on UISpriteObject.
 */
using UnityEngine;

public class JournalSpriteGUIComponent : GUIComponent {

	public GameObject UISpriteObject;
	public int UIIndex;
	public JournalGUIManager.JournalGUIType GUIType;

	public override int GetGuiID() {
		return (int)GUIType;
	}

	public override int GetGuiIndex() {
		return UIIndex;
	}

	public void Change(Sprite sprite) {
		var renderer = UISpriteObject.GetComponent<SpriteRenderer>();
		renderer.sprite = sprite;
	}
}
