using UnityEngine;

/// <summary>
/// A text of the ship upgrades screen; ID and index identify it to ShipUpgradesGUIManager.
/// </summary>
public class ShipUpgradesTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex;
	public ShipUpgradesGUIManager.ShipUpgradesGUIType GUIType;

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
