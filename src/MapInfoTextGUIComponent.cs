/*
 * Text line of the map info panel, keyed by MapInfoGUIType and UIIndex; MapInfoGUIManager chooses
 * its slot by UIIndex.
 */
using UnityEngine;
using UnityEngine.Events;

public class MapInfoTextGUIComponent : GUIComponent
{
	public GameObject				UITextObject;
	public int						UIIndex;
	public MapInfoGUIManager.MapInfoGUIType GUIType;

	public override int GetGuiID()
	{
		return (int) GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Change(string text, Color color)
	{
		TextMesh				textMesh = UITextObject.GetComponent<TextMesh>();
		// The text is assigned as given, with no width fitting, unlike the main menu text
		// components.
		textMesh.text = text;
		textMesh.color = color;
	}

	public void ChangeColor(Color color) 
	{
		TextMesh				textMesh = UITextObject.GetComponent<TextMesh>();
		textMesh.color = color;
	}     
}
