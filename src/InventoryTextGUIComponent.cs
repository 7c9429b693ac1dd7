/*
 * Sets the text and colour of a TextMesh on an assigned object, reporting its inventory GUI type
 * as ID and its slot index to the manager.
 */
using UnityEngine;

public class InventoryTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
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

	public void Change(string text)
	{
		TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
		TextMeshExtra textComp = UITextObject.GetComponent<TextMeshExtra>();
		// When a TextMeshExtra is present, the text goes through TextBoundsHelper.GetTextInBounds
		// with its lineWidth; otherwise it is set as given.
		if (textComp != null)
		{
			textMesh.text = TextBoundsHelper.GetTextInBounds(textMesh, text, textComp.lineWidth);
		}
		else
		{
			textMesh.text = text;
		}
	}

	public void ChangeColor(Color col)
	{
		TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
		textMesh.color = col;
	}
}
