using UnityEngine;

/// <summary>
/// A button of the shipwright screen forwarding hover and main clicks to ShipwrightGUIManager;
/// other clicks return false.
/// </summary>
public class ShipwrightButtonGUIComponent : GUIComponent
{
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

	public override bool OnHover()
	{
		return ((ShipwrightGUIManager)Manager).OnHover(this);
	}

	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
			return ((ShipwrightGUIManager)Manager).OnClick(this);
		return false;
	}
}
