using UnityEngine;

/// <summary>
/// A text of the shipwright screen; ID and index identify it to ShipwrightGUIManager.
/// </summary>
public class ShipwrightTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex;
	public ShipwrightGUIManager.ShipwrightGUIType GUIType;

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
		UITextObject.GetComponent<TextMesh>().text = text;
	}

	public void ChangeColor(Color color)
	{
		UITextObject.GetComponent<TextMesh>().color = color;
	}
}
