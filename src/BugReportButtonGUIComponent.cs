/*
 * Forwards hover and main-action clicks on a bug report button to its BugReportGUIManager,
 * identifying itself by GUIType as ID and UIIndex as index; any other click is ignored and returns
 * false.
 */
using UnityEngine;

public class BugReportButtonGUIComponent : GUIComponent 
{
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
	
	public override bool OnHover()
	{
		BugReportGUIManager manager = (BugReportGUIManager)Manager;
		return manager.OnHover(this);
	}
	
	public override bool OnClick(bool mainAction)
	{
		if(mainAction) {
			BugReportGUIManager manager = (BugReportGUIManager)Manager;
			return manager.OnClick(this);
		}else {
			return false;
		}
	}
}
