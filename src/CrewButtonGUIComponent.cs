/*
 * Crew GUI button that reports its GUI type as its ID and its UI index, forwarding hover and
 * main-action clicks to its manager cast as CrewGUIManager.
 */
using UnityEngine;

public class CrewButtonGUIComponent : GUIComponent
{
    public int UIIndex;
    public CrewGUIManager.CrewGUIType GUIType;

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
		CrewGUIManager Mgr = ((CrewGUIManager)Manager);
		return Mgr.OnHover(this);
	}

	public override bool OnClick(bool mainAction)
	{
		// Non-main clicks are not forwarded and report false.
		if (mainAction)
		{	
			CrewGUIManager Mgr = ((CrewGUIManager)Manager);
			return Mgr.OnClick(this);
		}
		return false;
	}
}
