/*
 * A popup text element that identifies itself by GUI type and index. Change sets its TextMesh
 * text, wrapping it with TextBoundsHelper to the line width of an optional TextMeshExtra, and
 * ChangeColor sets the text color.
 */
using UnityEngine;

public class GenericPopupTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex;
	public GenericPopupGUIManager.PopupGUIType GUIType;

	public override int GetGuiID(){ return (int)GUIType; }
	public override int GetGuiIndex() { return UIIndex; }

	public void Change(string text)
	{
		TextMesh textObject = UITextObject.GetComponent<TextMesh>();
		TextMeshExtra extra = UITextObject.GetComponent<TextMeshExtra>();	
		// When there is no TextMeshExtra, the text is set as given without wrapping.
		if(extra != null)
		{
			textObject.text = TextBoundsHelper.GetTextInBounds(textObject, text, extra.lineWidth);
		}
		else
		{
			textObject.text = text;
		}
	}

	public void ChangeColor(Color color)
	{
		TextMesh textObject = UITextObject.GetComponent<TextMesh>();		
		textObject.color = color;
	}
}
