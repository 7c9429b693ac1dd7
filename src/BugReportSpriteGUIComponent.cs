/*
 * Sprite element of the bug report dialog, repainted by the manager through Change, which looks up
 * the SpriteRenderer on UISpriteObject each call.
 */
using UnityEngine;

public class BugReportSpriteGUIComponent : GUIComponent 
{
	public GameObject UISpriteObject;
	public int UIIndex = 0;
	public BugReportGUIManager.BugReportGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{	
		return UIIndex;
	}
	

    public void Change(Sprite sprite) 
	{
		SpriteRenderer textMesh = UISpriteObject.GetComponent<SpriteRenderer>();
		textMesh.sprite = sprite;
	}

}
