/*
 * Text slot that reports its type and slot index and writes text or colour into the linked
 * TextMesh, fetching that component on each call.
 */
using UnityEngine;

public class NavReportTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	
	public int UIIndex;

	public NavReportGUIManager.NavReportGUIType GUIType;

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
		TextMesh mesh = UITextObject.GetComponent<TextMesh>();
		mesh.text = text;
	}

	public void ChangeColor(Color color)
	{
		TextMesh mesh = UITextObject.GetComponent<TextMesh>();
		mesh.color = color;
	}
}
