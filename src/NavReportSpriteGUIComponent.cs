/*
 * Sprite slot that reports its type and slot index; Change fetches the SpriteRenderer on each
 * call, and null blanks the image.
 */
using UnityEngine;

public class NavReportSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	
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

	public void Change(Sprite sprite)
	{
		SpriteRenderer mesh = UISpriteObject.GetComponent<SpriteRenderer>();
		mesh.sprite = sprite;
	}
}
