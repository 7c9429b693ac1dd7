/*
 * Sets the TextMesh text of one captain UI label, identified to the GUIComponent base by its type
 * and index.
 */
using UnityEngine;

public class CaptainTextGUIComponent : GUIComponent {

	public GameObject UITextObject;
	public int UIIndex;

	public CaptainGUIManager.CaptainGUIType GUIType;

	public override int GetGuiID() {
		return (int) GUIType;
	}

	public override int GetGuiIndex() {
		return UIIndex;
	}

	public void Change(string text) {
		TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
		textMesh.text = text;
	}
}
