/*
 * Journal text element that reports GUIType and UIIndex to the GUI base, and sets the text and
 * color of UITextObject's TextMesh.
 */
using UnityEngine;

public class JournalTextGUIComponent : GUIComponent {

	public GameObject UITextObject;
	public int UIIndex;
	public JournalGUIManager.JournalGUIType GUIType;

	public override int GetGuiID() {
		return (int)GUIType;
	}

	public override int GetGuiIndex() {
		return UIIndex;
	}

	public void Change(string text) {
		var display = UITextObject.GetComponent<TextMesh>();
		var extraText = UITextObject.GetComponent<TextMeshExtra>();

		// If a TextMeshExtra is attached, the text is first fitted to its lineWidth. Otherwise it
		// is shown unchanged.
		if(extraText != null)
			display.text = TextBoundsHelper.GetTextInBounds(display, text, extraText.lineWidth);	
		else
			display.text = text;
	}

	public void ChangeColor(Color color) {
		var display = UITextObject.GetComponent<TextMesh>();
		display.color = color;
	}
}
