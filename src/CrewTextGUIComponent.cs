/*
 * Wraps a TextMesh object for the crew GUI, reporting its GUI type as its ID and its slot index,
 * and setting the mesh's text and colour.
 */
using UnityEngine;

public class CrewTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex;
	public CrewGUIManager.CrewGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int) GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}
	
	public void Change(string text)
	{
		var textmesh = UITextObject.GetComponent<TextMesh>();
		textmesh.text = text;
	}
	
	public void ChangeColor(Color color)
	{
		var textmesh = UITextObject.GetComponent<TextMesh>();
		textmesh.color = color;
	}
}
