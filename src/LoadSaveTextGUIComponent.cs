/*
 * A text element of a load/save row: its ID is the GUIType ordinal and its index is the row's
 * UIIndex, and Change and ChangeColor set the text and colour of the TextMesh on UITextObject.
 */
using UnityEngine;

public class LoadSaveTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;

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

	public void Change(string text)
	{
		TextMesh component = UITextObject.GetComponent<TextMesh>();
		component.text = text;
	}

	public void ChangeColor(Color color)
	{
		TextMesh component = UITextObject.GetComponent<TextMesh>();
		component.color = color;
	}
}
